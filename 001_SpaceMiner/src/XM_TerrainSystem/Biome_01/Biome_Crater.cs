/*
 * Generates one 16 by 16 chunk of crater terrain. For each column it mixes several noise fields
 * into a surface depth and a fill style, then blends toward a neighbouring biome using the four
 * corner weights. It fills the column, distributes ore, and sometimes stacks lights into the
 * surface. After all columns, two cave passes using the inherited settings and one blended pass
 * carve through the result.
 */
using ZalbeTo;
using SpaceMiner.XM_TerrainSystem;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    public class Biome_Crater : Biome
    {
        /// <summary>
        /// Passed to the base constructor, and also scales the raised floor in blended columns; the
        /// lip sits 40 higher, at 80.
        /// </summary>
        public const float CraterFloor = 40f;
        public const float CraterLip = CraterFloor + 40f;

        /// <summary>
        /// Replaces the light types that the normal and deep cave passes in GenerateBiomeTerrain
        /// will use.
        /// </summary>
        public Biome_Crater(OreMap oreMap, RockMap rockMap) : base("Crater", "1.0", oreMap, rockMap, CraterFloor, CraterLip)
        {
            Cave_light1 = VoxelType.Xenium_PowerLight;
            Cave_light2 = VoxelType.Zinc_PowerLight;

            CaveDeep_light1 = VoxelType.Xenium_PowerLight;
            CaveDeep_light2 = VoxelType.Impulse_Light;
        }

        public override VoxelType SurfaceType { get { return VoxelType.Aerogel; } }

        public override void GenerateBiomeTerrain(Prilerel.Primitive.VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType)
        {
            byte[] data = vlock.VoxelData;

            // World position of the chunk's corner: the chunk index reduced modulo 16000 (keeping
            // its sign, as C# % does) and scaled by 16 voxels per chunk.
            float x = ((vlock.VLockX % 16000) * 16);
            float z = ((vlock.VLockZ % 16000) * 16);

            int block;
            byte surfaceType = 1;

            float heightDiff = (_maxHeight - _baseHeight);

            int index = 0;
            for (float i = 0; i < 16; i++)
            {
                // lerp2 and lerp5 interpolate the corner weights down the left and right edges by
                // row i. lerp1 then interpolates across by column j, giving a bilinear blend
                // weight that is 0 wherever all four corners are 0.
                float lerp2 = ul + ((ll - ul) * i * (1f / 16f));
                float lerp5 = ur + ((lr - ur) * i * (1f / 16f));

                for (float j = 0; j < 16; j++)
                {
                    float lerp1 = lerp2 + ((lerp5 - lerp2) * j * (1f / 16f));
                    float noise1 = Prilerel.World.PerlinSimplexNoise.noise(((x + j) * 0.1f), ((z + i) * 0.1f)); //0.1
                    float noise2 = Prilerel.World.PerlinSimplexNoise.noise(((x + j) * 0.02f), ((z + i) * 0.02f)); //0.02
                    float noise3 = Prilerel.World.PerlinSimplexNoise.noise(((x + j) * 0.015f), ((z + i) * 0.015f));
                    float noise4 = Prilerel.World.CellNoise.CellNoise2DFuncCraterFast2((x + j) * 0.004f, (z + i) * 0.004f, 123);

                    float noise5 = Prilerel.World.CellNoise.CellNoise2DFuncCraterFast2((x + j) * 0.025f, (z + i) * 0.025f, 12);


                    // Three squarings raise the mix to the eighth power, so only values near 1
                    // stay high: 0.9 becomes 0.81, then 0.656, then about 0.43. tempNoise2 inverts
                    // this and reaches 0 where noise4 is 1.
                    float tempNoise = noise4 + ((1 - noise4) * ((noise1 * noise4)));
                    tempNoise *= tempNoise;
                    tempNoise *= tempNoise;
                    tempNoise *= tempNoise;
                    float tempNoise2 = 1 - tempNoise;

                    noise5 = 1 - noise5;

                    tempNoise2 = tempNoise2 * (0.9f - (noise2 * 0.15f)) + (noise5 * 0.1f) + (noise2 * 0.15f);

                    // tempHeight is how far below _maxHeight the surface lands, as a share of
                    // heightDiff.
                    float tempHeight = tempNoise2 * heightDiff;



                    // Tunnel noise
                    float tempNoiseTunnel = noise4;
                    // The same eighth-power curve applied to noise4 alone, then inverted. tNoise,
                    // the squared gap between this and the surface fraction, is small where the
                    // two agree.
                    tempNoiseTunnel *= tempNoiseTunnel;
                    tempNoiseTunnel *= tempNoiseTunnel;
                    tempNoiseTunnel *= tempNoiseTunnel;
                    tempNoiseTunnel = 1 - tempNoiseTunnel;


                    // block is the depth handed to FillColumn below the surface: 0 selects the
                    // call without a surface type, and 6 also moves ore distribution down to
                    // _baseHeight.
                    block = 2;

                    float tNoise = tempNoise2 - tempNoiseTunnel;
                    tNoise *= tNoise;
                    surfaceType = (byte)SurfaceType;

                    // Where tNoise is at most 0.075 and noise4 is 0.8 or more, block becomes 0,
                    // but stays 2 once noise4 reaches 0.98. Elsewhere block is 6. It narrows to 3,
                    // with surface type 1 and one voxel lower, where tNoise lies between 0.01 and
                    // 0.035 and noise4 beats a noise1-shifted threshold.
                    if (tNoise <= 0.075f && noise4 >= 0.8f)
                    {
                        if (noise4 < 0.98f)
                            block = 0;
                    }
                    else
                    {
                        block = 6;
                        if (tNoise < 0.035f && tNoise > 0.01f && noise4 > 0.3f + (noise1 * 0.25f))
                        {
                            block = 3;
                            surfaceType = 1;
                            tempHeight -= 1;
                        }
                    }

                    
                    float maxHeight2 = _maxHeight - tempHeight;


                    // Any nonzero blend weight forces block 3. Above 0.95 the surface switches to
                    // blendSurfaceType, and above 0.75 it may switch if noise1 allows. The height
                    // moves toward 64 plus a small noise term by the weight's fraction: 90 with
                    // weight 0.5 becomes 90 + (64 - 90) * 0.5 = 77.
                    if (lerp1 != 0)
                    {
                        block = 3;
                        surfaceType = (byte)SurfaceType;
                        if (lerp1 > 0.95f)
                        {
                            surfaceType = blendSurfaceType;
                        }
                        else if (lerp1 > 0.75f && noise1 * 0.2f < lerp1 - 0.75f)
                        {
                            surfaceType = blendSurfaceType;
                        }

                        float tempNoise3 = Prilerel.World.PerlinSimplexNoise.noise(((x + j) * 0.03f), ((z + i) * 0.03f));
                        float tempNoise4 = (noise3 * 0.22f) + (tempNoise3 * 0.11f);
                        tempNoise4 = (tempNoise4 * tempNoise4) * 2 * CraterFloor;
                        maxHeight2 += ((64 + tempNoise4) - (maxHeight2)) * lerp1;
                    }


                    int maxHeight = (int)maxHeight2;

                    // Block 0 fills up to maxHeight with no surface argument. Any other value
                    // fills to maxHeight minus block, then passes maxHeight and the surface type
                    // for the top.
                    if (block == 0)
                        FillColumn(vlock, (int)j, (int)i, maxHeight, noise1, noise2, noise3);
                    else
                        FillColumn(vlock, (int)j, (int)i, maxHeight - block, noise1, noise2, noise3, maxHeight, surfaceType);
                    if (block == 6)
                        DistributeOre(vlock, (int)_baseHeight, (int)(x + j), (int)(z + i));
                    else
                        DistributeOre(vlock, maxHeight, (int)(x + j), (int)(z + i));


                    // A second cell sample, with x and z swapped, picks light spots. Each light
                    // raises noise6 by 0.04 until it reaches 0.1: a start of 0.07 places one light
                    // and 0.0 places three, stacked downward from the surface.
                    if (noise5 > 0.4f && noise4 < 0.6f)
                    {
                        float noise6 = Prilerel.World.CellNoise.CellNoise2DFuncCraterFast2((z + i) * 0.025f, (x + j) * 0.025f, 12);
                        if (noise6 < 0.08f)
                        {
                            while (noise6 < 0.1f)
                            {
                                VoxelType vt = VoxelType.Copper_PowerLight;
                                if (noise2 > 0.5f)
                                {
                                    vt = VoxelType.Hydrogen_PowerLight;
                                }
                                // index equals i * 16 + j because it rises once per column with j
                                // innermost, and each height layer spans 256 bytes. This byte is
                                // column (j, i) at maxHeight, and the light source is registered
                                // at the same local coordinate.
                                data[index + (maxHeight * 256)] = (byte)vt;
                                Prilerel.Primitive.VoxLight l;
                                Prilerel.Primitive.VoxLight.GetVoxLight(vt, out l, new Prilerel.Primitive.Vector3i((int)j, maxHeight, (int)i));
                                vlock.SetLightSource_PreWorldCoord(l);
                                maxHeight--;
                                noise6 += 0.04f;
                            }
                        }
                    }
                    index++;
                }
            }
            // The cave passes run after every column is filled, so they cut through the finished
            // terrain. The last pass uses literal settings plus the corner weights.
            CarveCave(vlock, Cave_baseHeight, Cave_maxHeight, Cave_Seed, Cave_Freq, Cave_radius, Cave_height, Cave_light1, Cave_light2, Cave_pinch);
            CarveCave(vlock, CaveDeep_baseHeight, CaveDeep_maxHeight, CaveDeep_Seed, CaveDeep_Freq, CaveDeep_radius, CaveDeep_height, CaveDeep_light1, CaveDeep_light2, CaveDeep_pinch);
            CarveCave_Blended(vlock, 12f, 32f, 7289, 0.008f, 18, 8f, VoxelType.Mercury_Light, VoxelType.Magnesium_PowerLight, ul, ur, ll, lr);
        }

    }
}
