using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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
        /// Shows the key boxes.
        /// </summary>
        class Controls : ControlChangeDialog
        {
            public IEnumerable<KeyTextbox> Boxes { get { return MenuEntries.OfType<KeyTextbox>(); } }
        }

        /// <summary>
        /// Counts the awards in place of the pressure effect, which needs a world.
        /// </summary>
        class Pressure : PressureReleaseEgg
        {
            public int Awards;
            public override void Award() { Awards++; }
        }

        /// <summary>
        /// Runs a menu job as the game's LoadContent sets it up (a device, the fonts and menu
        /// textures, the network handler, the options, the screen manager). With a players folder
        /// HOME is a folder of its own holding SavedGames/Xenominer/Xenominer/AllPlayers.
        /// </summary>
        internal static void Run(Action<XenominerGame, string> job, bool playersFolder = false)
        {
            // The storage root is read before HOME changes, so it keeps its own folder.
            _ = StorageDevice.RootPath;
            string home = Environment.GetEnvironmentVariable("HOME");
            string root = Path.Combine(Path.GetTempPath(), "MenuJobTests-" + Guid.NewGuid().ToString("N"));
            string players = Path.Combine(root, "Documents", "SavedGames", "Xenominer", "Xenominer", "AllPlayers");
            if (playersFolder)
            {
                Directory.CreateDirectory(players);
                Environment.SetEnvironmentVariable("HOME", root);
            }
            try
            {
                using (var game = new XenominerGame())
                {
                    GameManager.Game = game;
                    ((IGraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
                    GameFonts.Initialize<XenoMinerFonts>(game.Content);
                    PrilerelResources.Load(game.GraphicsDevice, game.Content);
                    NetworkManager.Initialize();
                    OptionsIO.InitializeOptions();
                    game.ScreenManager.Initialize();
                    job(game, players);
                }
            }
            finally
            {
                GameManager.Game = null;
                Environment.SetEnvironmentVariable("HOME", home);
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }

        static Button Click(string text)
        {
            return new Button(XenoMinerFonts.MediumDigitalFont, text);
        }

        [Fact]
        public void ResolutionSetStoresThePickWithTheColumnsAboveSet()
        {
            Run((game, players) =>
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
            });
        }

        [Fact]
        public void NewsOpensEachChapter()
        {
            Run((game, players) =>
            {
                var news = new NewsDialog();
                game.ScreenManager.AddScreen(news, PlayerIndex.One);
                foreach (string chapter in new[] { "What's New", "Bug Fixes", "Credits" })
                {
                    news.HandleClick(Click(chapter));
                }
                game.ScreenManager.Update(Frame);

                // A chapter whose content does not load is dropped by the screen manager.
                Assert.Equal(3, game.ScreenManager.GetScreens().OfType<InfoDialog>().Count());
                Assert.Single(game.ScreenManager.GetScreens().OfType<CreditsScreen>());
            });
        }

        [Fact]
        public void AWrongPromoCodeUnlocksNothing()
        {
            Run((game, players) =>
            {
                var promo = new PromoScreen();
                game.ScreenManager.AddScreen(promo, PlayerIndex.One);
                promo.HandleClick(Click("Enter Code"));
                game.ScreenManager.Update(Frame);

                ((Textbox)FocusManager.CurrentFocus).Value = "wrongcode";
                game.ScreenManager.GetScreens().OfType<TextboxDialog>().Single().HandleClick(Click("OK"));

                Assert.Equal("wrongcode", File.ReadAllText(Path.Combine(players, "Options.xm")));
                Assert.Equal(0, GameManager.GetPlayerInfo().PlayerLevel);
            }, true);
        }

        [Fact]
        public void ControlsSaveKeepsAReboundKey()
        {
            Keys jump = ActionMap.Map[GameActions.Jump];
            try
            {
                Run((game, players) =>
                {
                    var controls = new Controls();
                    game.ScreenManager.AddScreen(controls, PlayerIndex.One);
                    controls.Boxes.Single(box => box.TextLeft == "Jump").Key = Keys.J;
                    controls.HandleClick(Click("Save"));

                    Assert.Equal(Keys.J, ActionMap.Map[GameActions.Jump]);
                    XElement saved = XDocument.Load(Path.Combine(players, "KeyMaps.xml")).Root.Elements()
                        .Single(key => key.Attribute("action").Value == ((int)GameActions.Jump).ToString());
                    Assert.Equal(((int)Keys.J).ToString(), saved.Attribute("key").Value);
                }, true);
            }
            finally
            {
                ActionMap.Map[GameActions.Jump] = jump;
            }
        }

        [Fact]
        public void PressureSetsOffOnEachWholeSequenceOnly()
        {
            var egg = new Pressure();
            // A wrong key starts the sequence over; a finished one starts over by itself.
            foreach (Keys key in new[] { Keys.P, Keys.R, Keys.E, Keys.X, Keys.S })
                egg.Check(key);
            Assert.Equal(0, egg.Awards);
            foreach (string word in new[] { "PRESSURE", "PRESSURE" })
                foreach (char c in word)
                    egg.Check((Keys)c);
            Assert.Equal(2, egg.Awards);
        }
    }
}
