/*
 * Generates Magma biome terrain for one vlock, a 16 by 16 grid of columns that are 128 voxels
 * tall. For each column it interpolates a blend weight from four corner values and samples several
 * Perlin simplex noise fields at world coordinates. The hpEdge noise then selects one of four
 * bands (drop, mudslides, main field, low base), and the band sets the column's height and
 * material before FillColumn writes it and ore is seeded. After all columns are done, two cave
 * layers are carved. Finally every column whose levels 1 and 2 hold zero gets a
 * Rock_Gem_07_Deep_Red light block at level 1.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SpaceMiner;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using ZalbeTo;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    public class Biome_Magma : Biome
    {
        /// <summary>
        /// heightBase scales the sediment depth and octiveHeightMod is the base mudslide height;
        /// both also go to the base constructor.
        /// </summary>
        private const float heightBase      = 6;
        private const float octiveHeightMod = 30;

        public Biome_Magma(OreMap oreMap, RockMap rockMap)
            : base("Magma", "1.0", oreMap, rockMap, heightBase, octiveHeightMod)
        {
           
        }
        #region Center Seed
        /// <summary>
        /// Returns (0, 0) for every seed.
        /// </summary>
        public static void CenterSeed(int worldSeed, out int originX, out int originZ)
        {
            originX = 0;
            originZ = 0;
        }
        #endregion
        public override void GenerateBiomeTerrain(VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType)
        {
            byte[] voxelArray = vlock.VoxelData;

            // World voxel origin: vlock index modulo 16000, times 16. VLockX = 16003 gives 48. The
            // C# remainder keeps the sign, so negative indices give negative origins.
            float srcX = (vlock.VLockX % 16000) * 16;
            float srcZ = (vlock.VLockZ % 16000) * 16;
                        
            // Scale and offset used for the mud heights in the two upper bands.
            float baseAmpMod = 24;
            float baseAmpBase = 18;

            for (float yBlock = 0; yBlock < 16; yBlock++)
            {
                // Bilinear interpolation with steps of 1/16, where yBlock walks the Z rows. Steps
                // stop at 15/16, so with ul = 0 and ll = 1 the last row sees 0.9375.
                float yMidLeft = ul + ((ll - ul) * yBlock * 0.0625f);
                float yMidRight = ur + ((lr - ur) * yBlock * 0.0625f);

                for (float xBlock = 0; xBlock < 16; xBlock++)
                {
                    float pos = yMidLeft + ((yMidRight - yMidLeft) * xBlock * 0.0625f);

                    //noise to create peaks and dips
                    float hpMod = PerlinSimplexNoise.noise((srcX + xBlock) * 0.2f, (srcZ + yBlock) * 0.2f);

                    //noise to create the primary high areas
                    float hp2 = PerlinSimplexNoise.noise((srcX + xBlock) * 0.1f, (srcZ + yBlock) * 0.1f);

                    //noise to create transition zones
                    float hp3 = PerlinSimplexNoise.noise((srcX + xBlock) * 0.02f, (srcZ + yBlock) * 0.02f);

                    //noise to shape feild taper
                    float hpTaper = PerlinSimplexNoise.noise((srcX + xBlock) * 0.015f, (srcZ + yBlock) * 0.015f);

                    //noise to create variation in spacing and widths
                    float hpEdge = PerlinSimplexNoise.noise(((srcX + xBlock) * 0.0075f) + (hp2 * 0.1f), (srcZ + yBlock) * 0.0075f + hp3 * 0.1f);

                    // Sampled with X and Z swapped; it chooses the mud variant in the two upper
                    // bands.
                    float hpPocket = PerlinSimplexNoise.noise((srcZ + yBlock) * 0.01f, (srcX + xBlock) * 0.01f);

                    float baseAmp = hpTaper * 5;

                    int height = 1;
                    byte matType = (byte)VoxelType.Stone;

                    // hpEdge 0.66 and hpTaper 0.5 give (0.36 * 5) * 8.5 = 15.3, truncated to 15,
                    // so sediment is 17. At hpEdge 0.3 or below the added term is zero or
                    // negative, so sediment is 1 or 2, which is the range the drop band's sediment
                    // <= 2 tests select.
                    float sediment = Math.Max(1, 2 + (int)(((hpEdge - 0.3f) * 5) * (heightBase + baseAmp)));

                    if (pos != 0)
                    {
                        float localBlending = (PerlinSimplexNoise.noise((srcX + xBlock) * 0.03f, (srcZ + yBlock) * 0.03f));

                        float rm = (hpTaper * 0.22f) + (localBlending * 0.11f);
                        rm = rm * rm * 2;
                        // Moves sediment toward 64 + rm * 40 in proportion to pos. Sediment 17
                        // with rm 0 and pos 0.5 becomes 17 + 47 * 0.5 = 40.5, and pos 1 reaches
                        // the target.
                        sediment += ((64 + (rm * 40)) - sediment) * pos;

                        // Above 0.75, hp2 * 0.2 must be below the excess: pos 0.85 with hp2 0.4
                        // compares 0.08 < 0.10 and takes the blend material.
                        if (pos > 0.95f)
                        {
                            matType = blendSurfaceType;
                        }
                        else if (pos > 0.75f && hp2 * 0.2f < (pos - 0.75f))
                        {
                            matType = blendSurfaceType;
                        }
                    }

                    //Drop
                    if (hpEdge < 0.5f)
                    {

                        // Where the sum passes 1.5, the excess sets the height of a Rock_02_Red
                        // spike.
                        float hmNoise = hpMod + hp2;

                        //rock used to make feild edges shaddow
                        if (hpEdge < 0.2f && sediment <= 2)
                        {
                            if (hmNoise > 1.5f)
                            {
                                hmNoise -= 1.5f;
                                // hmNoise 1.9 gives 2 + (0.4 * 5 + 1) = 5; otherwise the column is
                                // one high.
                                height = (int)(2 + ((hmNoise * 5) + 1));
                                FillColumn(vlock, (int)xBlock, (int)yBlock, height, (byte)VoxelType.Rock_02_Red);
                            }
                            else
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, height, (byte)VoxelType.Rock_Gem_07_Deep_Red);
                            }
                        }
                        else if (hpEdge < 0.3f && sediment <= 2)
                        {
                            if (hmNoise > 1.5f)
                            {
                                hmNoise -= 1.5f;
                                // The same for hpEdge from 0.2 to 0.3, using factor 6.
                                height = (int)(2 + ((hmNoise * 6) + 1));
                                FillColumn(vlock, (int)xBlock, (int)yBlock, height, (byte)VoxelType.Rock_02_Red);
                            }
                            else
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, height, (byte)VoxelType.Rock_Gem_06_Mid_Red);
                            }
                        }
                        else if (hmNoise > 1.5f)
                        {
                            hmNoise -= 1.5f;
                            // Elsewhere in the band, the spike rises from the sediment with factor
                            // 7.
                            height = (int)(sediment + ((hmNoise * 7) + 1));
                            FillColumn(vlock, (int)xBlock, (int)yBlock, (int)sediment - 1, hp2, hp3, hpTaper, height, (byte)VoxelType.Rock_02_Red);
                        }
                        else
                        {
                            height = (int)sediment;
                            if (matType == blendSurfaceType)
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, Math.Max(1, height - 2), hp2, hp3, hpTaper, height, matType);
                            }
                            else
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, height, (byte)VoxelType.Stone);
                            }
                        }


                        //mudslides
                    }
                    else if (hpEdge > 0.8f)
                    {
                        // This test comes before the > 0.6 test, so hpEdge above 0.8 lands here.
                        // vFeild is 0 at 0.8 and 1 at 0.85.
                        float vFeild = (hpEdge - 0.8f) * 20f;

                        // mudBase is at least 1. With baseAmp 2.5, mudAmp is 20 and height is 32.
                        int mudBase = (Math.Max(1, (int)(((hp2 * baseAmpMod * 0.5f) + (hpMod * baseAmpMod * 0.5f)) * vFeild)));
                        int mudAmp = (int)(baseAmpBase + baseAmp);

                        height = (int)(octiveHeightMod + baseAmp);
                        // When blending has lifted sediment above the mudslide height, the
                        // sediment surface is used.
                        if (height < sediment)
                        {
                            if (matType == blendSurfaceType)
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, Math.Max(1, (int)sediment - 2), hp2, hp3, hpTaper, (int)sediment, matType);
                            }
                            else
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, (int)sediment, (byte)VoxelType.Stone);
                            }
                        }
                        else if (hpPocket > 0.55f)
                        {
                            // mudBase 5 with height 32 gives 27 > 20, which selects the layered
                            // Dirt, Air, Dirt column.
                            if ((height - mudBase) > mudAmp)
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, (int)mudAmp - 2, hp2, hp3, hpTaper, (int)mudAmp, (height - mudBase), height, (byte)VoxelType.Dirt, (byte)VoxelType.Air, (byte)VoxelType.Dirt);
                            }
                            else
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, height, (byte)VoxelType.Dirt);
                            }
                        }
                        else if (matType == blendSurfaceType)
                        {
                            FillColumn(vlock, (int)xBlock, (int)yBlock, Math.Max(1, (int)height - 2), hp2, hp3, hpTaper, (int)height, matType);
                        }
                        else if (hpPocket < 0.5)
                        {
                            // Below 0.5 the dirt is capped at mudBase + mudAmp; from 0.5 to 0.55
                            // it keeps the full height.
                            height = Math.Min(height, mudBase + mudAmp);
                            FillColumn(vlock, (int)xBlock, (int)yBlock, (int)height, (byte)VoxelType.Dirt);
                        }
                        else
                        {
                            FillColumn(vlock, (int)xBlock, (int)yBlock, (int)height, (byte)VoxelType.Dirt);
                        }


                        //main feild
                    }
                    else if (hpEdge > 0.6f)
                    {
                        // vFeild runs from 0 to 2 across hpEdge 0.6 to 0.8, and height is 18 +
                        // baseAmp, truncated.
                        float vFeild = (hpEdge - 0.6f) * 10f;

                        int mudBase = Math.Max(1, (int)(((hp2 * baseAmpMod * 0.75f) + (hpMod * baseAmpMod * 0.5f)) * vFeild));

                        height = (int)(baseAmpBase + baseAmp);

                        //mud generation functions
                        if (hpPocket > 0.5f)
                        {
                            // A layered Stone, Air, Dirt column is chosen when the gap above
                            // mudBase exceeds sediment.
                            if ((height - mudBase) > sediment)
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, (int)sediment - 2, hp2, hp3, hpTaper, (int)sediment, (height - mudBase), height, (byte)VoxelType.Stone, (byte)VoxelType.Air, (byte)VoxelType.Dirt);
                            }
                            else if (height < sediment)
                            {
                                if (matType == blendSurfaceType)
                                {
                                    FillColumn(vlock, (int)xBlock, (int)yBlock, Math.Max(1, (int)sediment - 2), hp2, hp3, hpTaper, (int)sediment, matType);
                                }
                                else
                                {
                                    FillColumn(vlock, (int)xBlock, (int)yBlock, (int)sediment, (byte)VoxelType.Stone);
                                }

                            }
                            else
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, height, (byte)VoxelType.Dirt);
                            }
                        }
                        else
                        {
                            // The dirt is capped six above mudBase, and the sediment surface is
                            // used when the cap is not higher.
                            height = Math.Min(height, mudBase + 6);
                            if (height <= sediment)
                            {
                                if (matType == blendSurfaceType)
                                {
                                    FillColumn(vlock, (int)xBlock, (int)yBlock, Math.Max(1, (int)sediment - 2), hp2, hp3, hpTaper, (int)sediment, matType);
                                }
                                else
                                {
                                    FillColumn(vlock, (int)xBlock, (int)yBlock, (int)sediment, (byte)VoxelType.Stone);
                                }

                            }
                            else
                            {
                                FillColumn(vlock, (int)xBlock, (int)yBlock, height, (byte)VoxelType.Dirt);

                            }
                        }


                        //main lowbase
                    }
                    else
                    {
                        // Low base, hpEdge 0.5 to 0.6: a sediment column in the blend material
                        // when that was chosen, and in stone otherwise.
                        height = (int)sediment;
                        if (matType == blendSurfaceType)
                        {
                            FillColumn(vlock, (int)xBlock, (int)yBlock, Math.Max(1, height - 2), hp2, hp3, hpTaper, height, matType);
                        }
                        else
                        {
                            FillColumn(vlock, (int)xBlock, (int)yBlock, height, (byte)VoxelType.Stone);
                        }
                    }
                    // Uses height as last set in the chosen branch, with world coordinates.
                    if (height > 2)
                    {
                        DistributeOre(vlock, height, (int)(xBlock + srcX), (int)(yBlock + srcZ));
                    }
                }
            }
            // Carved after all columns and before the light pass, so that pass sees the carved
            // openings.
            CarveCave(vlock, Cave_baseHeight, Cave_maxHeight, Cave_Seed, Cave_Freq, Cave_radius, Cave_height, Cave_light1, Cave_light2, Cave_pinch);
            CarveCave(vlock, CaveDeep_baseHeight, CaveDeep_maxHeight, CaveDeep_Seed, CaveDeep_Freq, CaveDeep_radius, CaveDeep_height, CaveDeep_light1, CaveDeep_light2, CaveDeep_pinch);
            // i2 is z * 16 + x, and levels 1 and 2 sit 256 and 512 further on; i2 = 37 is x = 5, z
            // = 2.
            for (int i2 = 0; i2 < 256; i2++)
            {
                if (voxelArray[i2 + 256] == 0 && voxelArray[i2 + 512] == 0)
                {
                    VoxLight lightSource;
                    VoxLight.GetVoxLight(VoxelType.Rock_Gem_07_Deep_Red, out lightSource, new Vector3i(i2 & 0xf, 1, i2 >> 4));
                    vlock.SetLightSource_PreWorldCoord(lightSource);
                    voxelArray[i2 + 256] = (byte)VoxelType.Rock_Gem_07_Deep_Red;
                }
            }
        }

        /// <summary>
        /// Level L of column (x, z) is at L * 256 + z * 16 + x. Level 0 is Bedrock, level 1 always
        /// takes baseType even when h is below 1, levels 2 to h take baseType, and the levels
        /// above, up to 127, are Air. For x 3, z 2 and h 4 the writes fall at 35, 291 and 547 to
        /// 1059, with Air from 1315.
        /// </summary>
        protected void FillColumn(VLockData vlock, int x, int z, int h, byte baseType)
        {
            int i = z * 16 + x;


            byte[] voxelArray = vlock.VoxelData;
            vlock.HeightMap[i] = (byte)h;
            voxelArray[i] = (byte)VoxelType.Bedrock;
            // Types that give light also register a light source at each level from 1 to h.
            if (VET_TerrainSystem._voxelCodex.IsLight[baseType]) ///// Add Light to Voxel ///////
            {
                voxelArray[i + 256] = baseType; // set base
                VoxLight lightSource;
                VoxLight.GetVoxLight((VoxelType)baseType, out lightSource, new Vector3i(x, 1, z));
                vlock.SetLightSource_PreWorldCoord(lightSource);
                i += 512;

                for (int level = 2; level <= h; level++)
                {
                    voxelArray[i] = baseType;

                    VoxLight.GetVoxLight((VoxelType)baseType, out lightSource, new Vector3i(x, level, z));
                    vlock.SetLightSource_PreWorldCoord(lightSource);

                    i += 256;
                }
                for (int level = h + 1; level < 128; level++)
                {
                    voxelArray[i] = (byte)VoxelType.Air;
                    i += 256;
                }
            }
            else
            {
                voxelArray[i + 256] = baseType; // set base
                i += 512;

                for (int level = 2; level <= h; level++)
                {
                    voxelArray[i] = baseType;
                    i += 256;
                }
                for (int level = h + 1; level < 128; level++)
                {
                    voxelArray[i] = (byte)VoxelType.Air;
                    i += 256;
                }
            }
        }
    }
}
