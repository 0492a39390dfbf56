using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using AiLab.EntityObjects;
using AiLab.WorldModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.Network;
using Prilerel.ParticleSystems;
using Prilerel.Primitive;
using Prilerel.Structures;
using Prilerel.TerrainSystem;
using Prilerel.World;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects.Mobs;
using SpaceMiner.XM_TerrainSystem;
using SpaceMiner.XM_TerrainSystem.Biome_01;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// A new world's vlocks: generated from the seed by the world's threads and mined by the player's
    /// tool; generated again with the change log applied over them, as the vlock workers do while the
    /// world thread has not yet taken in the structures logged meanwhile.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class NewGameTests
    {
        /// <summary>
        /// A new world from its seed, loaded by the world's own threads around the player, who falls
        /// onto it, looks down and holds the left mouse button with the miner tool equipped.
        /// </summary>
        [Fact]
        public void TheMinerToolHeldOnTheGeneratedSurfaceTakesTheVoxelIntoTheInventoryAndLeavesAir()
        {
            using var game = InventoryTests.NewScreenManager();
            // Falling onto the ground and digging play sounds.
            AudioTests.RestartAudio();
            // As the game's LoadContent: terrain lookups, particles, network handler.
            Xenominer_TerrainSystem.LoadContent(game, game.Content, game.GraphicsDevice);
            ParticleSystemManager.Initialize(game.GraphicsDevice, false, 0);
            if (ParticleSystemTaskList.ps_TaskList_ForThread == null)
                ParticleSystemTaskList.RegisterPSTaskList();
            NetworkManager.Initialize();
            GlobalHelpers.WorldSeed = 1234;
            var player = new Player(new PrilerelNetworkGamer("Miner", "Miner", 1, true, true), false);
            Player.PlayerOne = player;
            Equipinator2000.DefaultEquip(player);

            LifeManager.StartLifeSystem(player.UniqueId, player.Position, new List<EntityBase> { new HunterMob(0, Vector3.Zero), new NestSwarmerMob(0, Vector3.Zero) });
            var gameWorld = (GameWorld)RuntimeHelpers.GetUninitializedObject(typeof(GameWorld));
            gameWorld.WorldItems = new WorldItems();
            GameWorld.GAMEWORLD = gameWorld;
            gameWorld.world = new World(game.GraphicsDevice, true, Xenominer_TerrainSystem.InitializeSystem(1234, null), false, new StructureSystem());
            gameWorld.world.Start();
            try
            {
                // The vlock workers build their vertex buffers through MonoGame's UI-thread queue,
                // which the game's loop empties each frame.
                MethodInfo uiThreadWork = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
                var clock = Stopwatch.StartNew();
                var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
                player.Camera.UpDownRotation = -1.5f;
                while (!gameWorld.world.InitalLoadFinished && clock.Elapsed < TimeSpan.FromMinutes(6))
                {
                    gameWorld.world.Update(player.PlayerController.GatherViewState());
                    uiThreadWork.Invoke(null, null);
                    System.Threading.Thread.Sleep(50);
                }
                Assert.True(gameWorld.world.InitalLoadFinished);
                // The crash site at the spawn set the spawn height.
                Assert.True(GlobalHelpers.SpawnHeightSet);
                // The player falls onto the surface and aims the tool, as Player.Update moves and aims.
                for (int i = 0; i < 120; i++)
                {
                    player.PlayerController.Update(frame);
                    player.GetTool().Targeted(16);
                }
                var target = (Vector3i?)typeof(PlayerToolBase).GetProperty("CurrentTargetVoxel", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(player.GetTool());
                Assert.NotNull(target);
                var mined = (VoxelType)gameWorld.world.VoxelAt(target.Value);
                string item = ItemFactory.GetItem(mined).Name;
                int had = player.AvailableTypes(item).Amount;

                var input = InputState.Instance;
                var held = new MouseState(0, 0, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
                foreach (string state in new[] { "CurrentMouseState", "LastMouseState" })
                    typeof(InputState).GetField(state, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(input, held);
                // Two seconds of frames is more than the dig time of any voxel this tool may take.
                for (int i = 0; i < 120 && player.AvailableTypes(item).Amount == had; i++)
                    player.HandleInput(frame, input, PlayerIndex.One);

                Assert.Equal(had + 1, player.AvailableTypes(item).Amount);
                while (gameWorld.world.VoxelAt(target.Value) != (byte)VoxelType.Air && clock.Elapsed < TimeSpan.FromMinutes(7))
                {
                    gameWorld.world.Update(player.PlayerController.GatherViewState());
                    uiThreadWork.Invoke(null, null);
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Equal((byte)VoxelType.Air, gameWorld.world.VoxelAt(target.Value));
            }
            finally
            {
                // The world is ended as quitting it does; its threads end once their vertex buffer
                // work is done, which the game's loop keeps running while the world stops.
                MethodInfo uiThreadWork = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
                var stop = System.Threading.Tasks.Task.Run(() => gameWorld.StopWorld(false));
                while (!stop.IsCompleted)
                {
                    uiThreadWork.Invoke(null, null);
                    System.Threading.Thread.Sleep(10);
                }
                stop.Wait();
                LifeManager.StopLifeSystem();
                GameWorld.GAMEWORLD = null;
                Player.PlayerOne = null;
                VLockChangeLog.FlushLog();
            }
            // The next world sets its own spawn height.
            Assert.False(GlobalHelpers.SpawnHeightSet);
        }

        [Fact]
        public void AVlockGeneratedAgainKeepsItsMinedVoxelAndAStructureLoggedBeforeTheWorldThreadSawIt()
        {
            TerrainTests.LoadVoxelTypes();
            byte structure = 0;
            while (!VET_TerrainSystem._voxelCodex.IsStructure[structure])
                structure++;

            // The world's structure system as World makes it; no world thread runs to take in the log.
            var world = (World)RuntimeHelpers.GetUninitializedObject(typeof(World));
            world.StructFlowSystem = new StructuresAndSystemsManager();
            world.StructFlowSystem.InitializeSystems(new StructureSystem());
            World.WORLD = world;
            try
            {
                VLockData vlock = TerrainTests.Generate(1234, 2, 3);
                int surface = vlock.HeightMap[5 + 7 * 16];
                Assert.NotEqual((byte)VoxelType.Air, vlock.GetVoxel_Forced(5, surface, 7));

                // Mining logs air where the voxel was; the crash site logs its structures.
                VLockChangeLog.LogChange(2 * 16 + 5, surface, 3 * 16 + 7, (byte)VoxelType.Air);
                VLockChangeLog.LogChange(2 * 16 + 9, surface + 1, 3 * 16 + 9, structure);

                vlock = TerrainTests.Generate(1234, 2, 3);
                VLockChangeLog.ApplyLog(vlock, new List<Vector3i>(), new List<Vector3i>());

                Assert.Equal((byte)VoxelType.Air, vlock.GetVoxel_Forced(5, surface, 7));
                Assert.Equal(structure, vlock.GetVoxel_Forced(9, surface + 1, 9));
            }
            finally
            {
                World.WORLD = null;
                VLockChangeLog.FlushLog();
            }
        }
    }
}
