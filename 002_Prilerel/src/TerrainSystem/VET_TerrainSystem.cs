/*
 * Holds the voxel type codex and block-face mapper in static fields shared by the terrain code.
 * LoadContent sets them, passes the codex to the vertex light processor and builds VoxelCube's
 * static list on the graphics device. FlushTerrainSystem drops both references, so code that reads
 * _voxelCodex, such as the Structure constructor, needs LoadContent to have run first.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Primitive;
using Prilerel.Structures;

namespace Prilerel.TerrainSystem
{
    public class VET_TerrainSystem
    {
        public static VoxelTypeCodex _voxelCodex;
        public static BlockFaceMapper _blockFaceMapper;

        public TerrainGenerator _terrainGeneratorA;
        public TerrainGenerator _terrainGeneratorB;

        public static void LoadContent(VoxelTypeCodex voxelCodex, BlockFaceMapper blockFaceMapper, GraphicsDevice graphics)
        {
            _voxelCodex = voxelCodex;
            _blockFaceMapper = blockFaceMapper;

            RenderProcessors.VertexLightProcessor.SetLookups(_voxelCodex);

            //load static vbo list used to near instantly create loadsa cube vertice arrays
            VoxelCube.InitializeStaticList(graphics);
        }

        public static void FlushTerrainSystem()
        {
            _voxelCodex = null;
            _blockFaceMapper = null;
        }

        public virtual void SyncItems(VLockData vlock, List<Vector3i> mobSpawnPoints, List<Vector3i> itemVects)
        {
            //blank
        }

        public virtual void VLockGenerated(VLockData vlock)
        {
            //blank
        }
    }
}
