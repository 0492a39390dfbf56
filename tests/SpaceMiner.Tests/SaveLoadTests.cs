using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Prilerel;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.TerrainSystem;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.BotScripts;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.IO;
using SpaceMiner.Screens;
using SpaceMiner.XM_TerrainSystem;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Worlds saved by GameWorld.Save, loaded back as the Saved Games menu and the new world do,
    /// and listed, refused or deleted by the Saved Games menu, in a storage folder of its own.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class SaveLoadTests : IDisposable
    {
        const string World = "World1";
        static readonly PrilerelNetworkGamer Host = new PrilerelNetworkGamer("Miner", "Miner", 1, true, true);
        static readonly GameTime Frame = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));

        readonly string _personal = StorageDevice.RootPath;
        readonly string _root = Path.Combine(Path.GetTempPath(), "SaveLoadTests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Shows the worlds listed and presses X on one.
        /// </summary>
        class SavedGames : SavedGamesMenu
        {
            public string[] Worlds { get { return MenuEntries.Select(entry => entry.Text).ToArray(); } }
            public void PressX(string world)
            {
                CurrentEntry = MenuEntries.Single(entry => entry.Text == world);
                OnXPressed(PlayerIndex.One);
            }
        }

        /// <summary>
        /// The storage device and container open as the game opens them, with these world folders.
        /// </summary>
        void OpenContainer(params string[] worlds)
        {
            Directory.CreateDirectory(_root);
            StorageDevice.RootPath = _root;
            StorageContainerIO.InitializeDevice();
            StorageContainerIO.InitializeStorageContainer("Xenominer");
            foreach (string world in worlds)
                StorageContainerIO.SCIO.SC.CreateDirectory(world);
        }

        public void Dispose()
        {
            GameWorld.GAMEWORLD = null;
            WorldData.WorldItems = null;
            VLockChangeLog.FlushLog();
            PlayerTests.CloseWorld(_personal, _root);
        }

        /// <summary>
        /// A GameWorld with what its save reads (items, bots, scripts, terrain log) and no world
        /// thread.
        /// </summary>
        static GameWorld NewGameWorld()
        {
            var gameWorld = (GameWorld)RuntimeHelpers.GetUninitializedObject(typeof(GameWorld));
            gameWorld.WorldName = World;
            gameWorld.WorldItems = new WorldItems();
            gameWorld._bots = new BotContainer();
            gameWorld.botPrograms = new Dictionary<string, BotScript>();
            gameWorld._terrainSystem = (Xenominer_TerrainSystem)RuntimeHelpers.GetUninitializedObject(typeof(Xenominer_TerrainSystem));
            GameWorld.GAMEWORLD = gameWorld;
            return gameWorld;
        }

        [Fact]
        public void SavedWorldLoadsBackWithItsPlacedItemItsVoxelAndThePlayersInventory()
        {
            using var game = InventoryTests.NewScreenManager();
            NetworkManager.Initialize();
            OpenContainer(World);
            Prilerel.GlobalHelpers.worldName = World;
            StorageContainerIO.GetDirectoryNamesOnStartup();

            // Play: the player picks up bars and places a solar array, which logs its voxel.
            var player = PlayerSystem.GetPlayer(World, Host);
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Copper Bar", 7)));
            GameWorld gameWorld = NewGameWorld();
            var placed = (VoxelTypeItem)ItemFactory.GetItem("Class A Solar Array");
            placed.RenderPosition = new Vector3(70, 41, -20);
            gameWorld.WorldItems.LoadItem_FromDeserializedList(placed);
            VLockChangeLog.LogChange(70, 41, -20, (byte)placed.VoxType);

            gameWorld.Save(false);
            for (int wait = 0; gameWorld.IsSaving && wait < 500; wait++)
                Thread.Sleep(10);
            Assert.False(gameWorld.IsSaving);

            // Back at the menu: nothing of the world is left in memory.
            VLockChangeLog.FlushLog();
            PlayerSystem.ResetPlayers();
            GameWorld.GAMEWORLD = null;

            // Load: the menu reads the world file, the new world its player, change log and items.
            Assert.True(new WorldIO().Load(World));
            var loaded = PlayerSystem.GetPlayer(World, Host);
            Assert.True(VLockChangeLog.Load(World));
            GameWorld loadedWorld = NewGameWorld();
            WorldData.SyncWorldItems();

            Assert.Equal((byte)placed.VoxType, VLockChangeLog.GatherTypeAt(70, 41, -20));
            BaseItem item = Assert.Single(loadedWorld.WorldItems.ItemsInWorld.GetAllItemsAsList());
            Assert.Equal(placed.Name, item.Name);
            Assert.Equal((70, 41, -20), (item.Position.X, item.Position.Y, item.Position.Z));
            Assert.Equal(7, loaded.AvailableTypes("Copper Bar").Amount);
        }

        [Fact]
        public void AVlockWithMoreEditsThanSixteenBitsOfLogLengthSavesAndLoadsWithTheVlocksAfterIt()
        {
            OpenContainer(World);
            Prilerel.GlobalHelpers.worldName = World;
            StorageContainerIO.GetDirectoryNamesOnStartup();

            // Vlock 0,0 built over 65 layers (16 640 edits), then one edit in vlock 1,0.
            for (int y = 60; y < 125; y++)
                for (int x = 0; x < 16; x++)
                    for (int z = 0; z < 16; z++)
                        VLockChangeLog.LogChange(x, y, z, (byte)VoxelType.GRANITE);
            VLockChangeLog.LogChange(20, 41, 3, (byte)VoxelType.DARK_BASALT);
            Assert.True(VLockChangeLog.Save());
            VLockChangeLog.FlushLog();

            Assert.True(VLockChangeLog.Load(World));
            Assert.Equal((byte)VoxelType.GRANITE, VLockChangeLog.GatherTypeAt(15, 124, 15));
            Assert.Equal((byte)VoxelType.DARK_BASALT, VLockChangeLog.GatherTypeAt(20, 41, 3));

            // A log saved before, with 16-bit lengths, still loads.
            var old = new DynamicCustomBinaryBuffer(new byte[22]);
            old.Write(0x7BCD0003);
            old.Write(1);
            old.Write(1);
            old.Write(0);
            old.Write((ushort)4);
            foreach (byte value in new byte[] { 4, 41, 3, (byte)VoxelType.GRANITE })
                old.Write(value);
            VLockChangeLog.DeserializeLog(new DynamicCustomBinaryBuffer(old.Data));
            Assert.Equal((byte)VoxelType.GRANITE, VLockChangeLog.GatherTypeAt(20, 41, 3));
        }

        [Fact]
        public void AQuitWorldsFrameCounterLeavesTheGamesContentForTheNextWorld()
        {
            using var game = InventoryTests.NewScreenManager();
            var font = game.Content.Load<SpriteFont>("Fonts\\digital-md");

            // What the finalizer does once the quit world's GameplayScreen is collected.
            new FrameRateCounter(game, Vector2.Zero, Color.White, Color.Black, font).Dispose();

            Assert.False(font.Texture.IsDisposed);
            Assert.False(BaseModel.g_colorEffect.IsDisposed);
        }

        [Fact]
        public void AnOldFormatWorldIsConvertedIntoTheChangeLogAndItsVlockFileRemoved()
        {
            TerrainTests.LoadVoxelTypes();
            OpenContainer(World);
            Prilerel.GlobalHelpers.worldName = World;
            StorageContainerIO.GetDirectoryNamesOnStartup();

            // An old save: vlock 3,2 as generated, with a voxel built on top of the column at 5,7.
            var generator = (TerrainGenerator)Activator.CreateInstance(typeof(LoadingScreen).Assembly.GetType("Prilerel.TerrainSystem.RockLavaTerrainGenerator"));
            var vlock = new VLockData();
            vlock.Init(3, 2, false);
            generator.Generate(vlock, null);
            int top = 127;
            while (vlock.VoxelData[5 + 7 * 16 + top * 256] == (byte)VoxelType.Air)
                top--;
            byte built = vlock.VoxelData[5 + 7 * 16 + top * 256];
            vlock.VoxelData[5 + 7 * 16 + (top + 1) * 256] = built;
            var writer = new WorldIOManager(World);
            writer.StartConversion(new List<string>(), generator);
            Assert.True(writer.SaveVlock(vlock));

            // As the loading screen converts it, with its generator; 9-9 fails to load, is counted
            // and the worker goes on to 3-2.
            var converter = new WorldIOManager(World);
            converter.StartConversion(new List<string> { "9-9", "3-2" }, generator);
            for (int wait = 0; converter.ConversionPercent() != 1f && wait < 500; wait++)
                Thread.Sleep(10);
            converter.FinalizeConvert();

            Assert.Equal(built, VLockChangeLog.GatherTypeAt(3 * 16 + 5, top + 1, 2 * 16 + 7));
            Assert.False(StorageContainerIO.SCIO.SC.FileExists(World + "\\3-2"));
            VLockChangeLog.FlushLog();
            Assert.True(VLockChangeLog.Load(World));
            Assert.Equal(built, VLockChangeLog.GatherTypeAt(3 * 16 + 5, top + 1, 2 * 16 + 7));
        }

        [Fact]
        public void SavedGamesHidesWorldsStartingWithTwoUnderscores()
        {
            MenuJobTests.Run((game, players) =>
            {
                OpenContainer(World, "__Tutorial");
                var menu = new SavedGames();
                game.ScreenManager.AddScreen(menu, PlayerIndex.One);

                Assert.Equal(new[] { World }, menu.Worlds);
            });
        }

        [Fact]
        public void DeletingAWorldAsksAndThenRemovesItFromTheListAndTheStorage()
        {
            MenuJobTests.Run((game, players) =>
            {
                OpenContainer(World, "World2");
                var menu = new SavedGames();
                game.ScreenManager.AddScreen(menu, PlayerIndex.One);
                menu.PressX(World);
                game.ScreenManager.Update(Frame);

                MessageBox ask = game.ScreenManager.GetScreens().OfType<MessageBox>().Single();
                Assert.Equal("Delete", ask.Title);
                ask.HandleClick(new Button(XenoMinerFonts.MediumDigitalFont, "Yes"));

                Assert.Equal(new[] { "World2" }, menu.Worlds);
                Assert.Equal(new[] { "World2" }, StorageContainerIO.SCIO.SC.GetDirectoryNames());
            });
        }

        [Fact]
        public void ADamagedWorldFileShowsALoadErrorAndStaysInTheMenu()
        {
            MenuJobTests.Run((game, players) =>
            {
                OpenContainer(World);
                using (Stream stream = StorageContainerIO.SCIO.SC.CreateFile(World + "\\WorldInfo.xm"))
                    stream.Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 0, 8);
                var menu = new SavedGames();
                game.ScreenManager.AddScreen(menu, PlayerIndex.One);

                menu.HandleClick(new Button(XenoMinerFonts.MediumDigitalFont, World));
                menu.Update(Frame, false, false);
                game.ScreenManager.Update(Frame);

                Assert.Equal("LOAD ERROR", game.ScreenManager.GetScreens().OfType<MessageBox>().Single().Title);
                Assert.Empty(game.ScreenManager.GetScreens().OfType<LoadingScreen>());
                Assert.Equal(new[] { World }, menu.Worlds);
            });
        }
    }
}
