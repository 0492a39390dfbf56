using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.IO;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// The player as the game makes it: PlayerSystem creates the host's player, with the default
    /// kit saved, in a storage folder of its own.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class PlayerTests : IDisposable
    {
        const string World = "World1";
        static readonly PrilerelNetworkGamer Host = new PrilerelNetworkGamer("Miner", "Miner", 1, true, true);

        readonly string _personal = StorageDevice.RootPath;
        readonly string _root = Path.Combine(Path.GetTempPath(), "PlayerTests-" + Guid.NewGuid().ToString("N"));

        readonly Microsoft.Xna.Framework.Game _game = InventoryTests.NewScreenManager();

        public PlayerTests()
        {
            OpenWorld(_root);
        }

        /// <summary>
        /// Storage in a folder of the test's own, with the world's folder open.
        /// </summary>
        internal static void OpenWorld(string root)
        {
            // As the game's LoadContent: the network handler the player's gear asks about trial mode.
            NetworkManager.Initialize();
            Directory.CreateDirectory(root);
            StorageDevice.RootPath = root;
            StorageContainerIO.InitializeDevice();
            StorageContainerIO.InitializeStorageContainer("Xenominer");
            // The world's folder, as a new world has, in a container listed as at start, and the
            // world open, so its files are listed.
            Prilerel.GlobalHelpers.worldName = World;
            StorageContainerIO.GetDirectoryNamesOnStartup();
            StorageContainerIO.UseStorageContainer((sc, world) => { sc.VerifyDirectory((string)world); return true; }, World);
        }

        public void Dispose()
        {
            _game.Dispose();
            CloseWorld(_personal, _root);
        }

        internal static void CloseWorld(string personal, string root)
        {
            Prilerel.GlobalHelpers.worldName = null;
            StorageContainerIO.DeInit();
            StorageDevice.RootPath = personal;
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        static string[] Inventory(Player player)
        {
            return player.GetItems().Select(item => item.Name + " x" + item.Amount).OrderBy(name => name).ToArray();
        }

        [Fact]
        public void NewLocalPlayerLosesTheDamageFromFullHitPoints()
        {
            var player = PlayerSystem.GetPlayer(World, Host);

            // Normal, the mode the game starts in, halves the damage taken.
            player.TakeDamage(30f);
            Assert.Equal(85f, player.HitPoints);
            player.TakeDamage(200f);

            Assert.Same(player, Player.PlayerOne);
            Assert.Equal(0f, player.HitPoints);
            Assert.Equal(115f, player.Logger.HealthLost);
        }

        [Fact]
        public void TheSameGameTimeUsesLessAirOnEasyThanOnHard()
        {
            var player = PlayerSystem.GetPlayer(World, Host);
            var codex = VET_TerrainSystem._voxelCodex;
            // As GameWorld.Update runs the player, in the arena's air.
            GameWorld world = BotTests.ArenaGameWorld(_game, new List<SetVoxelCommand>(), out _, out _);
            typeof(GameWorld).GetField("random", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(world, new Random(1));
            Prilerel.ParticleSystems.ParticleSystemManager.Initialize(_game.GraphicsDevice, false, 0);
            var tenSeconds = new GameTime(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(10));
            float AirUsed(string mode)
            {
                PlayerOptions.SetMode(mode);
                player.Tank.Fill();
                float before = player.GetHoursOfAir();
                player.Update(tenSeconds);
                return before - player.GetHoursOfAir();
            }
            try
            {
                float hard = AirUsed("Hard");
                Assert.True(hard > 0);
                Assert.Equal(hard / 4, AirUsed("Easy"), 4);
            }
            finally
            {
                PlayerOptions.SetMode("Normal");
                GameWorld.GAMEWORLD = null;
                Prilerel.World.World.WORLD = null;
                VET_TerrainSystem._voxelCodex = codex;
            }
        }

        [Fact]
        public void GravityBootsTurnDownTowardTheSideOfTheArrowPressed()
        {
            var player = PlayerSystem.GetPlayer(World, Host);
            var codex = VET_TerrainSystem._voxelCodex;
            BotTests.ArenaGameWorld(_game, new List<SetVoxelCommand>(), out VLockData vlock, out _);
            var frame = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(16));
            try
            {
                // A wall four cells to the left of a player looking along -Z.
                for (int y = 66; y <= 74; y++)
                    for (int z = 4; z <= 12; z++)
                        vlock.SetVoxel(4, y, z, (byte)ZalbeTo.VoxelType.DARK_BASALT);
                player.PlayerController.SetPositionOnInit(new Vector3(8.5f, 70.5f, 8.5f));
                var boots = (GravityBoots)ItemFactory.GetItem("Gravity Boots");
                player.Equip(boots, false);

                BotTests.Press(Prilerel.ActionMap.Map[Prilerel.GameActions.GravityLeft]);
                Assert.True(boots.HandleInteraction(frame, Prilerel.InputState.Instance, PlayerIndex.One));
                BotTests.Press();
                player.PlayerController.HandleInput(frame, Prilerel.InputState.Instance, PlayerIndex.One);

                Assert.Equal(Vector3.Left, player.PlayerController.PersonalDown);
            }
            finally
            {
                GameWorld.GAMEWORLD = null;
                Prilerel.World.World.WORLD = null;
                VET_TerrainSystem._voxelCodex = codex;
            }
        }

        [Fact]
        public void SavedPlayerLoadsBackWithTheSameInventory()
        {
            var player = PlayerSystem.GetPlayer(World, Host);
            Assert.True(player.AddToInventory(ItemFactory.GetItem("Copper Bar", 7)));
            Assert.True(new PlayerIO(player).Save(World));

            var loaded = new Player(Host, false);
            Assert.True(new PlayerIO(loaded).Load(World));

            Assert.True(loaded.IsLoaded);
            Assert.Contains("Copper Bar x7", Inventory(loaded));
            Assert.Equal(Inventory(player), Inventory(loaded));
        }

        [Fact]
        public void PlayerSentOverTheNetworkArrivesWithTheSameInventory()
        {
            var player = PlayerSystem.GetPlayer(World, Host);
            var message = player.PackMessage(NetCode.MSG_GATHER_RESPONSE);
            message.Buffer = new DynamicCustomBinaryBuffer(message.Buffer.Data);

            var received = new Player(Host, message);

            Assert.Equal(Inventory(player), Inventory(received));
            Assert.Equal(player.GetEquipment().Select(gear => gear.Name), received.GetEquipment().Select(gear => gear.Name));
        }
    }
}
