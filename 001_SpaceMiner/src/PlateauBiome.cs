/*
 * Generates a plateau biome one 16x16 block at a time. Each column gets a noise-based height,
 * cell-noise basins and pillars, and a blend toward the neighbouring biome from four corner
 * weights. Raised ground gets a noisy two-material fill, and every column gets ore. After all
 * columns are done, three cave passes carve the block. Voxels are addressed as x + z*16 + y*256,
 * so each step of 256 moves up one layer. FillPlateauPillar stacks banded pillar columns, and
 * pillar tops come from a lookup table built in the constructor.
 */
using System;
using SpaceMiner.XM_TerrainSystem.Biome_01;
using static Prilerel.GlobalHelpers;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using ZalbeTo;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    internal class PlateauBiome : Biome
    {
        public override VoxelType SurfaceType
        {
            get { return VoxelType.stone_carvable_darkgrey; }
        }

        /// <summary>
        /// Lookup table for pillar tops. Entries below 100 map to themselves, and from 100 up a
        /// small table adds steps: 107 maps to 114, 109 to 101 and 127 to 120.
        /// </summary>
        private int[] _pillarTops = new int[128];
        public PlateauBiome(OreMap oreMap, RockMap rockMap)
            : base("Plateau", "1.0", oreMap, rockMap, 64f, 100f)
        {
            this.Cave_light1 = VoxelType.flower_yellow;
            this.Cave_light2 = VoxelType.mushroom_purple;
            this.CaveDeep_light1 = VoxelType.mushroom_stone_purple;
            this.CaveDeep_light2 = VoxelType.mushroom_brown;

            int[] array = new int[]
			{
				0,
				0,
				0,
				1,
				2,
				4,
				6,
				7
			};
            for (int i = 0; i < 128; i++)
            {
                if (i < 100)
                {
                    this._pillarTops[i] = i;
                }
                else
                {
                    // The & is applied after the subtraction, so both masks work on i - 100.
                    // Masking with 247 clears the 8 bit, which folds offsets 8-15 back onto 0-7
                    // and 24-27 onto 16-19.
                    this._pillarTops[i] = array[i - 100 & 7] + (i - 100 & 247) + 100;
                }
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

            byte surfaceVoxelType = (byte)this.SurfaceType;

            // Voxel height top
            int maxHeight = (int)this._maxHeight;
            float heightRange = this._maxHeight - this._baseHeight;
            int j = 0;
            
            float relX, relZ;
            float fOutZ;

            float heightMod, n_01, n_02, n_015, n_03, height;

            for (float localZ = 0f; localZ < 16f; localZ++)
            {
                // This is a bilinear blend of the corner weights. offU runs down the left edge
                // from ul to ll, offL runs down the right edge from ur to lr, and fOutZ is
                // interpolated across the row. For example, ul 0 and ll 1 at localZ 8 give offU
                // 0.5. fOutZ is how far this column leans toward the neighbouring biome.
                float offU = ul + (ll - ul) * localZ * 0.0625f;
                float offL = ur + (lr - ur) * localZ * 0.0625f;

                for (float localX = 0; localX < 16; localX++)
                {
                    relX = vlockX + localX;
                    relZ = vlockZ + localZ;

                    fOutZ = offU + (offL - offU) * localX * 0.0625f;

                    n_01 = PerlinSimplexNoise.noise((relX * 0.1f), (relZ * 0.1f));
                    n_02 = PerlinSimplexNoise.noise((relX * 0.02f), (relZ * 0.02f));
                    n_015 = PerlinSimplexNoise.noise((relX * 0.015f), (relZ * 0.015f));
                    n_03 = PerlinSimplexNoise.noise((relX * 0.03f), (relZ * 0.03f));

                    // heightMod squares the mixed noise and scales it by 80. If n_015 and n_03 are
                    // both 0.5, the result is 0.165 squared times 80, about 2.18 cells.
                    heightMod = n_015 * 0.22f + n_03 * 0.11f;
                    heightMod = heightMod * heightMod * 2.0f * 40f;

                    // Process height
                    height = 64f + heightMod;

                    int baseInt = (int)height;
                    float caveNoise = 9999f;
                    float pillarNoise = 9999f;

                    surfaceVoxelType = (byte)this.SurfaceType; // carved rock surface type

                    // Cave and pillar noise use the same seed, but their domain offsets are
                    // swapped and negated, so the two patterns do not line up. The 0.05 and 15
                    // factors together scale the noise by 0.75.
                    float offsetA = n_02 * 50f;
                    float offsetB = n_015 * 50;
                    caveNoise = CellNoise.CellNoise2DFuncCaveFast2((relX + offsetA) * 0.0045f, (relZ + offsetB) * 0.0045f, 123);
                    caveNoise *= 0.05f;
                    caveNoise *= 15f;
                    pillarNoise = CellNoise.CellNoise2DFuncCaveFast2((relX - offsetB) * 0.0045f, (relZ - offsetA) * 0.0045f, 123);
                    pillarNoise *= 0.05f;
                    pillarNoise *= 15f;
                    pillarNoise += n_01 * 0.25f + n_02 * 0.15f + fOutZ * 5f;
                    // Cell values above 1 leave flat ground at the truncated base height.
                    // Otherwise the value is nudged by n_01, raised to the fourth power and
                    // inverted, so low cell values make tall ground. For example, 0.5 with zero
                    // detail noise gives 0.9375 of heightRange above _baseHeight.
                    if (caveNoise > 1f)
                    {
                        caveNoise = 0f;
                        height = baseInt;
                    }
                    else
                    {
                        caveNoise += (1f - caveNoise) * n_01 * caveNoise;
                        caveNoise *= caveNoise;
                        caveNoise *= caveNoise;
                        caveNoise = 1f - caveNoise;
                        caveNoise = (caveNoise * (1f - n_02 * 0.15f) + n_02 * 0.15f) * heightRange;
                        height = _baseHeight + caveNoise;
                    }
                    // Blending columns pull their height toward 64 + heightMod by fOutZ. The
                    // surface switches to the neighbour's type above 0.95, or above 0.75 where
                    // noise allows: at 0.85 it switches when n_01 is under 0.5.
                    if (fOutZ != 0f)
                    {
                        surfaceVoxelType = (byte)this.SurfaceType; // carved rock surface type
                        if (fOutZ > 0.95f)
                        {
                            surfaceVoxelType = blendSurfaceType; // land surface type
                        }
                        else
                        {
                            if (fOutZ > 0.75f && n_01 * 0.2f < fOutZ - 0.75f)
                            {
                                surfaceVoxelType = blendSurfaceType; // land surface type
                            }
                        }
                        height += (64f + heightMod - height) * fOutZ;
                    }
                    int h2 = (int)height;
                    int baseBothInt = h2;
                    
                    //Surround
                    if (baseInt < h2)
                    {
                        // Ground raised above the base height is filled up to h2 here, and the
                        // noise loop further down then reworks it.
                        FillColumn(vlock, (int)localX, (int)localZ, h2, n_01, n_02, n_015);
                    }
                    else
                    {
                        // Flat ground is filled to five below h2, with h2 and the chosen surface
                        // type passed for the top.
                        FillColumn(vlock, (int)localX, (int)localZ, h2 - 5, n_01, n_02, n_015, h2, surfaceVoxelType);
                    }

                    // Pillars grow where pillar noise is under 1. Their span is the distance from
                    // the plateau ground up to _maxHeight. A span under 5 is forced to 5; larger
                    // spans are shaped by a cubic falloff. For example, noise 0.5 gives an inverse
                    // of 0.5, so 0.125 + 0.125 makes the pillar a quarter of the span.
                    if (pillarNoise < 1f)
                    {
                        float pillarInv = 1f - pillarNoise;
                        float pillarHeight = this._maxHeight - (64f + heightMod);
                        if (pillarHeight < 5f)
                        {
                            pillarHeight = 5f;
                        }
                        else
                        {
                            pillarNoise = pillarInv * pillarInv * pillarInv + pillarInv * 0.25f;
                            pillarHeight = (this._maxHeight - (64f + heightMod)) * pillarNoise;
                        }
                        int topOffset = 0;
                        // Stronger pillars get a noisy top offset and full height jitter. Weak
                        // edges, at 0.05 or less, get jitter scaled by pillarInv so they taper
                        // off.
                        if (pillarNoise > 0.05f)
                        {
                            topOffset = (int)(n_02 * n_01 * PerlinSimplexNoise.noise((vlockX + localX) * 0.05f, (vlockZ + localZ) * 0.05f) * 9f);
                            pillarHeight += (0.5f - n_02) * 10f + n_01 * 5f;
                        }
                        else
                        {
                            pillarHeight += ((0.5f - n_02) * 10f + n_01 * 5f) * pillarInv;
                        }
                        // Because h1 never drops below h2, a pillar never starts below the ground
                        // top.
                        int h1 = Math.Max(h2, maxHeight - (int)pillarHeight);
                        // The top offset shifts which table entry is read, and that entry becomes
                        // the pillar's top height.
                        byte setTo21 = (byte)this._pillarTops[maxHeight + topOffset];
                        FillPlateauPillar(vlock, (int)localX, (int)localZ, h1, maxHeight, (int)setTo21, n_01, n_02, n_015);
                    }

                    int height2;

                    // This loop runs after the column and pillar fills. It rewrites every cell
                    // from the truncated base height up to h2 using 3D noise: above 0.5 becomes
                    // air, below 0.2 one material, and anything else the other, which carves holes
                    // into raised ground.
                    if (baseInt < baseBothInt)
                    {
                        int i2 = j + baseInt * 256;
                        for (; baseInt <= baseBothInt; baseInt++)
                        {
                            float fNoise = PerlinSimplexNoise.noise(relX * 0.05f, relZ * 0.05f, baseInt * 0.05f);

                            if (fNoise > 0.5f)
                            {
                                voxData[i2] = 0;
                            }
                            else if (fNoise < 0.2f)
                            {
                                voxData[i2] = (byte)VoxelType.temple_blue_dark;
                            }
                            else
                            {
                                voxData[i2] = (byte)VoxelType.estate_marble_thick_red;
                            }

                            i2 += 256;
                        }
                    }

                    j++;
                    // Ore placement starts five below the final column height.
                    height2 = (int)height - 5;

                    //ore generation block
                    DistributeOre(vlock, height2, (int)(vlockX + localX), (int)(vlockZ + localZ));
                }
            }

            // Caves are carved only after every column in the block is filled. The third pass also
            // takes the four corner weights.
            CarveCave(vlock, this.Cave_baseHeight, this.Cave_maxHeight, this.Cave_Seed, this.Cave_Freq, this.Cave_radius, this.Cave_height, this.Cave_light1, this.Cave_light2, this.Cave_pinch);
            CarveCave(vlock, this.CaveDeep_baseHeight, this.CaveDeep_maxHeight, this.CaveDeep_Seed, this.CaveDeep_Freq, this.CaveDeep_radius, this.CaveDeep_height, this.CaveDeep_light1, this.CaveDeep_light2, this.CaveDeep_pinch);
            CarveCave_Blended(vlock, 20f, 55f, 432, 0.003f, 24, 10, VoxelType.mushroom_purple_light_face, VoxelType.pipeweed, ul, ur, ll, lr);
        }
        #endregion

        #region Ground Structures
        /// <summary>
        /// Fills a plateau pillar on a specific vlock cell column from hStart up to hTop
        /// </summary>
        /// <param name="vlock"></param>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <param name="hStart">Height to fill from</param>
        /// <param name="hMid">Top of the stone layer</param>
        /// <param name="hTop">Height to fill to</param>
        /// <param name="n_1"></param>
        /// <param name="n_02"></param>
        /// <param name="n_015"></param>
        protected virtual void FillPlateauPillar(VLockData vlock, int x, int z, int hStart, int hMid, int hTop, float n_1, float n_02, float n_015)
        {
            // The index starts at the column, and each step of 256 climbs one layer.
            int voxIndex = z * 16 + x;
            // hLower sits below hMid by an amount set by noise. With n_015 and n_1 both 0.5, it is
            // 12 below.
            int hLower = (int)((double)hMid - (double)n_015 * 20.0 - (double)n_1 * 4.0);
            byte[] voxData = vlock.VoxelData;

            //Base
            voxIndex += hStart * 256;
            int layerY = 0;
            // The three bands share layerY, so each one starts where the previous one stopped. If
            // hStart is above hLower or hMid, those bands write nothing.
            for (layerY = hStart; layerY <= hLower; layerY++)
            {
                voxData[voxIndex] = (byte)VoxelType.estate_marble_thick_red;
                voxIndex += 256;
            }

            //Stone layer
            for (; layerY <= hMid; layerY++)
            {
                voxData[voxIndex] = (byte)VoxelType.temple_blue_dark;
                voxIndex += 256;
            }

            //Brick layer
            for (; layerY <= hTop; layerY++)
            {
                voxData[voxIndex] = (byte)VoxelType.estate_marble_thick_red;
                voxIndex += 256;
            }

            // When the top reaches _maxHeight, the last cell written is replaced with voxel value
            // 4.
            if (hTop == this._maxHeight)
            {
                voxData[voxIndex - 256] = 4;
            }
        }
        #endregion
    }
}
