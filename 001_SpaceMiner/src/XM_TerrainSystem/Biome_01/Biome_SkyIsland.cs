/*
 * Generates a sky-island biome one 16x16 block at a time. For each column, warped cell noise
 * chooses between a floating island, an island edge and ordinary ground, and a second noise
 * chooses ice or normal bands. FillSkyColumn and FillSkyGround write banded strata taken from two
 * 128-entry tables built in the constructor, shifted per column by pertStrata. Island columns get
 * ore near the ground and also inside the island through DistributeOre_SkyIsland. Three cave
 * passes run once all 256 columns are filled.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using ZalbeTo;
using SpaceMiner.GameObjects;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    public class Biome_SkyIsland : Biome
    {
        public override VoxelType SurfaceType
        {
            get { return VoxelType.estate_wood; }
        }

        /// <summary>
        /// Strata tables indexed by layer height; every lookup clamps the index to 2..126.
        /// </summary>
        private byte[] _caveBands = new byte[128];
        private byte[] _stoneBands = new byte[128];

        public Biome_SkyIsland(OreMap oreMap, RockMap rockMap)
            : base("SkyIsland", "1.0", oreMap, rockMap, 40f, 100f)
        {
            this.Cave_light1 = VoxelType.flower_red;
            this.Cave_light2 = VoxelType.mushroom_purple_light_face;
            this.CaveDeep_light1 = VoxelType.mushroom_red;
            this.CaveDeep_light2 = VoxelType.mushroom_purple_light_face;
            byte[] caveBlocks = new byte[] { 53, 53, 55, 53, 53, 53, 53, 55, 53, 53, 53, 53 };
            byte[] stoneBlocks = new byte[] { 54, 54, 56, 54, 54, 54, 54, 56, 54, 54, 54, 54 };
            int i;
            // Layers below 30 all use one fixed value, and from 30 to 126 a 12-entry pattern
            // repeats using i % 12. Index 127 is never assigned and keeps 0, but lookups stop at
            // 126.
            for (i = 0; i < 30; i++)
            {
                this._caveBands[i] = (byte)62;
                this._stoneBands[i] = (byte)62;
            }
            for (; i < 127; i++)
            {
                this._caveBands[i] = caveBlocks[(i % 12)];
                this._stoneBands[i] = stoneBlocks[(i % 12)];
            }
        }

        #region Generate Biome
        /// <summary>
        /// Generate the cubic voxel terrain
        /// </summary>
        /// <param name="vlock"></param>
        /// <param name="ul">Upper Left vertex height (0-1)</param>
        /// <param name="ur">Upper Right vertex height (0-1)</param>
        /// <param name="ll">Lower Left vertex height (0-1)</param>
        /// <param name="lr">Lower Right vertex height (0-1)</param>
        /// <param name="blendSurfaceType">The other biomes' surface type which this one will blend into</param>
        public override void GenerateBiomeTerrain(VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType)
        {
            byte[] voxData = vlock.VoxelData;
            
            // Convert to world cell coords
            float vlockX = vlock.VLockX % 16000 * 16;
            float vlockZ = vlock.VLockZ % 16000 * 16;

            // surfaceVoxelType is reset only in the ordinary-ground branch. Island-edge columns
            // therefore reuse the value from the last ordinary column, or 1 if there has not been
            // one yet.
            byte pertHardness_Holder = 3;
            byte surfaceVoxelType = 1;
            Vector2 hpos = Vector2.Zero;

            // Voxel height top
            int baseHeight = (int)this._maxHeight;
            int j = 0;
            float fOutZ;
            float n_01, n_02, n_015;
            float relX, relZ;
            float lerpU, lerpL;
            for (float localZ = 0; localZ < 16; localZ++)
            {
                lerpU = ul + (ll - ul) * localZ * 0.0625f;
                lerpL = (ur + (lr - ur) * localZ * 0.0625f);
                for (float localX = 0; localX < 16; localX++)
                {
                    relX = vlockX + localX;
                    relZ = vlockZ + localZ;
                    // This is the same bilinear corner blend as elsewhere: fOutZ is this column's
                    // weight toward the neighbouring biome.
                    fOutZ = lerpU + (lerpL - lerpU) * localX * 0.0625f;

                    n_01 = PerlinSimplexNoise.noise((relX * 0.1f), (relZ * 0.1f));
                    n_02 = PerlinSimplexNoise.noise((relX * 0.02f), (relZ * 0.02f));
                    n_015 = PerlinSimplexNoise.noise((relX * 0.015f), (relZ * 0.015f));
                    float n_03 = PerlinSimplexNoise.noise((relX * 0.03f), (relZ * 0.03f));

                    // The detail noises above use the unwarped coordinates; only the cell noise
                    // below sees this shift. The Z warp reads the original X, because relX has
                    // already been changed.
                    relX += (0.5f - PerlinSimplexNoise.noise(relX * 0.01f, relZ * 0.01f)) * 50;
                    relZ += (0.5f - PerlinSimplexNoise.noise(relZ * 0.01f, (vlockX + localX) * 0.01f)) * 50;

                    // hpos is filled by reference and later sets the island height. Adding fOutZ
                    // raises rngH, which pushes blended columns out of the island range.
                    float rngH = 5f * CellNoise.CellNoise2DFuncSelectBiome(relX * 0.004f, relZ * 0.004f, 123, ref hpos);
                    rngH += fOutZ;

                    float heightMod = n_015 * 0.22f + n_03 * 0.11f;
                    heightMod = heightMod * heightMod * 2.0f * 40f;

                    // Shifts the strata pattern per column. For example, n_015 of 0 gives 6 and
                    // 0.5 gives 0.
                    int pertStrata = 6 - (int)(n_015 * 12 + 0.5);

                    bool validArea = false;

                    // Ice: 1 for true, 0 for false
                    int ice_1 = 0;

                    int hBottom = 0;
                    int hGround = 0;

                    int hTop = 0;

                    // Values below 0.5 make the column ice, except in the 0.4-0.5 band, where
                    // finer noise breaks up the edge. At 0.45, ice is dropped when the fine noise
                    // times 0.1 is under 0.05.
                    float iceRng = PerlinSimplexNoise.noise((vlockX + localX) * 0.00375f, (vlockZ + localZ) * 0.00375f);

                    if (iceRng < 0.5f)
                    { // Ice
                        ice_1 = 1;
                        if (iceRng > 0.4f && PerlinSimplexNoise.noise((vlockX + localX) * 0.05f, (vlockZ + localZ) * 0.05f) * 0.1f < iceRng - 0.4f)  ice_1 = 0;
                    }

                    // An rngH under 0.5 makes a floating island; from 0.5 up to 0.55 it is an
                    // island edge that gets ground only.
                    if (rngH < 0.55f)
                    { // Sky island
                        // Island hozizontal size
                        float rng_030 = n_01;
                        float rng_00375 = n_02;

                        // Randomise Y level
                        int sqrMag = (int)hpos.LengthSquared() % 100;
                        int hMod = (int)(2f * (100 - sqrMag) / 5f);

                        // Top
                        hTop = baseHeight - hMod;
                        // pow is at least 30 times (0.5 - rngH) times 2, so rngH 0.25 over a 30
                        // span gives 15. The bulge is scaled by n_02 and boosted by up to 15 times
                        // n_01. It hangs down from hTop to give hBottom, and the ground under the
                        // island sinks by half of it.
                        if (rngH < 0.5f)
                        {
                            // Get Sky Island Height
                            float pow = ((float)(0.5f - rngH) * 2f) * Math.Max(30, hTop - _baseHeight < 0 ? 0 : hTop - _baseHeight);

                            // Apply Noise
                            float hBulge = pow * (0.5f + rng_00375 * 0.5f);
                            hBulge += Math.Min(hBulge, 15f) * rng_030;

                            // Apply height
                            hBottom = (int)(hTop - hBulge);
                            hGround = (int)(_baseHeight - hBulge * 0.5f);

                            // rngFreq is cast to int and becomes the iceHeight argument of
                            // FillSkyColumn.
                            float rngFreq = ((0.5f - rngH) * 0.5f + rng_00375 * 0.2f) * 4.0f;

                            FillSkyColumn(vlock, (int)localX, (int)localZ, hGround, (int)rngFreq, n_01, n_02, n_015, hBottom + (int)heightMod, hTop + (int)heightMod, pertStrata, ice_1);
                        }
                        else
                        {
                            // Get Sky Island Height
                            float pow = ((float)(0.55f - rngH) * 2f) * Math.Max(30, hTop - _baseHeight < 0 ? 0 : hTop - _baseHeight);

                            // Apply Noise
                            float hBulge = pow * (0.5f + rng_00375 * 0.5f);
                            hBulge += Math.Min(hBulge, 15f) * rng_030;

                            // Apply height
                            hGround = (int)(_baseHeight - hBulge * 0.5f) + (int)heightMod;
                            
                            // Edge columns measure pow from 0.55, so it falls to zero at the outer
                            // edge. Only raised ground is filled, with hGround passed as both the
                            // fill height and the top.
                            FillSkyGround(vlock, (int)localX, (int)localZ, hGround, n_01, n_02, n_015, hGround, surfaceVoxelType, pertStrata, ice_1);
                        }

                        validArea = true;
                    }

                    // Floating chunks
                    if (validArea && n_03 > 0.7f && rngH < 0.4f)
                    {
                        // Where the crater noise is dense, light voxels are stacked upward from
                        // hBottom, adding 0.04 per voxel until the value reaches 0.1. A value of 0
                        // places three and 0.07 places one. Each voxel also registers a light
                        // source at block-local coordinates.
                        float chunkCheck = CellNoise.CellNoise2DFuncCraterFast2((vlockZ + localZ) * 0.2f, (vlockX + localX) * 0.2f, 12);
                        if (chunkCheck < 0.08f)
                        {
                            VoxelType chunkLight = VoxelType.pipeweed;
                            while (chunkCheck < 0.1f)
                            {
                                voxData[(int)j + hBottom * 256] = (byte)chunkLight;

                                VoxLight newLight;
                                VoxLight.GetVoxLight(chunkLight, out newLight, new Vector3i((int)localX, hBottom, (int)localZ));
                                vlock.SetLightSource_PreWorldCoord(newLight);

                                chunkCheck += 0.04f;
                                hBottom++;
                            }
                        }
                    }

                    if (!validArea)
                    { // Normal top
                        pertHardness_Holder = 3;
                        // Ordinary ground: ice swaps the surface type. Blending columns switch to
                        // the neighbour's surface above 0.95, or above 0.75 where noise allows.
                        surfaceVoxelType = (byte)this.SurfaceType;

                        // Switch to ice
                        if (ice_1 == 1)
                            surfaceVoxelType = (byte)VoxelType.estate_marble_blue;

                        if (fOutZ > 0)
                        {
                            if (fOutZ > 0.95f)
                            {
                                surfaceVoxelType = blendSurfaceType;
                            }
                            else if (fOutZ > 0.75f)
                            {
                                if (n_01 * 0.2f < fOutZ - 0.75f)
                                {
                                    surfaceVoxelType = blendSurfaceType;
                                }
                            }
                        }

                        // Get height top of this voxel column
                        float groundHeight = _baseHeight + heightMod;
                        // Ground height moves toward 64 + heightMod by fOutZ. The band top sits
                        // one cell plus (int)(3 × n_03) below it, so n_03 of 0.5 puts it two
                        // below.
                        groundHeight += (64f + heightMod - groundHeight) * fOutZ;
                        hGround = (int)groundHeight - 1 - (int)(pertHardness_Holder * n_03);

                        FillSkyGround(vlock, (int)localX, (int)localZ, hGround, n_01, n_02, n_015, (int)groundHeight, surfaceVoxelType, pertStrata, ice_1);
                    }

                    // Island columns place ore just above the lowered ground, and again from
                    // halfway between the ground and the island top up to hTop.
                    if (validArea)
                    {
                        // Lower ore
                        DistributeOre(vlock, hGround + 2, (int)(vlockX + localX), (int)(vlockZ + localZ));
                        // Upper ore
                        DistributeOre_SkyIsland(vlock, (hGround + hTop) / 2, hTop, (int)(vlockX + localX), (int)(vlockZ + localZ));
                    }
                    else
                        DistributeOre(vlock, hGround, (int)(vlockX + localX), (int)(vlockZ + localZ));

                    j++;
                }
            }

            CarveCave(vlock, this.Cave_baseHeight, this.Cave_maxHeight, this.Cave_Seed, this.Cave_Freq, this.Cave_radius, this.Cave_height, this.Cave_light1, this.Cave_light2, this.Cave_pinch);
            CarveCave(vlock, this.CaveDeep_baseHeight, this.CaveDeep_maxHeight, this.CaveDeep_Seed, this.CaveDeep_Freq, this.CaveDeep_radius, this.CaveDeep_height, this.CaveDeep_light1, this.CaveDeep_light2, this.CaveDeep_pinch);
            // The third cave pass uses fixed parameters between heights 60 and 90.
            CarveCave(vlock, (float)60, (float)90, 432, 0.02f, 10, 4f, VoxelType.flower_red, VoxelType.flower_red, false);
        }

        #endregion

        #region Ground Structures
        /// <summary>
        /// Writes a floating-island column from bottom to top with one running index. Strata go
        /// from layer 31 to hGround, then iceHeight cells of value 1, air up to hBottom, strata
        /// again up to hTop, and one cap voxel chosen by stoneType. HeightMap records hGround +
        /// iceHeight. When hGround is below 31, the index starts at hGround and the first loop
        /// writes nothing.
        /// </summary>
        protected virtual void FillSkyColumn(VLockData vlock, int x, int z, int hGround, int iceHeight, float n_1, float n_02, float n_015, int hBottom, int hTop, int pertStrata, int stoneType)
        {
            FillColumn(vlock, x, z, hGround, n_1, n_02, n_015); // Surface

            byte[] voxData = vlock.VoxelData;
            int voxIndex = z * 16 + x;
            
            vlock.HeightMap[voxIndex] = (byte)(hGround + iceHeight);

            // Surface stuff
            byte[] bands = _caveBands;
            if (stoneType == 1)
                bands = _stoneBands;

            // Lower layer to surface
            voxIndex += 256 * Math.Min(31, hGround); // Lower layer
            for (int j = 31; j <= hGround; j++)
            {
                // The band index is the layer shifted by pertStrata and clamped to 2..126.
                voxData[voxIndex] = bands[Math.Min(126, Math.Max(2, j + pertStrata))];
                voxIndex += 256;
            }

            // Top layer
            for (int j = hGround + 1; j <= hGround + iceHeight; j++)
            {
                voxData[voxIndex] = 1;
                voxIndex += 256;
            }

            for (int j = hGround + iceHeight + 1; j < hBottom; j++)
            {
                voxData[voxIndex] = 0;
                voxIndex += 256;
            }

            for (int j = hBottom; j <= hTop; j++)
            {
                voxData[voxIndex] = bands[Math.Min(126, Math.Max(2, j + pertStrata))];
                voxIndex += 256;
            }

            if (stoneType == 1)
                voxData[voxIndex] = (byte)VoxelType.estate_marble_blue;
            else
                voxData[voxIndex] = (byte)VoxelType.estate_wood;
        }

        /// <summary>
        /// A column with h1 under 30 gets only FillColumn and no HeightMap update. Otherwise strata
        /// run from layer 30 to h1, setTo2 fills h1+1 to h2, and everything above h2 up to layer
        /// 127 becomes air. HeightMap records h2.
        /// </summary>
        protected virtual void FillSkyGround(VLockData vlock, int x, int z, int h1, float n_1, float n_02, float n_015, int h2, byte setTo2, int pertStrata, int stoneType)
        {
            FillColumn(vlock, x, z, h1, n_1, n_02, n_015);

            if (h1 < 30)
                return;

            byte[] voxData = vlock.VoxelData;
            int voxIndex = z * 16 + x;
            
            vlock.HeightMap[voxIndex] = (byte)h2;

            // Surface stuff
            byte[] bands = _caveBands;
            if (stoneType == 1)
                bands = _stoneBands;

            voxIndex += 30 * 256;
            for (int j = 30; j <= h1; j++)
            {
                voxData[voxIndex] = bands[Math.Min(126, Math.Max(2, (j + pertStrata)))];
                voxIndex += 256;
            }

            for (int j = h1 + 1; j <= h2; j++)
            {
                voxData[voxIndex] = setTo2;
                voxIndex += 256;
            }

            for (int j = h2 + 1; j < 128; j++)
            {
                voxData[voxIndex] = 0;
                voxIndex += 256;
            }
        }

        /// <summary>
        /// Places ore veins inside a floating island. It steps down from near the top in 8-layer
        /// strides, reads a deeper ore layer at each stride, and grows each vein downward into
        /// solid cells only.
        /// </summary>
        protected virtual void DistributeOre_SkyIsland(VLockData vlock, int islandBottom, int islandTop, int x, int z)
        {
            byte[] voxelData = vlock.VoxelData;

            // Reverse loop during Sky Island Ore generation as layers will be placed primarily in
            // the bottom half as the Y value changes (Thus changing the layer)
            islandTop -= 2;

            float layerOffset = PerlinSimplexNoise.noise(x * 0.05f, z * 0.1f) * 8f + 0.5f;
            float oreLayerY = PerlinSimplexNoise.noise(z * 0.05f, x * 0.1f) * 8f + 0.5f;

            float oreLayerY_Max = 7f;
            // 10/6 is over 1, so the modifier is 1, and the ore layer index climbs by one per
            // stride: 7, 8, 9, then it stays at 9.
            float oreLayerY_colMod = Math.Min(1f, (float)(10.0 / 6.0));

            // Take noise to adjust (Preventing large square-shape ore)
            int x2 = x + (int)(layerOffset) & 63;
            int z2 = z + (int)(oreLayerY) & 63;

            // Steps down in 8-layer strides while still above islandBottom.
            for (; islandTop > islandBottom; islandTop -= 8)
            {
                // Get ore level
                int oreLayer = Math.Min(9, (int)oreLayerY_Max);

                byte voxType = this._oreMap.OreLayers[oreLayer][z2 * 64 + x2];
                // Some ore values are remapped. The else-if chain maps each value only once, so 18
                // becomes 15 and stays 15.
                if (voxType != (byte)0)
                {
                    // Switch ore to sky themed ore
                    if (voxType == (byte)(17))      voxType = (byte)(16);
                    else if (voxType == (byte)(15)) voxType = (byte)(13);
                    else if (voxType == (byte)(18)) voxType = (byte)(15);

                    // Get more noise info to blend stretch direction
                    float blendDir = PerlinSimplexNoise.noise(x * z * 0.05f, z * oreLayerY_colMod * 0.5f);

                    // Get noise for the vein length
                    float veinLength = blendDir * 5.0f;

                    // Define vein size
                    int veinSize = (int)(1f + PerlinSimplexNoise.noise(x * oreLayerY_colMod * 0.5f, x * z * 0.05f) * 2f);

                    // The vein starts veinLength below the stride height and grows downward for
                    // veinSize cells. x & 15 and z & 15 turn the world coordinates into
                    // block-local ones.
                    int voxHeight = islandTop - (int)veinLength;
                    int voxIndex = (z & 15) * 16 + (x & 15) + voxHeight * 256;
                    // The loop stops before layer 0, while the index is still above 255. Only
                    // solid cells are replaced, and ores that emit light register a light at world
                    // x, z.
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
                oreLayerY_Max += oreLayerY_colMod;
            }
        }
        #endregion
    }
}
