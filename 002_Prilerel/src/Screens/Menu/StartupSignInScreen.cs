/*
 * Startup screen that can show a memory-unit warning, signs in player one, makes sure a storage
 * device and container exist, and then adds the main menu. Update drives all of it. Sign-in is
 * tried each frame while the guide is hidden and no completion callback has arrived. Once
 * OnSignInCompleted sets the flag and EnsureStorage succeeds, a failed result is retried and a
 * successful one opens the main menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Net;
using Prilerel.IO;
using Prilerel.Network;

namespace Prilerel.Screens.Menu
{
    internal class StartupSignInScreen : ButtonMenu
    {
        private bool _warnMemoryUnit;
        private bool _signInCompleted;
        private bool _signInResult;

        public StartupSignInScreen(bool warnMemoryUnit)
        {
            this._warnMemoryUnit = warnMemoryUnit;
        }

        /// <summary>
        /// Empty overrides: this screen reacts to no input and ignores cancel.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }

        private void ShowMainMenu()
        {
            GlobalHelpers.ControllingPlayer = base.ControllingPlayer;
            PrilerelGame game = GameManager.Game;
            if (game != null)
            {
                var mainMenu = LookAndFeel.MenuManager.GetMainMenu();
                base.AddScreen(mainMenu, true);
            }
        }

        protected override void Update(GameTime gameTime)
        {
            if (this._warnMemoryUnit)
            {
                // Both flags are cleared first, so the warning is shown once and sign-in starts
                // over.
                this._warnMemoryUnit = false;
                this._signInCompleted = false;
                MessageBox box = MessageBox.MemoryUnitFailure(LookAndFeel.TitleYPos);
                this.Display(box, base.ControllingPlayer);
            }
            
            #region Sign In

            // Set every frame before TrySignIn reads ControllingPlayer.Value, which would throw on
            // null.
            base.ControllingPlayer = new PlayerIndex?(PlayerIndex.One);
            if (!base.IsGuideVisible && !this._signInCompleted)
            {
                this._signInResult = this.TrySignIn();
            }

            if ((this._signInCompleted && !base.IsGuideVisible) && this.EnsureStorage())
            {
                if (!this._signInResult)
                {
                    this._signInResult = this.TrySignIn();
                }
                else
                {
                    this.ShowMainMenu();
                }
            }
            #endregion
        }

        private bool TrySignIn()
        {
            return PrilerelNetworkHandler.NetworkHandler.SignIn(base.ScreenManager, base.ControllingPlayer.Value, new Action(this.OnSignInCompleted));
        }

        private bool EnsureStorage()
        {
            if (!StorageContainerIO.DeviceExists)
            {
                StorageContainerIO.InitializeDevice();
            }
            if (!StorageContainerIO.ContainerExists)
            {
                StorageContainerIO.InitializeStorageContainer(GlobalHelpers.GameTitle);
            }
            // The device is created before the container. Returns true only when both exist, so
            // Update keeps waiting frame by frame until they do.
            return (StorageContainerIO.DeviceExists && StorageContainerIO.ContainerExists);
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        private void OnSignInCompleted()
        {
            this._signInCompleted = true;
        }
    }
}
