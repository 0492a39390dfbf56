/*
 * Small dialog that offers the privacy choices "Public" and "Friends Only" and reports the chosen
 * label through OnClose before closing itself. MultiplayerMenu opens it and shows the returned
 * text on its privacy button.
 */
using System;
using Prilerel.Screens;
using Prilerel.Screens.Menu;


namespace SpaceMiner.Screens
{
    public class PrivacyMenu : ButtonDialog
    {
        #region Fields

        private Action<string> _onClose;

        #endregion

        #region Properties

        public Action<string> OnClose
        {
            get { return _onClose; }
            set { _onClose = value; }
        }

        #endregion

        #region Initialization

        public PrivacyMenu(string type)
            : base("PRIVACY")
        {
            this.YPosition = -1;
            this.SetHeight(250f);
            // The caller's current label becomes the default selection; it matches a button only
            // if it equals one of the texts added in LoadContent.
            this.DefaultSelection = type;
        }

        #endregion

        #region Load Content

        public override void LoadContent()
        {
            this.AddDisplayButton("A", "a-select");
            this.AddDisplayButton("B", "b-back");
            this.AddButton("Public");
            this.AddButton("Friends Only");

            base.LoadContent();
        }

        #endregion

        #region Handle Click

        public override void HandleClick(Button button)
        {
            // The clicked label is passed to OnClose even if it is unchanged; with no callback
            // set, the dialog simply closes.
            if (this.OnClose != null)
            {
                this.OnClose(button.Text);
            }
            ExitScreen();
        }

        #endregion
    }
}
