using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using Prilerel.Structures;
using Prilerel.TerrainSystem;
using Prilerel.World.FlowSystems;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// The engine's voxel world: chunk faces, the air duct network and the spread of vent air.
    /// The face build needs DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class VoxelWorldTests
    {
        const byte Stone = (byte)VoxelType.LIGHT_BASALT;
        const byte Glass = (byte)VoxelType.GLASS;
        const byte Duct = (byte)VoxelType.DUCT;
        const byte Producer = (byte)VoxelType.CORE;
        const byte Consumer = (byte)VoxelType.RELAY;

        // Air and glass let light through; air conducts air; the producer makes 10 units of air on
        // the duct network and the consumer draws 5.
        class TestCodex : VoxelTypeCodex
        {
            public TestCodex()
            {
                Translucent = new bool[256]; IsModel = new bool[256]; IsLight = new bool[256]; LightColor = new ushort[256];
                RadiationTranslucent = new bool[256]; IsAirConducting = new bool[256]; RadioActivity = new byte[256];
                IsDuctSystem = new bool[256]; IsStructure = new bool[256]; AirCost = new int[256];
                Translucent[0] = Translucent[Glass] = true;
                IsAirConducting[0] = true;
                IsDuctSystem[Duct] = IsDuctSystem[Producer] = IsDuctSystem[Consumer] = true;
                IsStructure[Producer] = IsStructure[Consumer] = true;
                AirCost[Producer] = -10;
                AirCost[Consumer] = 5;
            }
        }

        static VoxelWorldTests()
        {
            VET_TerrainSystem._voxelCodex = new TestCodex();
            VET_TerrainSystem._blockFaceMapper = new BlockFaceMapper { FaceUVs = new NormalizedShort2[256 * 24] };
            VertexLightProcessor.SetLookups(VET_TerrainSystem._voxelCodex);
        }

        // The arena's VLock (0, 0), taken from the generation queue and left empty, as a generator
        // that places nothing would leave it. Its neighbours have no data.
        internal static VLockData ArenaVlock(out VDataManager_Arena world)
        {
            world = new VDataManager_Arena();
            world.Initialize();
            world.QueueTasks(new PlayerViewState { Position = new Vector3(8, 64, 8) }, false,
                new List<SetVoxelCommand>(), new List<SetAirPropogationCommand>(), new WorldAvatarListSnapShot());
            VLockData vlock;
            while ((vlock = world.GenQueue.DeQueueTask()).VLockX != 0 || vlock.VLockZ != 0) { }
            vlock.HasData = true;
            return vlock;
        }

        sealed class HiddenGame : Game
        {
            public HiddenGame() { new GraphicsDeviceManager(this); }
        }

        [Fact]
        public void ChunkFacesHideAgainstSolidNeighboursAndGlassIsBuiltApart()
        {
            VDataManager_Arena world;
            VLockData vlock = ArenaVlock(out world);
            vlock.SetVoxel(5, 70, 5, Stone);
            vlock.SetVoxel(6, 70, 5, Stone);
            vlock.SetVoxel(7, 70, 5, Glass);
            vlock.SetVoxel(8, 70, 5, Glass);

            using var game = new HiddenGame();
            ((IGraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
            ChunkFaceBuilder builder = new ChunkFaceBuilder();
            VChunk chunk = vlock.Chunks[70 >> 4];
            builder.BuildSolidFaces(game.GraphicsDevice, world, chunk);
            builder.BuildGlassFaces(game.GraphicsDevice, world, chunk);

            // Two stones show 12 faces less the 2 they share; the face toward the glass stays.
            Assert.Equal(10 * 4, chunk.VertexFaceBuffer.VertexCount);
            // The glass pair likewise, in its own buffers; the glass face against the stone stays.
            Assert.Equal(10 * 4, chunk.VertexFaceBufferGlass.VertexCount);
        }

        [Fact]
        public void DuctsCarryAirOnlyToTheStructuresTheyJoinToAProducer()
        {
            VLockChangeLog.FlushLog();
            VLockChangeLog.LogChange(0, 10, 0, Producer);
            VLockChangeLog.LogChange(1, 10, 0, Duct);
            VLockChangeLog.LogChange(2, 10, 0, Duct);
            VLockChangeLog.LogChange(3, 10, 0, Consumer);
            VLockChangeLog.LogChange(9, 10, 0, Consumer);
            StructureSystem structures = new StructureSystem();
            AirSystem air = new AirSystem(FlowSystem.FlowSystemType.AIR, structures);
            structures.InitializeSystem();
            air.InitializeSystem();

            air.Update(1f);
            structures.Update(1f);
            Assert.True(structures.FindStructure(new Vector3i(3, 10, 0)).IsViable);
            Assert.False(structures.FindStructure(new Vector3i(9, 10, 0)).IsViable);

            // Mining a duct cuts the consumer off.
            air.ProcessChange(new ChangeQueueEntry { position = new Vector3i(2, 10, 0), type = 0 });
            air.Update(1f);
            structures.Update(1f);
            Assert.False(structures.FindStructure(new Vector3i(3, 10, 0)).IsViable);
            VLockChangeLog.FlushLog();
        }

        [Fact]
        public void VentAirSpreadsThroughConductingVoxelsLosingALevelPerStep()
        {
            VDataManager_Arena world;
            VLockData vlock = ArenaVlock(out world);
            for (int y = 0; y < VLockData.Y_SIZE; y++)
                for (int z = 0; z < VLockData.XZ_SIZE; z++)
                    vlock.SetVoxel(8, y, z, Stone);
            vlock.SetAirSource(new SetAirPropogationCommand { Position = new Vector3i(2, 64, 2), Strength = 15, SAType = SetAirPropogationCommand.saType.SET_VOX });

            new VertexLightProcessor().ProcessAir(world, vlock);

            Assert.Equal(15, vlock.GetAirPressure(2, 64, 2));
            Assert.Equal(12, vlock.GetAirPressure(5, 64, 2));
            // The stone wall conducts no air, and the unloaded neighbours let none round it.
            Assert.Equal(0, vlock.GetAirPressure(9, 64, 2));
        }
        [Fact]
        public void SunlightStopsAtTheFirstSolidVoxelAndSpreadsUnderItAsLightSourcesDo()
        {
            VDataManager_Arena world;
            VLockData vlock = ArenaVlock(out world);
            for (int z = 0; z < VLockData.XZ_SIZE; z++)
                for (int x = 0; x < 8; x++)
                    vlock.SetVoxel(x, 100, z, Stone);
            vlock.SetLightSource(new VoxLight { Position = new Vector3i(4, 50, 5), Color = new Vector3b(255, 0, 0), VoxType = Stone });
            VertexLightProcessor.SetLightHeights(vlock);

            new VertexLightProcessor().PropInternal(world, vlock);

            Assert.Equal((int)Lighting.DEFAULT_SUNLIGHT, vlock.GetLight(12, 99, 5) & 15);
            // Under the roof, four steps from the open column at x 8.
            Assert.Equal(11, vlock.GetLight(4, 99, 5) & 15);
            // The red light, two steps from its source.
            Assert.Equal(13, (vlock.GetLight(4, 50, 7) >> 4) & 15);
            Assert.True(vlock.IsLit);
        }
    }
}
