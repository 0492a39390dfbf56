/*
 * A "Saving" dialog that ignores input and sets the global HostIsSaving flag as soon as it is
 * constructed. It shows a notice word-wrapped to its inner width. On every update it checks
 * whether a network game is still running and resets the game once none is.
 */
using Microsoft.Xna.Framework.Content;
using Prilerel;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens.Networking
{
    public class QuitGatherScreen : BaseDialog
    {
        string _displayText;

        public QuitGatherScreen()
            : base("Saving")
        {
            IgnoreInput = true;
            // This class sets the flag but never clears it.
            GlobalHelpers.HostIsSaving = true;
        }

        protected override void LoadContent(ContentManager content)
        {
            _displayText = WordWrapper.WrapText(Font, "Host is saving player data. Do not turn off the console", InnerBounds.Width);
        }

        protected override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);

            // The check runs every frame, so the reset happens on the first update after the
            // network game ends.
            if (!PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                GameManager.ResetGame();
            }
        }

        protected override void DrawScreen(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            SpriteBatch.DrawShadowString(Font, _displayText, InnerBounds.TopLeft(), Microsoft.Xna.Framework.Color.White * TransitionAlpha);
        }
    }
}
