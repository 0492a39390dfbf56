using System;
using Microsoft.Xna.Framework;
using Prilerel.Screens;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Makes a GraphicsDevice: needs DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class ScreenManagerTests
    {
        [Fact]
        public void ScreensShowInTheOrderAddedAndExitScreenRemovesOne()
        {
            using (var game = new Game())
            {
                var graphics = new GraphicsDeviceManager(game);
                ((IGraphicsDeviceManager)graphics).CreateDevice();
                var manager = new ScreenManager(game);
                var frame = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));

                var first = new BackgroundScreen();
                var second = new BackgroundScreen();
                manager.AddScreen(first, null);
                manager.AddScreen(second, PlayerIndex.Two);
                manager.Update(frame);
                Assert.Equal(new GameScreen[] { first, second }, manager.GetScreens());
                Assert.Equal(PlayerIndex.Two, second.ControllingPlayer);

                second.ExitScreen();
                for (int i = 0; i < 5; i++)
                {
                    manager.Update(frame);
                }
                Assert.Equal(new GameScreen[] { first }, manager.GetScreens());
            }
        }
    }
}
