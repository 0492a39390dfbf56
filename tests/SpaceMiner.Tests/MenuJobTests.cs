using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Prilerel;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.IO;
using SpaceMiner.Screens;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// The menus reached from the main menu, run through the game's screen manager. Makes a
    /// GraphicsDevice for the fonts and needs DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class MenuJobTests
    {
        static readonly GameTime Frame = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));

        /// <summary>
        /// Shows the entries and one menu update.
        /// </summary>
        class Resolutions : ResolutionDialog
        {
            public Resolutions(OptionsIO options) : base(options) { }
            public IList<MenuEntry> Entries { get { return MenuEntries; } }
            public Rectangle Inner { get { return InnerBounds; } }
            public void Frame() { UpdateMenu(MenuJobTests.Frame); }
        }

        /// <summary>
        /// As the game's LoadContent: a device, the fonts and menu textures, the network handler, the
        /// options, the screen manager.
        /// </summary>
        static XenominerGame Start()
        {
            var game = new XenominerGame();
            GameManager.Game = game;
            ((IGraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
            GameFonts.Initialize<XenoMinerFonts>(game.Content);
            PrilerelResources.Load(game.GraphicsDevice, game.Content);
            NetworkManager.Initialize();
            OptionsIO.InitializeOptions();
            game.ScreenManager.Initialize();
            return game;
        }

        [Fact]
        public void ResolutionSetStoresThePickWithTheColumnsAboveSet()
        {
            using (XenominerGame game = Start())
            {
                try
                {
                    var options = new OptionsIO();
                    var dialog = new Resolutions(options);
                    game.ScreenManager.AddScreen(dialog, PlayerIndex.One);
                    dialog.Frame();

                    // The columns start at the inner corner and end above Set.
                    Button set = dialog.Entries.OfType<Button>().Single();
                    Assert.Equal(new Vector2(dialog.Inner.X, dialog.Inner.Y), dialog.Entries[0].Position);
                    Assert.All(dialog.Entries.OfType<RadioButton>(), radio => Assert.True(radio.Position.Y + radio.Height <= set.Position.Y));

                    dialog.Entries.OfType<RadioButton>().Single(radio => radio.Text == "1600 x 900").OnSelectEntry(PlayerIndex.One);
                    dialog.HandleClick(set);
                    Assert.Equal("1600 x 900", options.Resolution);
                }
                finally
                {
                    GameManager.Game = null;
                }
            }
        }

        [Fact]
        public void NewsOpensEachChapter()
        {
            using (XenominerGame game = Start())
            {
                try
                {
                    var news = new NewsDialog();
                    game.ScreenManager.AddScreen(news, PlayerIndex.One);
                    foreach (string chapter in new[] { "What's New", "Bug Fixes", "Credits" })
                    {
                        news.HandleClick(new Button(XenoMinerFonts.MediumDigitalFont, chapter));
                    }
                    game.ScreenManager.Update(Frame);

                    // A chapter whose content does not load is dropped by the screen manager.
                    Assert.Equal(3, game.ScreenManager.GetScreens().OfType<InfoDialog>().Count());
                    Assert.Single(game.ScreenManager.GetScreens().OfType<CreditsScreen>());
                }
                finally
                {
                    GameManager.Game = null;
                }
            }
        }

        [Fact]
        public void AWrongPromoCodeUnlocksNothing()
        {
            // The storage root is read before HOME changes, so it keeps its own folder.
            _ = StorageDevice.RootPath;
            string home = Environment.GetEnvironmentVariable("HOME");
            string root = Path.Combine(Path.GetTempPath(), "MenuJobTests-" + Guid.NewGuid().ToString("N"));
            string players = Path.Combine(root, "Documents", "SavedGames", "Xenominer", "Xenominer", "AllPlayers");
            Directory.CreateDirectory(players);
            Environment.SetEnvironmentVariable("HOME", root);
            try
            {
                using (XenominerGame game = Start())
                {
                    try
                    {
                        var promo = new PromoScreen();
                        game.ScreenManager.AddScreen(promo, PlayerIndex.One);
                        promo.HandleClick(new Button(XenoMinerFonts.MediumDigitalFont, "Enter Code"));
                        game.ScreenManager.Update(Frame);

                        ((Textbox)FocusManager.CurrentFocus).Value = "wrongcode";
                        game.ScreenManager.GetScreens().OfType<TextboxDialog>().Single()
                            .HandleClick(new Button(XenoMinerFonts.MediumDigitalFont, "OK"));

                        Assert.Equal("wrongcode", File.ReadAllText(Path.Combine(players, "Options.xm")));
                        Assert.Equal(0, GameManager.GetPlayerInfo().PlayerLevel);
                    }
                    finally
                    {
                        GameManager.Game = null;
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
                Directory.Delete(root, true);
            }
        }
    }
}
