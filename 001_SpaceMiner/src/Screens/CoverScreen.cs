/*
 * Base for popup HUD screens that hide the gameplay HUD while they are loaded and keep the game
 * running beneath them. On load it turns the first GameplayScreen's HUD off, and on dispose it
 * turns it back on. Each update skips the subclass hook UpdateScreen whenever the screen is
 * covered, except in a network game.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Prilerel.Screens;


namespace SpaceMiner.Screens
{
    public abstract class CoverScreen : GameScreen
    {
        #region Properties

        protected bool IgnoreUpdate { get; private set; }
        protected bool IsScreenCovered { get; private set; }

        #endregion

        #region Initialization

        protected CoverScreen()
        {
            this.IsPopup = true;
            this.IsHUD = true;
            this.KeepRunningGame = true;
        }

        #endregion

        #region Load Content

        public override void LoadContent()
        {
            base.LoadContent();
            this.ShowGameplayHud(true);
        }

        #endregion

        #region Dispose

        protected override void Dispose()
        {
            base.Dispose();
            this.ShowGameplayHud(false);
        }

        private void ShowGameplayHud(bool show)
        {
            var screens = base.ScreenManager.GetScreens();

            var gameplay = screens.FirstOrDefault(gameScreen => gameScreen is GameplayScreen) as GameplayScreen;
            if (gameplay == null) return;

            // The flag is inverted: showing this screen means hiding the gameplay HUD. If no
            // GameplayScreen is open, nothing changes.
            gameplay.ShowHud = !show;
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // need to have focus...
            base.Update(gameTime, true, false);

            // The real covered state is kept here, even though base.Update above was told the
            // screen is uncovered.
            this.IsScreenCovered = coveredByOtherScreen;

            // In a network game the screen keeps updating while covered; offline, a covered screen
            // pauses its own logic.
            this.IgnoreUpdate = this.IsScreenCovered && !Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.IsNetworkGame;

            if (this.IgnoreUpdate)
                return;

            this.UpdateScreen(gameTime);
        }

        protected virtual void UpdateScreen(GameTime gameTime)
        {
            
        }

        #endregion
    }
}
