/*
 * Builds per-layer 64 by 64 ore maps for one biome from a world seed. The constructor allocates
 * ten zeroed layers. Init then walks each layer and each ore in table order and turns the
 * frequency into a cell count. It stamps rectangles of that ore at random spots until the count is
 * spent, wrapping around the edges. One random sequence runs through the whole fill, so the same
 * seed and tables give the same draws in the same order.
 */
using Prilerel.World;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    /// <summary>
    /// OreTypes, DistTypes and the columns of OreFrequency line up by index, nine each, and
    /// OreFrequency needs one row per layer. Init's index math uses the literals 64 and 63, not
    /// LayerX and LayerZ.
    /// </summary>
    public class OreMap
    {
        /// <summary>
        /// How many layers of ore are there
        /// </summary>
        public int Layers;
        /// <summary>
        /// Simple list of the ore layers available
        /// </summary>
        public byte[][] OreLayers;
        /// <summary>
        /// The Layer size of the X axis
        /// </summary>
        public int LayerX = 64;
        /// <summary>
        /// The Layer size of the Z axis
        /// </summary>
        public int LayerZ = 64;

        /// <summary>
        /// List of available ores in the biome
        /// </summary>
        public byte[] OreTypes = {10, 11, 12, 13, 14, 15, 18, 16, 17};
        /// <summary>
        /// Distribution pattern.
        /// </summary>
        protected DistType[] DistTypes = 
                                {
                                    DistType.VEIN_CLUMP, DistType.LONG_VEIN, DistType.LARGE_CLUMP, DistType.VEIN,
                                    DistType.VEIN, DistType.CLUMP, DistType.ISO, DistType.LARGE_CLUMP, DistType.ISO
                                };
        
        /// <summary>
        /// The frequency of the shapes to be spawned
        /// </summary>
        public float[,] OreFrequency = new float[,]
                                    {
                                        {.1f, .03f, .005f, 0f, 0f, 0f, 0f, 0f, 0f},
                                        {.08f, .02f, .01f, 0f, 0f, 0f, 0f, 0f, 0f},
                                        {.06f, .01f, .03f, .005f, 0f, 0f, 0f, 0f, 0f},
                                        {.06f, 0f, .01f,.01f, 0f, 0f, 0f, 0f, 0f},
                                        {.04f, 0f, 0f, .02f, 0f, 0f, 0f, 0f, 0f},
                                        {.02f, 0f, 0f, .01f, 0f, 0f, 0f, 0f, 0f},
                                        {.01f, .00125f, 0f, .00125f, .01f,.01f, 0f, 0f, 0f},
                                        {0f, .00125f, .005f, .00125f, .02f,.03f, .01f, 0f, 0f},
                                        {0f, 0f, .00125f, .005f, .01f, .01f,.01f, .01f, .0025f},
                                        {0f, 0f, 0f, .005f, 0f, 0f, .02f, .005f, .005f}
                                    };

        /// <summary>
        /// Distribution type
        /// </summary>
        protected enum DistType { VEIN_CLUMP, LONG_VEIN, LARGE_CLUMP, VEIN, CLUMP, ISO };


        #region Methods
        public OreMap()
        {
            // Must match OreFrequency's ten rows. Field initializers run first, so each layer gets
            // LayerX times LayerZ, 4096 bytes, all 0 until Init writes ore.
            Layers = 10;
            OreLayers = new byte[Layers][];
            for (int l = 0; l < Layers; ++l)
            {
                OreLayers[l] = new byte[LayerX * LayerZ];
            }
        }

        /// <summary>
        /// Init writes over existing cells without clearing them, so a second call on the same map
        /// keeps any earlier cells the new fill does not reach.
        /// </summary>
        public void Init(int worldSeed)
        {
            int wX = 0, wZ = 0;

            // rnd carries on across all layers and ores, so changing one frequency shifts every
            // placement after it.
            uint rnd = (uint)worldSeed;
            for (int l = 0; l < Layers; ++l)
            {
                for (int o = 0; o < OreTypes.Length; ++o)
                {
                    // The cell count is truncated: .1 gives 409.6, so 409 cells, and .00125 gives
                    // 5. A zero frequency draws no random numbers at all.
                    int amount = (int)(OreFrequency[l, o] * 64 * 64);
                    while (amount != 0)
                    {
                        //Get pos
                        //X
                        rnd = CellNoise.lcgRandom(rnd);
                        // Maps the draw to 0..63 by rounding; the ends, 0 and 63, each get half
                        // the chance of a middle value.
                        int posX = (int)(63 * (rnd / (float)uint.MaxValue) + .5f);
                        //Z
                         rnd = CellNoise.lcgRandom(rnd);
                        int posZ = (int)(63 * (rnd / (float)uint.MaxValue) + .5f);

                        // wX and wZ are half-widths, giving a shape of 2wX+1 by 2wZ+1 cells; the
                        // low bit of a fresh draw decides whether its long side runs along X or
                        // along Z.
                        switch (DistTypes[o])
                        {
                            case DistType.VEIN_CLUMP:
                                rnd = CellNoise.lcgRandom(rnd);
                                if ((rnd & 1) == 1)
                                {
                                    wX = 2;
                                    wZ = 6;
                                }
                                else
                                {
                                    wX = 6;
                                    wZ = 2;
                                }
                                break;

                            case DistType.LONG_VEIN:
                                rnd = CellNoise.lcgRandom(rnd);
                                if ((rnd & 1) == 1)
                                {
                                    wX = 0;
                                    wZ = 5;
                                }
                                else
                                {
                                    wX = 5;
                                    wZ = 0;
                                }
                                break;

                            case DistType.LARGE_CLUMP:
                                rnd = CellNoise.lcgRandom(rnd);
                                if ((rnd & 1) == 1)
                                {
                                    wX = 1;
                                    wZ = 2;
                                }
                                else
                                {
                                    wX = 2;
                                    wZ = 1;
                                }
                                break;

                            case DistType.VEIN:
                                rnd = CellNoise.lcgRandom(rnd);
                                if ((rnd & 1) == 1)
                                {
                                    wX = 0;
                                    wZ = 3;
                                }
                                else
                                {
                                    wX = 3;
                                    wZ = 0;
                                }
                                break;

                            case DistType.ISO:
                                // ISO takes no new draw; it reuses the low bit of the number that
                                // gave posZ.
                                if ((rnd & 1) == 1)
                                {
                                    wX = 0;
                                    wZ = 1;
                                }
                                else
                                {
                                    wX = 1;
                                    wZ = 0;
                                }
                                break;
                        }

                        // Cells are filled row by row, and the count drops for each cell written,
                        // even over a cell that already holds ore, so the last shape may be
                        // partial. For example, 409 cells of VEIN_CLUMP at 5 by 13, 65 cells each,
                        // make six full shapes and 19 cells of a seventh.
                        for (int z = -wZ; z <= wZ; ++z)
                        {
                            if (amount == 0) break;
                            for (int x = -wX; x <= wX; ++x)
                            {
                                if (amount == 0) break;
                                // Adding 64 before the modulo wraps in both directions: posX 62
                                // with x 3 lands on 1, and posX 0 with x -3 lands on 61. Ores
                                // later in the table overwrite earlier ones in the same cell.
                                OreLayers[l][(((((posZ + z) + 64) % 64)) * 64) + (((((posX + x) + 64) % 64)))] = OreTypes[o];
                                amount--;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
