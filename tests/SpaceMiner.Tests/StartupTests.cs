using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Prilerel;
using Prilerel.IO;
using Prilerel.Network;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Starts the game as Main does, in a saved-games folder of its own. Needs DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class StartupTests
    {
        /// <summary>
        /// The game as Main starts it, stopping itself once the main menu is on top (or after
        /// about ten seconds of frames).
        /// </summary>
        public class WatchedGame : XenominerGame
        {
            public static bool ReachedMainMenu;
            int _frames;

            protected override void Update(GameTime gameTime)
            {
                base.Update(gameTime);
                ReachedMainMenu = ScreenManager.GetScreens().LastOrDefault() is MainMenu;
                if (ReachedMainMenu || ++_frames > 600)
                    Exit();
            }
        }

        [Fact]
        public void GameStartsAndShowsTheMainMenu()
        {
            string personal = StorageDevice.RootPath;
            string root = Path.Combine(Path.GetTempPath(), "StartupTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            StorageDevice.RootPath = root;
            try
            {
                // A local connection saved before, so sign-in asks for no gamer name.
                StorageContainerIO.InitializeDevice();
                StorageContainerIO.InitializeStorageContainer("Xenominer");
                new ClientConnectionsIO { LocalConnection = new ConnectionDescription { GamerTag = "Tester", IP = "127.0.0.1", Port = 14250 } }.Save();
                StorageContainerIO.DeInit();

                // As GameManager.Run does, but a failure fails the test instead of opening the
                // error report.
                using (var game = new WatchedGame())
                {
                    GameManager.Game = game;
                    game.Run();
                }

                Assert.True(WatchedGame.ReachedMainMenu);
            }
            finally
            {
                GameManager.Game = null;
                StorageContainerIO.DeInit();
                StorageDevice.RootPath = personal;
                Directory.Delete(root, true);
            }
        }
    }
}
