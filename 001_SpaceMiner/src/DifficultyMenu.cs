/*
 * Shows a dialog listing the player option modes as buttons, with the current mode selected at
 * first. Picking one stores it through PlayerOptions.SetMode and closes the screen. It then raises
 * OnClose for the controlling player.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    /// <summary>
    /// Allows user to select difficulty.
    /// </summary>
    public class DifficultyMenu : ButtonDialog
    {
        /// <summary>
        /// Close event.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> OnClose;

        #region Initialization

        
        /// <summary>
        /// Constructor.
        /// </summary>
        public DifficultyMenu(): base("Difficulty")
        {
            base.YPosition = TitleYPos;
            // Starts on the mode already in effect, so reopening the dialog highlights the current
            // choice.
            base.DefaultSelection = PlayerOptions.Mode;
        }


        /// <summary>
        /// Load content.
        /// </summary>
        public override void LoadContent()
        {
            base.AddDisplayButton("A", "a-select");
            base.AddDisplayButton("B", "b-back");

            // Add modes
            var modes = PlayerOptions.Modes;
            foreach (var item in modes)
            {
                base.AddButton(item);
            }
            // Base loading comes only after the display buttons and every mode button have been
            // added.
            base.LoadContent();
        }
        #endregion // Initialization


        #region Transaction Complete

        /// <summary>
        /// Handler to process button click event.
        /// </summary>
        public override void HandleClick(Button button)
        {
            // Each mode button was created from a mode name in LoadContent, so the button text is
            // the mode to apply.
            ChangeMode(button.Text);
        }
        
        
        /// <summary>
        /// Submits profile changes.
        /// </summary>
        private void ChangeMode(string mode)
        {
            PlayerOptions.SetMode(mode);
            ExitScreen();
            // The event fires only when a handler is attached and a controlling player is set.
            // Without a controlling player the mode is still saved and the screen still closes,
            // but no event is raised.
            if (OnClose != null && ControllingPlayer.HasValue)
            {
                OnClose(this, new PlayerIndexEventArgs(ControllingPlayer.Value));
            }
        }
        #endregion // Transaction Complete

    }
}
