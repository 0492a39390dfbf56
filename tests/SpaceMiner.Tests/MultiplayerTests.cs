using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Network;
using Prilerel.Network.PC;
using Prilerel.ParticleSystems;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.Structures;
using Prilerel.TerrainSystem;
using Prilerel.World;
using SpaceMiner.GameObjects;
using SpaceMiner.Networking.GameState;
using SpaceMiner.Screens;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.XM_TerrainSystem;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// A host and a client game in one process, each with its own PC network handler, on loopback:
    /// the client reads the host's messages through the game's NetworkGameState, as the game does
    /// once per frame.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class MultiplayerTests
    {
        /// <summary>
        /// The host's port here; no other test or run uses it.
        /// </summary>
        const int Port = 15178;
        static readonly GameTime Frame = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(16));

        [Fact]
        public void ClientJoinsGetsAVoxelTheHostSetsAndIsSentToTheMenuWhenTheHostEnds()
        {
            Play((game, host, client) =>
            {
                var position = new Vector3i(37, 60, 41);
                var world = (World)RuntimeHelpers.GetUninitializedObject(typeof(World));
                typeof(World).GetField("_voxelLock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(world, new object());
                typeof(World).GetField("_voxelCmdList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(world, new List<SetVoxelCommand>());
                world.StructFlowSystem = new StructuresAndSystemsManager();
                var gameWorld = (GameWorld)RuntimeHelpers.GetUninitializedObject(typeof(GameWorld));
                gameWorld.WorldItems = new WorldItems();
                try
                {
                    // The host sets a voxel and tells everyone, as WorldItems does in a network game.
                    PrilerelNetworkHandler.NetworkHandler = host;
                    NetworkMessage set = SetVoxelMessage.PackMessage(SetVoxelCommand.AllocateCommand(position, (byte)VoxelType.GRANITE, null, false), null);
                    set.Gamer_From = host.ThisGamer;
                    set.Broadcast = true;
                    host.SendMessageR(set);

                    PrilerelNetworkHandler.NetworkHandler = client;
                    World.WORLD = world;
                    GameWorld.GAMEWORLD = gameWorld;
                    Until(() => VLockChangeLog.GatherTypeAt(position.X, position.Y, position.Z) == (byte)VoxelType.GRANITE);

                    // The host ends its game: the client's game resets to its start screen and says why.
                    World.WORLD = null;
                    GameWorld.GAMEWORLD = null;
                    host.StopNetwork();
                    Until(() => Screens(game).OfType<MessageBox>().Any(box => box.Title == "DISCONNECTED"));
                    Assert.Contains(game.ScreenManager.GetScreens(), screen => screen.GetType().Name == "StartupSignInScreen");
                }
                finally
                {
                    World.WORLD = null;
                    GameWorld.GAMEWORLD = null;
                    VoxelLock.UnLockVoxel(VoxelLock.GetLockKey(position));
                    VLockChangeLog.FlushLog();
                }
            });
        }

        [Fact]
        public void HostWithAFullPackLeavesTheItemItWalksOntoForEveryone()
        {
            Play((game, host, client) =>
            {
                var gameWorld = (GameWorld)RuntimeHelpers.GetUninitializedObject(typeof(GameWorld));
                gameWorld.WorldItems = new WorldItems();
                GameWorld.GAMEWORLD = gameWorld;
                try
                {
                    PrilerelNetworkHandler.NetworkHandler = host;
                    InventoryTests.LoadItemContent(game);
                    Player player = InventoryTests.NewPlayer();
                    for (int i = 0; i < 100 && player.AddToInventory(ItemFactory.GetItem("Bigboy")); i++) { }
                    BaseItem item = ItemFactory.GetItem("Bigboy");
                    item.NetworkId = 7;
                    item.fPosition = player.Position;
                    gameWorld.WorldItems.LoadDroppedItem_FromDeserializeList(item);

                    // Six minutes on, long enough lying there to be picked up.
                    gameWorld.WorldItems.MaybePickupItem(player, gameWorld.gameplayTime.AddMinutes(6));

                    Assert.Same(item, gameWorld.WorldItems.DroppedItem(0));
                    Assert.Equal(7, item.NetworkId);
                }
                finally
                {
                    GameWorld.GAMEWORLD = null;
                }
            });
        }

        [Fact]
        public void HostEndingWhileItSavesTheClientShowsNoDisconnectBox()
        {
            Play((game, host, client) =>
            {
                GlobalHelpers.HostIsSaving = true;
                host.StopNetwork();
                Until(() => !GlobalHelpers.HostIsSaving);
                Assert.Contains(Screens(game), screen => screen.GetType().Name == "StartupSignInScreen");
                Assert.DoesNotContain(game.ScreenManager.GetScreens(), screen => screen is MessageBox);
            });
        }

        /// <summary>
        /// The host's crew list: its entries and the kick key (Y) on one of them.
        /// </summary>
        class Crew : HostMenu
        {
            public Crew() : base(null) { }
            public List<string> Names { get { return MenuEntries.Select(entry => entry.Text).ToList(); } }
            public void Kick(string name)
            {
                MenuIndex = Names.IndexOf(name);
                OnEdit(PlayerIndex.One);
            }
            public void GoPrivate()
            {
                MouseEntries.Single(entry => entry.Text == "Go Private").OnSelectEntry(PlayerIndex.One);
            }
        }

        [Fact]
        public void HostListsTheJoinedGuestAndAKickSendsTheGuestToTheStartScreen()
        {
            Play((game, host, client) =>
            {
                PrilerelNetworkHandler.NetworkHandler = host;
                new Player(host.ThisGamer, false);
                new Player(host.GetAllGamers().Single(gamer => gamer.Gamertag == "Guest"), true);
                var crew = new Crew();
                game.ScreenManager.AddScreen(crew, PlayerIndex.One);
                Assert.Equal(new[] { "Host", "Guest" }, crew.Names);

                crew.Kick("Guest");
                Screens(game).OfType<MessageBox>().Single().HandleClick(new Button(XenoMinerFonts.MediumDigitalFont, "Yes"));
                PrilerelNetworkHandler.NetworkHandler = client;
                Until(() => Screens(game).OfType<MessageBox>().Any(box => box.Title == "DISCONNECTED"));
            });
        }

        [Fact]
        public void HostGoingPrivateEndsTheSessionForTheGuest()
        {
            Play((game, host, client) =>
            {
                PrilerelNetworkHandler.NetworkHandler = host;
                var crew = new Crew();
                game.ScreenManager.AddScreen(crew, PlayerIndex.One);
                crew.GoPrivate();
                Assert.False(host.IsNetworkGame);

                PrilerelNetworkHandler.NetworkHandler = client;
                Until(() => Screens(game).OfType<MessageBox>().Any(box => box.Title == "DISCONNECTED"));
            });
        }

        /// <summary>
        /// The client game as the game sets it up, a host on Port (read from a copy of Settings.XML,
        /// as RunAsHost reads it) and the client joined to it from its list of sessions.
        /// </summary>
        static void Play(Action<XenominerGame, NetworkHandler_PC, NetworkHandler_PC> job)
        {
            MenuJobTests.Run((game, players) =>
            {
                TerrainTests.LoadVoxelTypes();
                ParticleSystemManager.Initialize(game.GraphicsDevice, false, 0);
                NetworkGameState.Initialize();
                NetworkHandler_PC host = Handler("Host"), client = Handler("Guest");
                string folder = Path.Combine(Path.GetTempPath(), "MultiplayerTests-" + Guid.NewGuid().ToString("N"));
                string cwd = Directory.GetCurrentDirectory();
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "Settings.XML"), File.ReadAllText("Settings.XML").Replace("<Port>14242</Port>", "<Port>" + Port + "</Port>"));
                try
                {
                    Directory.SetCurrentDirectory(folder);
                    host.LaunchGame(new NetworkGameOptions { WorldName = String.Empty });
                    Directory.SetCurrentDirectory(cwd);

                    client.GetClientConnections().RemoteConnections.Add(new ConnectionDescription { GamerTag = "Host", IP = "127.0.0.1", Port = Port });
                    PrilerelNetworkHandler.NetworkHandler = client;
                    bool? joined = null;
                    client.JoinGame(client.GetSessionList().List.Single(), result => joined = result);
                    for (int i = 0; i < 1000 && joined == null; i++)
                    {
                        Thread.Sleep(10);
                    }
                    Assert.True(joined);
                    job(game, host, client);
                }
                finally
                {
                    Directory.SetCurrentDirectory(cwd);
                    Directory.Delete(folder, true);
                    client.StopNetwork();
                    host.StopNetwork();
                    ParticleSystemManager.Manager?.StopManager(false);
                    GlobalHelpers.HostIsSaving = false;
                }
            });
        }

        /// <summary>
        /// The client game's screens after a frame has taken in those added since.
        /// </summary>
        static GameScreen[] Screens(XenominerGame game)
        {
            game.ScreenManager.Update(Frame);
            return game.ScreenManager.GetScreens();
        }

        static NetworkHandler_PC Handler(string gamerTag)
        {
            var handler = new NetworkHandler_PC();
            handler.ThisGamer = new NetworkGamer_PC(new ConnectionDescription { GamerTag = gamerTag }, null, true, 0);
            handler._networkGamers.AddOrReplaceGamer(handler.ThisGamer);
            return handler;
        }

        /// <summary>
        /// Runs the client's frames (NetworkGameState.Update) until the condition holds.
        /// </summary>
        static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 1000 && !condition(); i++)
            {
                NetworkGameState.NETWORKGameState.Update(Frame);
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }
    }
}
