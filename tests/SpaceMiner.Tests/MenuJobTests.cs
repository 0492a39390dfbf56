using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Prilerel;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.TerrainSystem;
using Prilerel.World;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.IO;
using SpaceMiner.Screens;
using SpaceMiner.Statistics;
using SpaceMiner.Statistics.SpaceMinerAwards;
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
        static readonly PrilerelNetworkGamer Miner = new PrilerelNetworkGamer("Miner", "Miner", 1, true, true);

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
        public void ARightClickOnAListOpensItsContextMenuAndTheChoiceRunsItsAction()
        {
            Run((game, players) =>
            {
                var input = InputState.Instance;
                void Mouse(string state, int at, ButtonState right)
                {
                    var mouse = new MouseState(at, at, 0, ButtonState.Released, ButtonState.Released, right, ButtonState.Released, ButtonState.Released);
                    typeof(InputState).GetField(state, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(input, mouse);
                }
                try
                {
                    var news = new NewsDialog();
                    game.ScreenManager.AddScreen(news, PlayerIndex.One);
                    var list = new MenuEntryList(XenoMinerFonts.MediumDigitalFont);
                    bool copied = false;
                    list.AddContext("Copy", () => copied = true);

                    // The pointer comes over the list, then the right button goes down.
                    Mouse("LastMouseState", 190, ButtonState.Released);
                    Mouse("CurrentMouseState", 190, ButtonState.Released);
                    list.HandleInput(news, Frame, input);
                    Mouse("CurrentMouseState", 200, ButtonState.Pressed);
                    Assert.True(list.HandleInput(news, Frame, input));

                    game.ScreenManager.Update(Frame);
                    var context = game.ScreenManager.GetScreens().OfType<ContextMenu>().Single();
                    var entries = (List<MenuEntry>)typeof(MenuScreen).GetField("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context);
                    entries.Single(entry => entry.Text == "Copy").OnSelectEntry(PlayerIndex.One);
                    Assert.True(copied);
                }
                finally
                {
                    Mouse("LastMouseState", 0, ButtonState.Released);
                    Mouse("CurrentMouseState", 0, ButtonState.Released);
                }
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
        public void AFirstJumpEarnsOneGiantLeapAtTheNextCheck()
        {
            var second = new GameTime(TimeSpan.FromSeconds(1.1), TimeSpan.FromSeconds(1.1));
            Run((game, players) =>
            {
                var player = new Player(Miner, false);
                Player.PlayerOne = player;
                try
                {
                    // The award as InitializeAwards finds it in the game's assembly; the world
                    // updates the manager each frame.
                    var awards = new AwardManager();
                    var leap = new LeapAward();
                    awards.AwardLookup.Add(leap.AwardTitle, leap);
                    awards.Update(second);
                    Assert.False(leap.Awarded);

                    player.PlayerController.JumpHandler();
                    awards.Update(second);

                    Assert.True(leap.Awarded);
                    Assert.Equal(leap.AwardTitle, awards.AwardPopups.Single().AwardTitle);
                }
                finally
                {
                    Player.PlayerOne = null;
                }
            });
        }

        [Fact]
        public void ATutorialShowsOnlyWithShowTutorialsOn()
        {
            Run((game, players) =>
            {
                Player.PlayerOne = new Player(Miner, false);
                // A page shows while the player stands on solid ground.
                typeof(Prilerel.GameObjects.PlayerController).GetProperty("FootVoxel").SetValue(Player.PlayerOne.PlayerController, ZalbeTo.VoxelType.Dirt);
                // The world as its options and tutorials use it, without its terrain.
                var world = GameWorld.GAMEWORLD = (GameWorld)RuntimeHelpers.GetUninitializedObject(typeof(GameWorld));
                world.tutorials = new TutorialManager();
                var options = new OptionsIO();
                try
                {
                    options.ShowTutorials = false;
                    world.SetOptions(options);
                    GameWorld.ShowTutorial(TutorialTypes.FirstSunRise);
                    world.tutorials.Update(Frame);
                    game.ScreenManager.Update(Frame);
                    Assert.Empty(game.ScreenManager.GetScreens().OfType<TutorialScreen>());

                    options.ShowTutorials = true;
                    world.SetOptions(options);
                    GameWorld.ShowTutorial(TutorialTypes.FirstLoad);
                    world.tutorials.Update(Frame);
                    game.ScreenManager.Update(Frame);
                    Assert.Single(game.ScreenManager.GetScreens().OfType<TutorialScreen>());
                }
                finally
                {
                    TutorialManager.StopShowing = false;
                    GameWorld.GAMEWORLD = null;
                    Player.PlayerOne = null;
                }
            });
        }

        [Fact]
        public void PumpTypedInPlaySetsOffThePressureReleaseOnlyWhenWholeAndOpensNothing()
        {
            // The pressure cue plays; the player is made with the game's items.
            AudioTests.RestartAudio();
            using var game = InventoryTests.NewScreenManager();
            NetworkManager.Initialize();
            PrilerelNetworkHandler.NetworkHandler.ThisGamer = Miner;
            var codex = VET_TerrainSystem._voxelCodex;
            GameWorld world = BotTests.ArenaGameWorld(game, new List<SetVoxelCommand>(), out _, out _);
            // The manager was never initialized, so screens the player opens wait in its list.
            typeof(GameWorld).GetField("_screenManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(world, GlobalHelpers.screenManager);
            Player.PlayerOne = InventoryTests.NewPlayer();
            var screen = new GameplayScreen(GlobalHelpers.screenManager, PlayerIndex.One, false);
            // As after the screen's first uncovered update.
            typeof(GameplayScreen).GetField("hasLostFocus", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, false);
            try
            {
                // A wrong key starts the sequence over; the whole one sets it off.
                foreach (Keys key in new[] { Keys.P, Keys.U, Keys.X, Keys.P, Keys.U, Keys.M, Keys.P })
                {
                    Assert.Equal(0f, world.prTime);
                    foreach (Keys[] held in new[] { new[] { key }, new Keys[0] })
                    {
                        BotTests.Press(held);
                        screen.HandleInput(Frame, InputState.Instance);
                    }
                }
                Assert.Equal(4f, world.prTime);
                Assert.Equal(4f, world.totalPRTime);
                // No key of it is taken in play: nothing opens over the game.
                Assert.Empty((List<GameScreen>)typeof(ScreenManager).GetField("ScreensToAdd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GlobalHelpers.screenManager));
            }
            finally
            {
                Player.PlayerOne = null;
                GameWorld.GAMEWORLD = null;
                World.WORLD = null;
                VET_TerrainSystem._voxelCodex = codex;
            }
        }

        [Fact]
        public void PauseMenuRespawnEmptiesTheBackpackButKeepsItsActiveTank()
        {
            using var game = InventoryTests.NewScreenManager();
            GameFonts.Initialize<XenoMinerFonts>(game.Content);
            NetworkManager.Initialize();
            var codex = VET_TerrainSystem._voxelCodex;
            BotTests.ArenaGameWorld(game, new List<SetVoxelCommand>(), out _, out _);
            Player player = Player.PlayerOne = new Player(Miner, false);
            Equipinator2000.DefaultEquip(player);
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Copper Bar", 7), false, false));
            var spare = (Tank)ItemFactory.GetItem("RJ-45");
            Assert.True(player.PersonalStore.GearSlots.Add(spare));
            try
            {
                var pause = new PauseMenu();
                GlobalHelpers.screenManager.AddScreen(pause, PlayerIndex.One);
                pause.HandleClick(Click("Respawn"));
                // The manager was never initialized, so the question waits in its list.
                var screens = (List<GameScreen>)typeof(ScreenManager).GetField("ScreensToAdd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GlobalHelpers.screenManager);
                screens.OfType<Prilerel.Screens.Menu.MessageBox>().Single().HandleClick(Click("Yes"));

                Assert.Equal(0, InventoryTests.Held(player, "Copper Bar"));
                Assert.Equal(0, player.PersonalStore.Count);
                Assert.Equal(100f, player.Oxygen);
                // The spare tank went with the backpack: breathing past the full tank finds no other.
                float hours = 8f;
                Assert.False(player.PersonalStore.Breathe(ref hours));
                Assert.NotSame(spare, player.Tank);
            }
            finally
            {
                Player.PlayerOne = null;
                GameWorld.GAMEWORLD = null;
                World.WORLD = null;
                VET_TerrainSystem._voxelCodex = codex;
            }
        }
    }
}
