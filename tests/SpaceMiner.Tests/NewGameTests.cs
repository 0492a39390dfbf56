using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Prilerel.Primitive;
using Prilerel.Structures;
using Prilerel.TerrainSystem;
using Prilerel.World;
using SpaceMiner.XM_TerrainSystem;
using SpaceMiner.XM_TerrainSystem.Biome_01;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// A new world's vlocks: generated from the seed, then the change log applied over them, as the
    /// vlock workers do while the world thread has not yet taken in the structures logged meanwhile.
    /// </summary>
    public class NewGameTests
    {
        [Fact]
        public void AVlockGeneratedAgainKeepsItsMinedVoxelAndAStructureLoggedBeforeTheWorldThreadSawIt()
        {
            if (VET_TerrainSystem._voxelCodex == null)
            {
                var codex = new Xenominer_VoxelTypeCodex();
                codex.Initialize(new ContentManager(new GameServiceContainer(), "Content"));
                VET_TerrainSystem._voxelCodex = codex;
            }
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
