/*
 * Menu screen under "Ask Daisy" that lists five equipment categories as buttons and opens the
 * matching help screen when one is clicked. Each button's label is also the key HandleClick
 * switches on, so the constants below serve both as display text and as dispatch values.
 */
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    public class AskDaisyScreenEquipment : DaisyDialog
    {
        const string Equipment = "Equipment";
        const string Helmet = "Helmet";
        const string Boots = "Boots";
        const string Suit = "Suit";
        const string PICK = "P.I.C.K.";
        const string MULE = "M.U.L.E.";

        public AskDaisyScreenEquipment()
            : base("Ask Daisy - Equipment")
        {
        }

        /// <summary>
        /// The back display button and the five category buttons are added before base.LoadContent
        /// runs. Their order here is the order they are added to the menu.
        /// </summary>
        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");            
            var player = Player.PlayerOne;            

            AddButton(Helmet);
            AddButton(Suit);
            AddButton(Boots);
            AddButton(PICK);         
            AddButton(MULE);
                    
            base.LoadContent();
        }

        /// <summary>
        /// Clicks are ignored until a controlling player is set. A button whose text matches none
        /// of the constants falls through the switch and does nothing.
        /// </summary>
        public override void HandleClick(Button button)
        {            
            if (ControllingPlayer == null)
                return;
            var player1 = ControllingPlayer.Value;
            switch (button.Text)
            {
                case Helmet:
                    // The second argument false is passed the same way for every category screen.
                    AddScreen(new AskDaisyScreenHelmet(), false);
                    break;
                case Boots:
                    AddScreen(new AskDaisyScreenBoots(), false);
                    break;
                case Suit:
                    AddScreen(new AskDaisyScreenSuit(), false);
                    break;
                case PICK:
                    AddScreen(new AskDaisyScreenPICK(), false);
                    break;
                case MULE:                                        
                    AddScreen(new AskDaisyScreenMULE(), false);
                    break;
            }
        }
    }
}
