/*
 * Generates badlands terrain for one 16×16 block of columns. Layered simplex noise gives each
 * column a height. That height is snapped to terraces through a precomputed lookup or, where the
 * corner weights mark a blend with a neighbouring biome, pulled toward a low noisy height. Each
 * column is then filled from a repeating layer buffer. Unblended columns lose voxels at their
 * edges where a nearby sample sits lower, ore is placed, and finally two caves and one
 * corner-weighted blended cave are carved. The voxel array holds 256 entries per vertical layer,
 * indexed z × 16 + x within a layer.
 */
namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    using System;

    using Microsoft.Xna.Framework;
    using Prilerel.Primitive;
    using Prilerel.World;
    using SpaceMiner.XM_TerrainSystem.Biome_01;

    class BadLandsBiome : Biome
    {
        const float MIN_WIDTH = 8.0f;

        public override ZalbeTo.VoxelType SurfaceType
        {
            get { return ZalbeTo.VoxelType.Terrain_Sand; }
        }

        /// <summary>
        /// Maps a raw column height to its terraced height; only entries 0 to 127 exist, so any
        /// height used as an index must stay below 128.
        /// </summary>
        private int[] heightMap = new int[128];

        /// <summary>
        /// Layer tables indexed by altitude; FillBiomeColumn reads stone for most columns and sand
        /// for the mid-height band.
        /// </summary>
        private byte[] stoneBuffer = new byte[128];
        private byte[] sandBuffer = new byte[128];

        public BadLandsBiome(OreMap oreMap, RockMap rockMap)
            : base("BadLands", "1.0", oreMap, rockMap, 48f, 116f)
        {
            // Cave colors
            Cave_light1 = ZalbeTo.VoxelType.Terrain_GravelPure;
            Cave_light2 = ZalbeTo.VoxelType.Terrain_StonePure;
            CaveDeep_light1 = ZalbeTo.VoxelType.Terrain_GravelPure;
            CaveDeep_light2 = ZalbeTo.VoxelType.Terrain_IronStone;

            // Terrain buffers for flat and hilly areas
            byte[] sandFlat = new byte[] { 44, 44, 46, 44, 44, 44, 44, 46, 44, 44, 46, 44 };
            byte[] stoneFlat = new byte[] { 43, 43, 45, 43, 43, 45, 43, 45, 43, 43, 45, 43 };

            // Within each 16-high band the step rises fast and then flattens: i = 18 maps to 16 +
            // coeff[2] = 25, and i = 21 maps to 16 + 14 = 30.
            int[] coeff = new int[] { 0, 3, 9, 13, 14, 14, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15 };

            // create heightMap
            for (int i = 0; i < 128; i++)
            {
                heightMap[i] = (i & 0xF0) + coeff[i & 0x0F];
            }

            // create stone and sand buffer
            int index = 0;
            for (; index < 48; index++)
            {
                stoneBuffer[index] = 0x3E;
                sandBuffer[index] = 0x3E;
            }

            // From 48 upward the 12-entry patterns repeat by index, so altitudes 48 and 60 read
            // the same entry.
            for (; index < 127; index++)
            {
                stoneBuffer[index] = stoneFlat[index % 12];
                sandBuffer[index] = sandFlat[index % 12];
            }
        }

        public override void GenerateBiomeTerrain(VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType)
        {
            byte[] baseData = vlock.VoxelData;
            // The block's world origin in voxels, which wraps every 16000 blocks.
            float xworld = (vlock.VLockX % 16000) * 16;
            float zworld = (vlock.VLockZ % 16000) * 16;
            float height_delta = _maxHeight - _baseHeight;
            int index = 0;
            for (float dy = 0; dy < 16; ++dy)
            {
                // Bilinear blend weight from the four corner values: with ul = ll = 0 and ur = lr
                // = 1, column dx = 8 gets 0.5.
                float left = ul + (ll - ul) * dy * 0.0625f;
                float right = ur + (lr - ur) * dy * 0.0625f;
                for (float dx = 0; dx < 16; ++dx)
                {
                    float unitHeight = left + (right - left) * dx * 0.0625f;
                    float n1 = PerlinSimplexNoise.noise((xworld + dx) * 0.1f, (zworld + dy) * 0.1f);
                    float n2 = PerlinSimplexNoise.noise((xworld + dx) * 0.02f, (zworld + dy) * 0.02f);
                    float n3 = PerlinSimplexNoise.noise((xworld + dx) * 0.015f, (zworld + dy) * 0.015f);

                    // Height mixes a very low frequency with two finer octaves at weights 0.67,
                    // 0.22 and 0.11, which sum to 1.
                    float height = PerlinSimplexNoise.noise((xworld + dx) * (0.03f / 8), (zworld + dy) * (0.03f / 8));                    
                    float n4 = PerlinSimplexNoise.noise((xworld + dx) * 0.03f, (zworld + dy) * 0.03f);

                    height = height * 0.67f + n3 * 0.22f + n4 * 0.11f;

                    byte blendType = 0;
                    byte sub_type = 0;

                    // The surface band is chosen from the mixed height before reshaping: below
                    // 0.45 gives sand, 0.45 to 0.65 gives rock-sand with the sand buffer, and
                    // anything higher has no surface override.
                    if (height < 0.45f)
                        blendType = (byte)ZalbeTo.VoxelType.Terrain_Sand;
                    else if (height < 0.65f)
                    {
                        blendType = (byte)ZalbeTo.VoxelType.Terrain_RockSand;
                        sub_type = 1;
                    }

                    // An S-curve that flattens both ends and is continuous at 0.5: 0.25 becomes
                    // 0.125 and 0.75 becomes 0.875.
                    if (height < 0.5f)
                        height = height * height * 2f;
                    else
                    {
                        height = 1f - height;
                        height = 1.0f - height * height * 2f;
                    }

                    int colheight = (int)(_baseHeight + height * height_delta);

                    if (unitHeight == 0f)
                    {
                        // In the lowest six levels of a 16-high band the surface override is
                        // dropped, and then the height snaps to its terrace.
                        if ((colheight & 0x0F) < 0x6)
                            blendType = 0;
                        colheight = heightMap[colheight];
                    }
                    else
                    {
                        // Above 0.95 the neighbour's surface always wins; between 0.75 and 0.95 it
                        // wins only where n1 × 0.2 is below the weight's excess over 0.75.
                        if (unitHeight > 0.95f)
                        {
                            blendType = blendSurfaceType;
                        }
                        else if (unitHeight > 0.75f && (n1 * 0.2f < unitHeight - 0.75f))
                        {
                            blendType = blendSurfaceType;
                        }

                        float additionalHeight = heightMap[colheight];

                        float smallHeight = n3 * 0.22f + n4 * 0.11f;
                        smallHeight = smallHeight * smallHeight * 2f * 40;
                        // Moves the terraced height toward 64 plus small noise by the blend
                        // weight: terrace 80 with smallHeight 10 and weight 0.5 gives 80 + (74 -
                        // 80) × 0.5 = 77.
                        additionalHeight += (64 + smallHeight - additionalHeight) * unitHeight;

                        colheight = (int)additionalHeight;
                    }

                    // Shifts the layer lookup per column: n4 = 0.3 gives 2 - (int)1.7 = 1.
                    int strength = 2 - (int)(n4 * 4 + 0.5);

                    if (sub_type == 0)
                    {
                        FillBiomeColumn(vlock, (int)dx, (int)dy, colheight, n1, n2, n3, strength, this.stoneBuffer, blendType);
                    }
                    else
                    {
                        FillBiomeColumn(vlock, (int)dx, (int)dy, colheight, n1, n2, n3, strength, this.sandBuffer, blendType);
                    }

                    // Only unblended columns lose edge voxels. Four samples offset by 8 voxels
                    // diagonally, at twice the base height frequency, are reshaped and terraced
                    // the same way so their heights can be compared.
                    if (unitHeight == 0f)
                    {
                        // if blended, calculate slip dithering factor
                        height = PerlinSimplexNoise.noise((xworld + dx + 8f) * (0.03f / 4), (zworld + dy - 8f) * (0.03f / 4));                        
                        float h2 = PerlinSimplexNoise.noise((xworld + dx + 8f) * 0.015f, (zworld + dy - 8f) * 0.015f);
                        float h3 = PerlinSimplexNoise.noise((xworld + dx + 8f) * 0.03f, (zworld + dy - 8f) * 0.03f);

                        height = height * 0.67f + h2 * 0.22f + h3 * 0.11f;

                        // slide margin
                        if (height < 0.5f)
                            height = height * height * 2f;
                        else
                        {
                            height = 1f - height;
                            height = 1f - height * height * 2f;
                        }

                        // Choose height at location
                        int height_j2 = (int)(_baseHeight + height * height_delta);
                        height_j2 = heightMap[height_j2];

                        height = PerlinSimplexNoise.noise((xworld + dx - 8f) * (0.03f / 4), (zworld + dy - 8f) * (0.03f / 4));                        
                        h2 = PerlinSimplexNoise.noise((xworld + dx - 8f) * 0.015f, (zworld + dy - 8f) * 0.015f);
                        h3 = PerlinSimplexNoise.noise((xworld + dx - 8f) * 0.03f, (zworld + dy - 8f) * 0.03f);

                        height = height * 0.67f + h2 * 0.22f + h3 * 0.11f;

                        if (height < 0.5f)
                            height = height * height * 2f;
                        else
                        {
                            height = 1f - height;
                            height = 1f - height * height * 2f;
                        }

                        int height_j3 = (int)(_baseHeight + height * height_delta);
                        height_j3 = heightMap[height_j3];

                        // determine fall off for each adjacent heightColumn of interest
                        height = PerlinSimplexNoise.noise((xworld + dx - 8f) * (0.03f / 4), (zworld + dy + 8f) * (0.03f / 4));                        
                        h2 = PerlinSimplexNoise.noise((xworld + dx - 8f) * 0.015f, (zworld + dy + 8f) * 0.015f);
                        h3 = PerlinSimplexNoise.noise((xworld + dx - 8f) * 0.03f, (zworld + dy + 8f) * 0.03f);

                        height = height * 0.67f + h2 * 0.22f + h3 * 0.11f;

                        if (height < 0.5f)
                            height = height * height * 2f;
                        else
                        {
                            height = 1f - height;
                            height = 1f - height * height * 2f;
                        }

                        int height_j1 = (int)(_baseHeight + height * height_delta);
                        height_j1 = heightMap[height_j1];

                        height = PerlinSimplexNoise.noise((xworld + dx + 8f) * (0.03f / 4), (zworld + dy + 8f) * (0.03f / 4));                        
                        h2 = PerlinSimplexNoise.noise((xworld + dx + 8f) * 0.015f, (zworld + dy + 8f) * 0.015f);
                        h3 = PerlinSimplexNoise.noise((xworld + dx + 8f) * 0.03f, (zworld + dy + 8f) * 0.03f);

                        height = height * 0.67f + h2 * 0.22f + h3 * 0.11f;

                        if (height < 0.5f)
                            height = height * height * 2f;
                        else
                        {
                            height = 1f - height;
                            height = 1f - height * height * 2f;
                        }

                        int height_j0 = (int)(_baseHeight + height * height_delta);
                        height_j0 = heightMap[height_j0];

                        // Note fall-off
                        height_j1 = colheight - height_j1; // height0
                        height_j2 = colheight - height_j2; // height1
                        height_j0 = colheight - height_j0; // height2
                        height_j3 = colheight - height_j3; // height3

                        // find the largest falloff
                        int height_max = height_j1;
                        if (height_j2 > height_max)
                            height_max = height_j2;
                        if (height_j0 > height_max)
                            height_max = height_j0;
                        if (height_j3 > height_max)
                            height_max = height_j3;

                        // reserve column height for larger falloffs.
                        if (height_max > 0)
                        {
                            // Starts at this column's surface voxel; index equals dy × 16 + dx
                            // because it advances once per inner iteration.
                            int index_j = index + colheight * 256; // y-axis index                            

                            // Walks height_max + 1 voxels down and empties those where 3D noise
                            // exceeds 0.25, leaving an uneven edge. The column height then drops
                            // by the full falloff, even where voxels remain.
                            for (int j = 0; j <= height_max; j++)
                            {
                                height = PerlinSimplexNoise.noise((xworld + dx) * 0.05f, (zworld + dy) * 0.05f, (colheight - j) * 0.1f);                                
                                if (height > 0.25f)
                                    baseData[index_j] = (byte)ZalbeTo.VoxelType.Empty;
                                index_j -= 256;
                            }

                            colheight -= height_max;
                        }
                    }

                    // determine ore location vein locations. 
                    DistributeOre(vlock, colheight, (int)(xworld + dx), (int)(zworld + dy));

                    ++index;
                }
            }

            // Caves are cut after every column is filled, so they remove terrain instead of being
            // overwritten by it.
            CarveCave(vlock, Cave_baseHeight, Cave_maxHeight, Cave_Seed, Cave_Freq, Cave_radius, Cave_height, Cave_light1, Cave_light2, Cave_pinch);
            CarveCave(vlock, CaveDeep_baseHeight, CaveDeep_maxHeight, CaveDeep_Seed, CaveDeep_Freq, CaveDeep_radius, CaveDeep_height, CaveDeep_light1, CaveDeep_light2, CaveDeep_pinch);

            base.CarveCave_Blended(vlock, 10f, 60f, 432, 0.01f, 10, 6, ZalbeTo.VoxelType.Terrain_GravelPure, ZalbeTo.VoxelType.Terrain_Glowing_Soft_Blue, ul, ur, ll, lr);
	    }

        private void FillBiomeColumn(VLockData vlock, int x, int z, int height, float n1, float n2, float n3, int strength, byte[] buffer, byte surfaceType)
        {
            FillColumn(vlock, x, z, height, n1, n2, n3);
            // Columns below 48 keep only the base fill; 12288 is 48 × 256, the start of layer 48.
            if (height >= 48)
            {
                byte[] voxels = vlock.VoxelData;
                int voxelIndex = z * 16 + x;
                vlock.HeightMap[voxelIndex] = (byte)height;
                voxelIndex += 12288;
                for (int y = 48; y <= height; y++)
                {
                    // Altitude plus strength picks the layer, clamped to 2..126, so y = 60 with
                    // strength 1 reads entry 61.
                    voxels[voxelIndex] = buffer[Math.Min(126, Math.Max(2, y + strength))];
                    voxelIndex += 256;
                }
                // When a surface type was chosen it replaces the top voxel; voxelIndex has already
                // moved one layer past that voxel.
                if (surfaceType != 0)
                {
                    voxels[voxelIndex - 256] = surfaceType;
                }
            }
        }
    }
}
