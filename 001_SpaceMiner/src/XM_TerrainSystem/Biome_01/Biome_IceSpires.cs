/*
 * Generates the ice-spire biome for one 16 by 16 block of columns. Each column samples five
 * simplex noise fields at its wrapped world position. A large-scale mask then chooses between tall
 * spires (mask above 0.7) and lower ground with layered fills, and the column is written through
 * FillColumn before ore is distributed. A blend weight interpolated from the four corner values
 * pulls heights toward 64 plus a small noise amount. After all columns are done, two CarveCave
 * passes cut the normal and deep cave layers.
 */
using System;
using Microsoft.Xna.Framework;
using ZalbeTo;
using Prilerel.World;
using Prilerel.Primitive;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    class Biome_IceSpires : Biome
    {
        public const float MinBiomeHeight = 5f;
        public const float MaxBiomeHeight = 110f;

        public override VoxelType SurfaceType { get { return VoxelType.WhiteRock; } }

        public Biome_IceSpires(OreMap oreMap, RockMap rockMap)
            : base("IceSpires", "1.0", oreMap, rockMap, MinBiomeHeight, MaxBiomeHeight)
        {
            // Light voxel types used by the two CarveCave passes; the deep pair also supplies
            // lights placed between fill layers.
            this.Cave_light1 = VoxelType.MoonbaseCorridorLight1;
            this.Cave_light2 = VoxelType.MoonbaseConnector;

            this.CaveDeep_light1 = VoxelType.CrystalNestRed;
            this.CaveDeep_light2 = VoxelType.MoonbaseConnector;
        }

        public static void GenerateUnderGroundAir(int height, out int baseSpot, out int rareAirHeight, float smoothstep)
        {
            // Sets both outputs to 0 whatever the inputs are.
            baseSpot = 0;
            rareAirHeight = 0;
        }

        public override void GenerateBiomeTerrain(VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType)
        {
            byte[] localVoxelData = vlock.VoxelData;
            // Wraps the vlock coordinate every 16000 vlocks, then scales to voxels at 16 per
            // vlock: VLockX 16001 gives 16.
            float vWorldX = vlock.VLockX % 16000 * 16;
            float vWorldZ = vlock.VLockZ % 16000 * 16;

            float heightRange = this._maxHeight - this._baseHeight;

            int count = 0;

            for (float z = 0; z < 16f; z++)
            {
                // Bilinear blend of the corner weights, with 0.0625 as 1/16. The left edge runs
                // from ul to ll with z, the right edge from ur to lr, and x interpolates between
                // them. With ul = ll = 0, ur = lr = 1 and x = 8, smoothstep is 0.5.
                float rColLeft = ul + (ll - ul) * z * 0.0625f;
                float rColRight = ur + (lr - ur) * z * 0.0625f;
                for (float x = 0; x < 16f; x++)
                {
                    float smoothstep = rColLeft + (rColRight - rColLeft) * x * 0.0625f;


                    // Samples the same position at five frequencies, the highest (0.1) for
                    // surfacenoise and the lowest (0.0075) for the mask.
                    float surfacenoise = PerlinSimplexNoise.noise((vWorldX + x) * .1f, (vWorldZ + z) * .1f);  // get noise value at x,y position
                    float randomnoise = PerlinSimplexNoise.noise((vWorldX + x) * .02f, (vWorldZ + z) * .02f);        // get noise value at x,y position
                    float airnoise = PerlinSimplexNoise.noise((vWorldX + x) * .015f, (vWorldZ + z) * .015f);
                    float bigmasknoise = PerlinSimplexNoise.noise((vWorldX + x) * .0075f, (vWorldZ + z) * .0075f);        // get noise value at x,y position
                    float spirenoise = PerlinSimplexNoise.noise((vWorldX + x) * .03f, (vWorldZ + z) * .03f);        // get noise value at x,y position

                    int colBaseheight;

                    if (bigmasknoise > 0.70f)
                    {
                        
                        // A weighted 0.5/0.35/0.15 mix, scaled by how far the mask exceeds 0.7 and
                        // shifted by 0.5. Mix 0.6 at mask 0.9 gives 0.5 + 2.5*0.6*0.2 = 0.8, and
                        // results above 1 are capped.
                        float heightPercentage = (0.5f * spirenoise) + (0.35f * randomnoise) + (0.15f * surfacenoise);
                        heightPercentage = 0.5f + 2.5f * heightPercentage * (bigmasknoise - 0.7f);
                        if (heightPercentage > 1f)
                        {
                            heightPercentage = 1f;
                        }

                        colBaseheight = (int)(this._baseHeight + (heightPercentage * heightRange));

                        if (smoothstep != 0f)
                        {
                            // The extra height is the square of a small noise mix times 80: air
                            // 0.5 and spire 0.5 give 0.165, which squared is 0.0272, about 2.2
                            // after scaling.
                            float rareAirHeight = airnoise * 0.22f + spirenoise * .11f;
                            rareAirHeight = rareAirHeight * rareAirHeight * 2f * 40f;
                            float lerp = (this._baseHeight + (heightPercentage * heightRange));
    
                            // Linear blend: smoothstep 0 keeps the spire height, and 1 gives
                            // exactly 64 plus rareAirHeight.
                            lerp = lerp + ((64f + rareAirHeight - lerp) * smoothstep);      // 64 is oxygen floor

                            colBaseheight = (int)lerp;

                            this.FillColumn(vlock, (int)x, (int)z, colBaseheight, surfacenoise, randomnoise, airnoise);
                            
                        }
                        else if ((surfacenoise + randomnoise) > 1.0f)
                        {
                            // Unblended spires whose two finer noises sum above 1 are filled to
                            // colBaseheight - 2, with colBaseheight and 1 passed as extra
                            // arguments.
                            this.FillColumn(vlock, (int)x, (int)z, colBaseheight - 2, surfacenoise, randomnoise, airnoise, colBaseheight, 1);
                        }
                        else
                        {
                            this.FillColumn(vlock, (int)x, (int)z, colBaseheight, surfacenoise, randomnoise, airnoise);
                        }
                    }
                    else
                    {
                        // Outside spires the height follows the mask: mask 0.35 gives 0.25 of
                        // heightRange.
                        float heightPercentage = (1f / 1.4f) * (bigmasknoise);

                        colBaseheight = (int)(this._baseHeight + (heightPercentage * heightRange));

                        // cf sets an upper level from 0.4 to 0.5 of heightRange as the mask goes
                        // from 0 to 0.7. holeheight below 0.15, with no blending, selects the
                        // first branch below.
                        float cf = 0.4f + 1f / 7f * bigmasknoise;
                        float holeheight = bigmasknoise - 0.01f + surfacenoise * 0.2f;

                        if (holeheight < 0.15f && smoothstep == 0f)
                        {
                            // lf adds (0.7 - mask)/14 to the column fraction; the column is filled
                            // with num from lf and 104 as extra arguments.
                            float lf = heightPercentage + (0.7f - bigmasknoise) * (1f / 14f);
                            int num = (int)(this._baseHeight + lf * heightRange);
                            this.FillColumn(vlock, (int)x, (int)z, colBaseheight, surfacenoise, randomnoise, airnoise, num, 104);
                        }
                        else
                        {
                            int num = (int)(this._baseHeight + (cf * heightRange));
                            byte blendBottom = 1;

                            // Near full blend the bottom voxel takes blendSurfaceType: always
                            // above 0.95, and above 0.75 when surfacenoise*0.2 is under the
                            // excess. At 0.85, any surfacenoise below 0.5 qualifies.
                            if (smoothstep != 0f)
                            {
                                if (smoothstep > 0.95f)
                                {
                                    blendBottom = blendSurfaceType;
                                }
                                else if (smoothstep > 0.75f && surfacenoise * 0.2f < (smoothstep - 0.75f))
                                {
                                    blendBottom = blendSurfaceType;
                                }

                                float rareAirHeight = airnoise * 0.22f + spirenoise * .11f;
                                rareAirHeight = rareAirHeight * rareAirHeight * 2f * 40f;
                                float lerp = (this._baseHeight + (cf * heightRange));

                                lerp = lerp + ((64f + rareAirHeight - lerp) * smoothstep);      // 64 is oxygen floor

                                num = (int)lerp;
                            }
                            // Only num above colBaseheight leads to the layered fills below;
                            // otherwise a plain column is filled.
                            if (num > colBaseheight)
                            {
                                float lf = heightPercentage + (0.7f - bigmasknoise) * (1f / 14f);
                                // hf shrinks with the blend weight, so at smoothstep 1 the value
                                // _baseHeight + hf*heightRange is just _baseHeight.
                                float hf = (0.4f - (1f / 14f) * bigmasknoise - surfacenoise * 0.1f) * (1 - smoothstep);
                                int num2 = (int)(this._baseHeight + lf * heightRange);
                                if (num2 > colBaseheight)
                                {
                                        
                                    int num3 = Math.Max(num2, (int)(this._baseHeight + hf * heightRange));
                                    if (num3 > num2)
                                    {
                                        this.FillColumn(vlock, (int)x, (int)z, colBaseheight, surfacenoise, randomnoise, airnoise, num2, num3, num, 104, 0, 1);
                                        // Crater cell noise at frequency 0.05, with 321 as third
                                        // argument, decides where light voxels are placed starting
                                        // at num2.
                                        float cave = CellNoise.CellNoise2DFuncCraterFast2((vWorldX + x) * .05f, (vWorldZ + z) * .05f, 321);
                                        if (cave < 0.05f)
                                        {
                                            VoxelType lightsource = this.Cave_light1;
                                            // The light type depends on surfacenoise: above 0.75
                                            // CaveDeep_light2, above 0.5 CaveDeep_light1,
                                            // otherwise Cave_light1.
                                            if (surfacenoise > 0.75f)
                                                lightsource = this.CaveDeep_light2;
                                            else if (surfacenoise > 0.5f)
                                                lightsource = this.CaveDeep_light1;
                                            // Places voxels upward from num2, raising cave by 0.04
                                            // each step: a cave value of 0.02 places one light,
                                            // and 0.005 places two.
                                            while (cave < 0.05f)
                                            {
                                                // The index is x + 16*z + 256*y, so each y layer
                                                // holds 256 voxels.
                                                localVoxelData[(int)x + ((int)z << 4) + (num2 << 8)] = (byte)lightsource;
                                                VoxLight vl;
                                                VoxLight.GetVoxLight(lightsource, out vl, new Vector3i((int)x, num2, (int)z));
                                                // Each placed light is also registered as a light
                                                // source, in local coordinates.
                                                vlock.SetLightSource_PreWorldCoord(vl);
                                                cave += 0.04f;
                                                num2++;
                                            }
                                        }
                                    }
                                    else if (num > num2)
                                    {
                                        this.FillColumn(vlock, (int)x, (int)z, colBaseheight, surfacenoise, randomnoise, airnoise, num2, num, 104, 1);
                                    }
                                    else
                                    {
                                        this.FillColumn(vlock, (int)x, (int)z, colBaseheight, surfacenoise, randomnoise, airnoise, num, 1);
                                    }
                                }
                                else
                                {
                                    int num3 = Math.Max(colBaseheight, (int)(this._baseHeight + hf * heightRange));
                                    if (num3 > colBaseheight)
                                    {
                                        this.FillColumn(vlock, (int)x, (int)z, colBaseheight, surfacenoise, randomnoise, airnoise, num3, num, 0, 1);
                                    }
                                    else
                                    {
                                        this.FillColumn(vlock, (int)x, (int)z, colBaseheight - 1, surfacenoise, randomnoise, airnoise, num, 1);
                                    }
                                }
                            }
                            else
                            {
                                this.FillColumn(vlock, (int)x, (int)z, colBaseheight, surfacenoise, randomnoise, airnoise);
                            }
                            if (smoothstep != 0f && blendBottom != 1)
                            {
                                // count equals x + 16*z, the same column offset as above, so this
                                // writes blendBottom at height num.
                                int blendLoc = count + (num << 8);
                                vlock.VoxelData[blendLoc] = blendBottom;
                            }
                        }
                    }

                    // Ore is distributed from the column height at the column's world coordinates.
                    this.DistributeOre(vlock, (int)colBaseheight, ((int)vWorldX + (int)x), ((int)vWorldZ + (int)z));
                    count++;
                }
            }
            // Caves are carved after every column is filled, first the normal layer, then the deep
            // one.
            this.CarveCave(vlock, Cave_baseHeight, Cave_maxHeight, Cave_Seed, Cave_Freq, Cave_radius, Cave_height, Cave_light1, Cave_light2, Cave_pinch);
            this.CarveCave(vlock, CaveDeep_baseHeight, CaveDeep_maxHeight, CaveDeep_Seed, CaveDeep_Freq, CaveDeep_radius, CaveDeep_height, CaveDeep_light1, CaveDeep_light2, CaveDeep_pinch);
        }

    }

}
