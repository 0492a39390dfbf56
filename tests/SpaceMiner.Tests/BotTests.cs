using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Prilerel;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using Prilerel.Structures;
using Prilerel.TerrainSystem;
using Prilerel.World;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.BotScripts;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.IO;
using SpaceMiner.XM_TerrainSystem;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Bots as the game runs them: a script from the bot screen's list, compiled with its macros,
    /// given to a bot the player deploys, run frame by frame in a world of known voxels.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class BotTests : IDisposable
    {
        static readonly PrilerelNetworkGamer Host = new PrilerelNetworkGamer("Miner", "Miner", 1, true, true);

        readonly Game _game;
        readonly VLockData _vlock;
        readonly VoxelTypeCodex _codex = VET_TerrainSystem._voxelCodex;

        public BotTests()
        {
            // The bot's cue plays, so OpenAL must be up again after an earlier test's game.
            AudioTests.RestartAudio();
            _game = InventoryTests.NewScreenManager();
            // The network handler with the signed-in gamer, as after the game's sign-in.
            NetworkManager.Initialize();
            PrilerelNetworkHandler.NetworkHandler.ThisGamer = Host;
            VDataManager_Arena data;
            ArenaGameWorld(_game, new List<SetVoxelCommand>(), out _vlock, out data);

            Player.PlayerOne = new Player(Host, false);
            Player.PlayerOne.Equip((Backpack)ItemFactory.GetItem("DayTrek II"), false);
        }

        public void Dispose()
        {
            // As the game does on leaving the world: the bots' cues stop.
            GameWorld.GAMEWORLD._bots.StopSound();
            GameWorld.GAMEWORLD = null;
            World.WORLD = null;
            VLockChangeLog.FlushLog();
            VoxelLock.Flush();
            VET_TerrainSystem._voxelCodex = _codex;
            _game.Dispose();
        }

        /// <summary>
        /// The game world over the arena's VLock (0, 0), all air until a test sets voxels, with the
        /// shipped voxel types as the game loads them (VoxelWorldTests keeps its own); no world
        /// thread runs, so the voxel edits queued stay in edits.
        /// </summary>
        internal static GameWorld ArenaGameWorld(Game game, List<SetVoxelCommand> edits, out VLockData vlock, out VDataManager_Arena data)
        {
            vlock = VoxelWorldTests.ArenaVlock(out data);
            var codex = new Xenominer_VoxelTypeCodex();
            codex.Initialize(game.Content);
            VET_TerrainSystem._voxelCodex = codex;
            var world = (World)RuntimeHelpers.GetUninitializedObject(typeof(World));
            Set(world, "_vDataManager", data);
            Set(world, "_voxelLock", new object());
            Set(world, "_voxelCmdList", edits);
            world.StructFlowSystem = new StructuresAndSystemsManager();
            world.StructFlowSystem.InitializeSystems(new StructureSystem());
            World.WORLD = world;
            var gameWorld = (GameWorld)RuntimeHelpers.GetUninitializedObject(typeof(GameWorld));
            gameWorld.world = world;
            gameWorld.WorldItems = new WorldItems();
            gameWorld._bots = new BotContainer();
            gameWorld.botPrograms = new Dictionary<string, BotScript>();
            GameWorld.GAMEWORLD = gameWorld;
            return gameWorld;
        }

        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>
        /// The player, standing at the cell given and looking along -Z, deploys the bot item with
        /// the script; the bot is run at 60 frames a second until it has come back.
        /// </summary>
        static Bot Run(BotScript script, Vector3 at, BotItem item)
        {
            bool valid = false;
            string program = script.BotCommands(ref valid);
            Assert.True(valid);
            Player.PlayerOne.PlayerController.SetPositionOnInit(at + new Vector3(0.5f));
            Player.PlayerOne.Camera.LookVector = Vector3.Forward;
            Player.PlayerOne.AddBot(program, script.types, item);
            Bot bot = GameWorld.GAMEWORLD._bots.GetBot(0);

            var step = TimeSpan.FromSeconds(1 / 60.0);
            for (int frame = 0; frame < 60 * 60 && !bot.done; frame++)
                bot.Update(new GameTime(TimeSpan.FromTicks(step.Ticks * frame), step));
            Assert.True(bot.done);
            return bot;
        }

        [Fact]
        public void BotMovesTurnsAndMinesAsItsScriptSaysAndTheVoxelComesBackInItsCargo()
        {
            _vlock.SetVoxel(6, 70, 6, (byte)VoxelType.COPPER_ORE);
            var script = new BotScript { Name = "Dig", botScript = "0Armfaf" };
            script.SetMacro('A', "mfmf");
            var item = new BotItem();
            Player.PlayerOne.AddToInventory(item);

            Bot bot = Run(script, new Vector3(4, 70, 8), item);

            // Two cells along -Z, a right turn to +X, one cell on; the ore ahead is dug.
            Assert.Equal(new Vector3(5, 70, 6), bot.Position);
            Assert.Equal(Vector3.Right, bot.facing);
            Assert.Equal(1, Player.PlayerOne.PersonalStore.GetItem(ItemFactory.GetItem(VoxelType.COPPER_ORE).Name).Amount);
            // The bot comes back to its item when the script ends.
            Assert.False(item.Deployed);
        }

        /// <summary>
        /// Holds down the keys given, as the game reads the keyboard at the start of a frame.
        /// </summary>
        internal static void Press(params Keys[] keys)
        {
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new List<Keys>(keys) });
            InputState.Instance.Update(Rectangle.Empty, new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
        }

        [Fact]
        public void XOnTheIdleBotInViewTakesItIntoTheHotbarAndTheCrosshairOffersItBeforeTheVoxelBehind()
        {
            _vlock.SetVoxel(4, 70, 4, (byte)VoxelType.DARK_BASALT);
            // The pilon's bot, as GameWorld places it: no script of the player's and no item.
            var bot = new Bot(new Vector3(4.5f, 70, 6.5f), Vector3.Forward, "1", null, Host);
            GameWorld.GAMEWORLD._bots.AddBot(bot);
            Player.PlayerOne.Camera.position = new Vector3(4.5f, 70.5f, 9.5f);
            Player.PlayerOne.Camera.LookVector = Vector3.Forward;

            Assert.Same(bot, Player.PlayerOne.ObjectIntersect(false, InteractionType.XInteract));
            Press();
            Press(ActionMap.Map[GameActions.Interact]);
            Player.PlayerOne.HandleInput(new GameTime(), InputState.Instance, PlayerIndex.One);
            Press();
            bot.Update(new GameTime());

            Assert.True(bot.done);
            Assert.True(Player.PlayerOne.HotItems.HasBot);
        }

        [Fact]
        public void BotBuildsWithTheMaterialItCarriesAndUsesItUp()
        {
            var script = new BotScript { Name = "Build", botScript = "0bf2" };
            script.types[2] = (VoxelTypeItem)ItemFactory.GetItem("Dark Basalt");
            Player.PlayerOne.PersonalStore.Add(ItemFactory.GetItem("Dark Basalt", 1));

            Run(script, new Vector3(4, 70, 8), null);

            Assert.Null(Player.PlayerOne.PersonalStore.GetItem("Dark Basalt"));
            // The world takes the placed voxel from the change log, as its vlocks do.
            VLockChangeLog.ApplyLog(_vlock, new List<Vector3i>(), new List<Vector3i>());
            Assert.Equal((byte)VoxelType.DARK_BASALT, _vlock.GetVoxel_Forced(4, 70, 7));
        }

        [Fact]
        public void BotRunsAScriptWhoseMacroEndsOnAMoveWithoutItsDirection()
        {
            // Macro bodies are not format-checked, so the program can end on a bare move, which
            // goes forward.
            var script = new BotScript { Name = "Walk", botScript = "0A" };
            script.SetMacro('A', "mfm");

            Bot bot = Run(script, new Vector3(4, 70, 8), null);

            Assert.Equal(new Vector3(4, 70, 6), bot.Position);
        }

        [Fact]
        public void ScriptIsRefusedWhenItsMacrosLoopOrACommandLacksItsDirection()
        {
            var script = new BotScript { botScript = "0Amf" };
            script.SetMacro('A', "mfB");
            script.SetMacro('B', "lA");
            Assert.Equal(BotScript.BotScriptError.Recurssion, script.Valid());

            script.SetMacro('B', "l");
            Assert.Equal(BotScript.BotScriptError.None, script.Valid());
            script.botScript = "0Amfa";
            Assert.Equal(BotScript.BotScriptError.Badformat, script.Valid());
            // Two macros that both use a third make no loop.
            script.botScript = "0AB";
            script.SetMacro('A', "C");
            script.SetMacro('B', "Cl");
            script.SetMacro('C', "mf");
            Assert.Equal(BotScript.BotScriptError.None, script.Valid());
            // The bot screen puts the cursor where the script goes wrong: a build needs a
            // direction and a material 2 to 8.
            Assert.Equal(3, BotScript.IsValidString("0bf9", 1));
        }

        [Fact]
        public void ScriptsAndBotsSavedWithTheWorldLoadBackAndThePlayersBotIsItsOwnAgain()
        {
            string personal = StorageDevice.RootPath;
            string root = Path.Combine(Path.GetTempPath(), "BotTests-" + Guid.NewGuid().ToString("N"));
            PlayerTests.OpenWorld(root);
            PrilerelNetworkHandler.NetworkHandler.ThisGamer = Host;
            try
            {
                var script = new BotScript { Name = "Walk", botScript = "1Ar" };
                script.SetMacro('A', "mf");
                script.types[2] = (VoxelTypeItem)ItemFactory.GetItem("Dark Basalt");
                GameWorld.GAMEWORLD.botPrograms[script.Name] = script;
                var item = new BotItem();
                Player.PlayerOne.AddToInventory(item);
                bool valid = false;
                Player.PlayerOne.AddBot(script.BotCommands(ref valid), script.types, item);
                Bot bot = GameWorld.GAMEWORLD._bots.GetBot(0);

                // What GameWorld.Save writes, then what a load reads before the world starts.
                Assert.True(new PlayerIO(Player.PlayerOne).Save("World1"));
                Assert.True(new BotIOList(GameWorld.GAMEWORLD._bots).Save("World1"));
                Assert.True(new BotScriptIOList(GameWorld.GAMEWORLD.botPrograms).Save("World1"));
                GameWorld.GAMEWORLD._bots = new BotContainer();
                GameWorld.GAMEWORLD.botPrograms = new Dictionary<string, BotScript>();
                Player.PlayerOne = new Player(Host, false);
                Assert.True(new PlayerIO(Player.PlayerOne).Load("World1"));
                Assert.True(new BotIOList().Load("World1"));
                Assert.True(new BotScriptIOList().Load("World1"));
                Player.PlayerOne.ConnectBots(GameWorld.GAMEWORLD._bots);

                BotScript loadedScript = GameWorld.GAMEWORLD.botPrograms["Walk"];
                Assert.Equal("1Ar", loadedScript.botScript);
                Assert.Equal("mf", loadedScript.GetMacro('A'));
                Assert.Equal("Dark Basalt", loadedScript.types[2].Name);
                Bot loaded = GameWorld.GAMEWORLD._bots.GetBot(0);
                Assert.Equal(bot.Position, loaded.Position);
                Assert.Equal("1mfr", loaded.commands);
                Assert.NotNull(loaded.Item);
                Assert.Same(loaded.Item, Player.PlayerOne.HotItems.GetBot(loaded.BotId.Value));
            }
            finally
            {
                PlayerTests.CloseWorld(personal, root);
            }
        }
    }
}
