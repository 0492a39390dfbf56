/*
 * Shows an "Ask Daisy" button menu with six visible entries, scrolling selection, a single
 * "Recorded Dialog" entry and a B/back display button. Clicking that entry pushes an
 * AskDaisyScreenPast screen on top.
 */
using Microsoft.Xna.Framework;

using SpaceMiner.GameObjects;
using static Prilerel.GlobalHelpers;
using Prilerel.Screens;
using Prilerel.Screens.Menu;


namespace SpaceMiner
{
    public class AskDaisyScreenStart : Prilerel.Screens.Menu.ButtonDialog
    {
        /// <summary>
        /// Serves as both the button label and the switch case in HandleClick, so changing it
        /// changes both at once.
        /// </summary>
        const string recorded = "Recorded Dialog";



        public AskDaisyScreenStart()
            : base("Ask Daisy")
        {

            this.MaxEntries = 6;
            this.SelectionScroll = true;
            this.YPosition = -1;
            
        }


        public override void LoadContent()
        {
            this.AddDisplayButton("B", "b-back");
            Player player = Player.PlayerOne;
          

            AddButton(recorded);
         

            base.LoadContent();
        }

        public override void HandleClick(Button button)
        {
            // Without a controlling player the click does nothing; reading ControllingPlayer.Value
            // on a null nullable would throw.
            if (ControllingPlayer == null)
                return;
            PlayerIndex playerIndex = ControllingPlayer.Value;
            switch (button.Text)
            {
                case recorded:
                    this.AddScreen(new AskDaisyScreenPast(), false);
                    break;
            }
        }
    }


}
