using System;
using System.Collections.Generic;
using AiLab.Primitive;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using SpaceMiner.XM_TerrainSystem.Biome_01;
using ZalbeTo;

namespace SpaceMiner
{
    /// <summary>
    /// Base of the terrain biomes. A biome shapes the surface of a 16x16 vlock between its base and
    /// maximum height; the columns it fills stand on bedrock, are rock from the world's rock map up
    /// to their fill height and air above their top. Ore comes from the world's ore map, and two
    /// cave passes (shallow and deep) are carved with the biome's own cave voxels.
    /// </summary>
    public abstract class Biome
    {
        #region fields
        protected string _name;
        protected string _version;
        protected OreMap _oreMap;
        protected RockMap _rockMap;
        /// <summary>
        /// Lowest and highest surface height of the biome, in voxels.
        /// </summary>
        protected float _baseHeight;
        protected float _maxHeight;

        /// <summary>
        /// Shallow cave pass: cave centres lie between base and max height, one cave per noise cell
        /// of 1 / Freq voxels, Radius voxels wide and Height voxels high. Light1 and Light2 are the
        /// voxels set on the cave floors; pinch narrows a cave toward its rim.
        /// </summary>
        protected float Cave_baseHeight = 30f;
        protected float Cave_maxHeight = 56f;
        protected int Cave_Seed = 4123;
        protected float Cave_Freq = 0.012f;
        protected int Cave_radius = 14;
        protected float Cave_height = 6f;
        protected VoxelType Cave_light1 = VoxelType.CRYSTAL_BLUE;
        protected VoxelType Cave_light2 = VoxelType.CRYSTAL_GREEN;
        protected bool Cave_pinch = true;

        /// <summary>
        /// Deep cave pass, below the shallow one.
        /// </summary>
        protected float CaveDeep_baseHeight = 6f;
        protected float CaveDeep_maxHeight = 24f;
        protected int CaveDeep_Seed = 9713;
        protected float CaveDeep_Freq = 0.02f;
        protected int CaveDeep_radius = 10;
        protected float CaveDeep_height = 5f;
        protected VoxelType CaveDeep_light1 = VoxelType.CRYSTAL_RED;
        protected VoxelType CaveDeep_light2 = VoxelType.CRYSTAL_PURPLE;
        protected bool CaveDeep_pinch = false;
        #endregion fields

        public Biome(string name, string version, OreMap oreMap, RockMap rockMap, float baseHeight, float maxHeight)
        {
            _name = name;
            _version = version;
            _oreMap = oreMap;
            _rockMap = rockMap;
            _baseHeight = baseHeight;
            _maxHeight = maxHeight;
        }

        /// <summary>
        /// The top voxel of the biome's ground. A neighbouring biome blends its border into it.
        /// </summary>
        public virtual VoxelType SurfaceType { get { return VoxelType.Stone; } }

        /// <summary>
        /// Fills every column of the vlock. ul, ur, ll and lr are the blend weights (0..1) of the
        /// four corners toward the neighbouring biome whose surface is blendSurfaceType.
        /// </summary>
        public abstract void GenerateBiomeTerrain(VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType);

        #region columns
        /// <summary>
        /// Bedrock at level 0, rock up to h and air above it; h is the column's height.
        /// </summary>
        protected void FillColumn(VLockData vlock, int x, int z, int h, float n1, float n2, float n3)
        {
            FillRock(vlock, x, z, h, n1, n2, n3);
            FillLayer(vlock, x, z, h, VLockData.Y_MASK, (byte)VoxelType.Air);
            vlock.HeightMap[z * 16 + x] = (byte)h;
        }

        /// <summary>
        /// Rock up to h1, then type2 up to h2, the top.
        /// </summary>
        protected void FillColumn(VLockData vlock, int x, int z, int h1, float n1, float n2, float n3, int h2, byte type2)
        {
            FillRock(vlock, x, z, h1, n1, n2, n3);
            FillLayer(vlock, x, z, h1, h2, type2);
            FillLayer(vlock, x, z, Math.Max(h1, h2), VLockData.Y_MASK, (byte)VoxelType.Air);
            vlock.HeightMap[z * 16 + x] = (byte)h2;
        }

        /// <summary>
        /// Rock up to h1, type2 up to h2 and type3 up to h3, the top.
        /// </summary>
        protected void FillColumn(VLockData vlock, int x, int z, int h1, float n1, float n2, float n3, int h2, int h3, byte type2, byte type3)
        {
            FillRock(vlock, x, z, h1, n1, n2, n3);
            FillLayer(vlock, x, z, h1, h2, type2);
            FillLayer(vlock, x, z, Math.Max(h1, h2), h3, type3);
            FillLayer(vlock, x, z, Math.Max(Math.Max(h1, h2), h3), VLockData.Y_MASK, (byte)VoxelType.Air);
            vlock.HeightMap[z * 16 + x] = (byte)h3;
        }

        /// <summary>
        /// Rock up to h1, type2 up to h2, type3 up to h3 and type4 up to h4, the top. An air type3
        /// leaves an overhang.
        /// </summary>
        protected void FillColumn(VLockData vlock, int x, int z, int h1, float n1, float n2, float n3, int h2, int h3, int h4, byte type2, byte type3, byte type4)
        {
            FillRock(vlock, x, z, h1, n1, n2, n3);
            FillLayer(vlock, x, z, h1, h2, type2);
            FillLayer(vlock, x, z, Math.Max(h1, h2), h3, type3);
            int top = Math.Max(Math.Max(h1, h2), h3);
            FillLayer(vlock, x, z, top, h4, type4);
            FillLayer(vlock, x, z, Math.Max(top, h4), VLockData.Y_MASK, (byte)VoxelType.Air);
            vlock.HeightMap[z * 16 + x] = (byte)h4;
        }

        /// <summary>
        /// Bedrock at level 0 and rock at levels 1..h. The rock type comes from the rock map cell of
        /// 8x8x8 voxels; the noise values shift the cell borders so the rock layers wobble.
        /// </summary>
        private void FillRock(VLockData vlock, int x, int z, int h, float n1, float n2, float n3)
        {
            byte[] voxelData = vlock.VoxelData;
            int index = z * 16 + x;
            voxelData[index] = (byte)VoxelType.Bedrock;

            int worldX = vlock.VLockX * 16 + x + (int)(n2 * 8f);
            int worldZ = vlock.VLockZ * 16 + z + (int)(n3 * 8f);
            int cell = ((worldZ >> 3) & (RockMap.HALF_CHUNKS_WIDE - 1)) * RockMap.HALF_CHUNKS_WIDE + ((worldX >> 3) & (RockMap.HALF_CHUNKS_WIDE - 1));
            int yShift = (int)(n1 * 8f);

            int top = Math.Min(h, VLockData.Y_MASK);
            index += 256;
            for (int y = 1; y <= top; y++)
            {
                int cellY = Math.Min(RockMap.HALF_CHUNKS_HIGH - 1, (y + yShift) >> 3);
                voxelData[index] = RockVoxel(_rockMap.RockLayers[cellY * RockMap.HALF_CHUNKS_WIDE * RockMap.HALF_CHUNKS_WIDE + cell]);
                index += 256;
            }
        }

        private static byte RockVoxel(byte rockType)
        {
            switch ((RockType)rockType)
            {
                case RockType.Hvar:
                    return (byte)VoxelType.BASALT2;
                case RockType.Gran:
                    return (byte)VoxelType.GRANITE;
                case RockType.Diab:
                    return (byte)VoxelType.DARK_BASALT;
                default:
                    return (byte)VoxelType.LIGHT_BASALT;
            }
        }

        /// <summary>
        /// Sets levels from + 1 .. to (at most 127) of the column to type.
        /// </summary>
        private static void FillLayer(VLockData vlock, int x, int z, int from, int to, byte type)
        {
            byte[] voxelData = vlock.VoxelData;
            int top = Math.Min(to, VLockData.Y_MASK);
            int index = z * 16 + x + (Math.Max(0, from) + 1) * 256;
            for (int y = Math.Max(0, from) + 1; y <= top; y++)
            {
                voxelData[index] = type;
                index += 256;
            }
        }
        #endregion columns

        #region ore
        /// <summary>
        /// Spreads ore down the column (x, z in world cells) from 2 below height to bedrock. Each 8
        /// cells of depth read the next ore map layer, deeper layers holding the rarer ores; an ore
        /// cell sets a short vein of 1 to 3 voxels, replacing only solid voxels.
        /// </summary>
        protected virtual void DistributeOre(VLockData vlock, int height, int x, int z)
        {
            byte[] voxelData = vlock.VoxelData;

            // Noise offsets keep the 64x64 ore grid from showing as square patches.
            float layerOffset = PerlinSimplexNoise.noise(x * 0.05f, z * 0.1f) * 8f + 0.5f;
            float oreLayerY = PerlinSimplexNoise.noise(z * 0.05f, x * 0.1f) * 8f + 0.5f;
            int x2 = x + (int)(layerOffset) & 63;
            int z2 = z + (int)(oreLayerY) & 63;

            int oreLayer = 0;
            for (int y = height - 2; y > 0; y -= 8)
            {
                byte voxType = _oreMap.OreLayers[Math.Min(_oreMap.Layers - 1, oreLayer)][z2 * _oreMap.LayerX + x2];
                if (voxType != (byte)0)
                {
                    float veinLength = PerlinSimplexNoise.noise(x * 0.05f, y * 0.1f + z * 0.05f) * 5.0f;
                    int veinSize = (int)(1f + PerlinSimplexNoise.noise(z * 0.05f, y * 0.1f + x * 0.05f) * 2f);

                    int voxHeight = y - (int)veinLength;
                    int voxIndex = (z & 15) * 16 + (x & 15) + voxHeight * 256;
                    while (veinSize != 0 && voxIndex > 255)
                    {
                        if (voxelData[voxIndex] != (byte)0)
                        {
                            if (VET_TerrainSystem._voxelCodex.IsLight[(int)voxType])
                            {
                                VoxLight newLight = new VoxLight();
                                newLight.Color = new Vector3b(VET_TerrainSystem._voxelCodex.LightColor[(int)voxType]);
                                newLight.Position = new Vector3i(x, voxHeight, z);
                                newLight.VoxType = voxType;
                                vlock.SetLightSource(newLight);
                            }
                            voxelData[voxIndex] = voxType;
                        }

                        veinSize--;
                        voxHeight--;
                        voxIndex -= 256;
                    }
                }
                oreLayer++;
            }
        }
        #endregion ore

        #region caves
        /// <summary>
        /// Carves one cave per noise cell: within radius voxels of the cell's point the column is
        /// opened around a centre height between baseHeight and maxHeight, height voxels up and
        /// down (pinched caves close toward their rim). Bedrock stays. Some cave floors get light1
        /// or light2.
        /// </summary>
        protected void CarveCave(VLockData vlock, float baseHeight, float maxHeight, int seed, float freq, int radius, float height, VoxelType light1, VoxelType light2, bool pinch)
        {
            CarveCave_Blended(vlock, baseHeight, maxHeight, seed, freq, radius, height, light1, light2, pinch, 0f, 0f, 0f, 0f);
        }

        /// <summary>
        /// The cave pass of CarveCave, narrowed by the blend weights of the four corners, so its
        /// caves close before the border of the neighbouring biome.
        /// </summary>
        protected void CarveCave_Blended(VLockData vlock, float baseHeight, float maxHeight, int seed, float freq, int radius, float height, VoxelType light1, VoxelType light2, float ul, float ur, float ll, float lr)
        {
            CarveCave_Blended(vlock, baseHeight, maxHeight, seed, freq, radius, height, light1, light2, true, ul, ur, ll, lr);
        }

        private void CarveCave_Blended(VLockData vlock, float baseHeight, float maxHeight, int seed, float freq, int radius, float height, VoxelType light1, VoxelType light2, bool pinch, float ul, float ur, float ll, float lr)
        {
            byte[] voxelData = vlock.VoxelData;
            float worldX = (vlock.VLockX % 16000) * 16;
            float worldZ = (vlock.VLockZ % 16000) * 16;

            int index = 0;
            for (int z = 0; z < 16; z++)
            {
                float left = ul + (ll - ul) * z * 0.0625f;
                float right = ur + (lr - ur) * z * 0.0625f;
                for (int x = 0; x < 16; x++, index++)
                {
                    float blend = left + (right - left) * x * 0.0625f;
                    float caveRadius = radius * (1f - blend);
                    if (caveRadius <= 0f)
                        continue;

                    // The cell noise is 20 times the squared distance to the cell's point, in
                    // cells; 1 / freq voxels make a cell.
                    float cellNoise = CellNoise.CellNoise2DFuncCaveFast2((worldX + x) * freq, (worldZ + z) * freq, seed);
                    float distance = (float)Math.Sqrt(cellNoise / 20f) / freq;
                    if (distance >= caveRadius)
                        continue;

                    float rim = 1f - distance / caveRadius;
                    float halfHeight = pinch ? height * (float)Math.Sqrt(rim) : height;
                    float centre = baseHeight + (maxHeight - baseHeight) * PerlinSimplexNoise.noise((worldX + x) * freq * 0.5f, (worldZ + z) * freq * 0.5f);

                    int bottom = Math.Max(1, (int)(centre - halfHeight));
                    int top = Math.Min(VLockData.Y_MASK, (int)(centre + halfHeight));
                    if (top < bottom)
                        continue;

                    for (int y = bottom; y <= top; y++)
                    {
                        int i = index + y * 256;
                        if (VET_TerrainSystem._voxelCodex.IsLight[voxelData[i]])
                        {
                            vlock.RemoveLightSource(new Vector3i((vlock.VLockX << 4) + x, y, (vlock.VLockZ << 4) + z));
                        }
                        voxelData[i] = (byte)VoxelType.Air;
                    }

                    // Sparse floor voxels, where a finer cell noise lies near its point.
                    float floorNoise = CellNoise.CellNoise2DFuncCraterFast2((worldX + x) * 0.2f, (worldZ + z) * 0.2f, seed);
                    if (floorNoise < 0.05f && bottom > 1 && voxelData[index + (bottom - 1) * 256] != (byte)VoxelType.Air)
                    {
                        VoxelType floorType = floorNoise < 0.025f ? light1 : light2;
                        if (VET_TerrainSystem._voxelCodex.IsLight[(byte)floorType])
                        {
                            VoxLight light;
                            VoxLight.GetVoxLight(floorType, out light, new Vector3i(x, bottom, z));
                            vlock.SetLightSource_PreWorldCoord(light);
                        }
                        else
                        {
                            voxelData[index + bottom * 256] = (byte)floorType;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Some vlocks get a venator nest on a cave floor below the surface: eggs on nest material.
        /// The eggs' world position is added to mobSpawnPoints.
        /// </summary>
        public void GenerateCaveMobSpawn(VLockData vlock, List<Vector3i> mobSpawnPoints)
        {
            float noiseCheck = PerlinSimplexNoise.noise(vlock.VLockX * 0.5f, vlock.VLockZ * 0.5f);
            if (noiseCheck > 0.1f)
                return;

            // noiseCheck lies in 0..0.1, so the column is 3..13 on each axis.
            int x = 3 + (int)(noiseCheck * 100f);
            int z = 13 - (int)(noiseCheck * 100f);
            byte[] voxelData = vlock.VoxelData;
            int column = z * 16 + x;

            // Scan down from below the surface for a solid voxel under air.
            for (int y = vlock.HeightMap[column] - 2; y > 1; y--)
            {
                int i = column + y * 256;
                if (voxelData[i] != (byte)VoxelType.Air && voxelData[i + 256] == (byte)VoxelType.Air)
                {
                    voxelData[i] = (byte)VoxelType.NestMaterial;
                    voxelData[i + 256] = (byte)VoxelType.VenatorEggs;
                    mobSpawnPoints.Add(new Vector3i(vlock.VLockX * 16 + x, y + 1, vlock.VLockZ * 16 + z));
                    return;
                }
            }
        }
        #endregion caves
    }
}
