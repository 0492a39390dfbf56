/*
 * Builds a 16×17×16 grid of rock-type bytes from a world seed. Every cell starts as one of two
 * base rocks. Three passes of seeded blobs then overwrite cells with Hvar, Gran and Diab in that
 * order, so a later pass wins wherever blobs overlap. One LCG seed chain runs through all the
 * passes, and each draw feeds the next, so adding, removing or reordering a draw changes every
 * blob placed after it.
 */
using System;
using System.Linq;
using AiLab.Primitive;
using Prilerel.World;


namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    public class RockMap
    {
        /// <summary>
        /// Number of layers along y; with 16×16 cells per layer the array holds 17 × 256 = 4352
        /// bytes.
        /// </summary>
        public const int HALF_CHUNKS_HIGH = 17;
        public const int HALF_CHUNKS_WIDE = 16;
        /// <summary>
        /// Flat grid indexed as y * 256 + z * 16 + x, one RockType byte per cell; the highest index
        /// written is 16 * 256 + 15 * 16 + 15 = 4351.
        /// </summary>
        public byte[] RockLayers;

        public RockMap()
        {
            RockLayers = new byte[HALF_CHUNKS_HIGH * HALF_CHUNKS_WIDE * HALF_CHUNKS_WIDE];
        }

        public void Init(int worldSeed)
        {
            // The first 512 cells are the two bottom layers (y = 0 and 1, 256 cells each), which
            // start as Hvar; every layer above starts as Cobble.
            for (int x = 0; x < 512; x++)
            {
                RockLayers[x] = (byte)RockType.Hvar;
            }
            for (int x = 512; x < HALF_CHUNKS_HIGH * HALF_CHUNKS_WIDE * HALF_CHUNKS_WIDE; x++)
            {
                RockLayers[x] = (byte)RockType.Cobble;
            }


            uint seed = (uint)worldSeed;

            seed = CellNoise.lcgRandom(seed);
            // seed % 5 gives 0..4, so there are 5 to 9 Hvar blobs.
            int hvarBlobs = 5 + (int)(seed % 5);
            for (int i = 0; i < hvarBlobs; i++)
            {
                seed = CellNoise.lcgRandom(seed);
                int x = (int)(seed % HALF_CHUNKS_WIDE);
                seed = CellNoise.lcgRandom(seed);
                int y = 0;
                // depthChance is 0..15 and comes from the same draw that then picks y: values
                // 14–15 put the blob at y 12–15, values 11–13 at y 8–11, and anything lower at y
                // 4–7.
                int depthChance = (int)(seed % HALF_CHUNKS_WIDE);
                if (depthChance >= (HALF_CHUNKS_WIDE - 2))
                    y = 12 + (int)(seed % 4);
                else if (depthChance >= (HALF_CHUNKS_WIDE - 5))
                    y = 8 + (int)(seed % 4);
                else if (depthChance >= (HALF_CHUNKS_WIDE - 9))
                    y = 4 + (int)(seed % 4);
                else
                    y = 4 + (int)(seed % 4);
                seed = CellNoise.lcgRandom(seed);
                int z = (int)(seed % HALF_CHUNKS_WIDE);
                for (int yi = -2; yi <= 2; yi++)
                {
                    for (int xi = -1; xi <= 1; xi++)
                    {
                        for (int zi = -1; zi <= 1; zi++)
                        {
                            // Keeps a plus-shaped horizontal cross section (the centre and its
                            // four neighbours), repeated over five layers from y-2 to y+2.
                            if (zi * zi + xi * xi <= 1)
                            {
                                // y is clamped to 0..16, the top layer, so blobs reaching past the
                                // bottom or top pile into the end layers. x and z wrap modulo 16
                                // instead, e.g. x = 15 with offset +1 lands on 0.
                                int yy = Math.Max(0,Math.Min( HALF_CHUNKS_WIDE,y + yi));
                                int xx = (x + zi + HALF_CHUNKS_WIDE) % HALF_CHUNKS_WIDE;
                                int zz = (z + xi + HALF_CHUNKS_WIDE) % HALF_CHUNKS_WIDE;
                                byte a = (byte)RockType.Hvar;
                                this.RockLayers[yy * HALF_CHUNKS_WIDE * HALF_CHUNKS_WIDE + zz * HALF_CHUNKS_WIDE + xx] = a;
                            }
                        }
                    }
                }
            }
            seed = CellNoise.lcgRandom(seed);
            // Places 10 to 29 Gran blobs. Each is a sphere of radius 2 (squared offset at most 4)
            // centred at any of the 17 layers, with the same y clamping and x/z wrapping.
            int granBlobs = 10 + (int)(seed % 20);
            for (int i = 0; i < granBlobs; i++)
            {
                seed = CellNoise.lcgRandom(seed);
                int x = (int)(seed % HALF_CHUNKS_WIDE);
                seed = CellNoise.lcgRandom(seed);
                int y = 0;
                y = (int)(seed % HALF_CHUNKS_HIGH);
                seed = CellNoise.lcgRandom(seed);
                int z = (int)(seed % HALF_CHUNKS_WIDE);
                for (int yi = -2; yi <= 2; yi++)
                {
                    for (int xi = -2; xi <= 2; xi++)
                    {
                        for (int zi = -2; zi <= 2; zi++)
                        {
                            if (zi * zi + xi * xi + yi*yi <= 4)
                            {
                                int yy = Math.Max(0,Math.Min(HALF_CHUNKS_WIDE, y + yi));
                                int xx = (x + zi + HALF_CHUNKS_WIDE) % HALF_CHUNKS_WIDE;
                                int zz = (z + xi + HALF_CHUNKS_WIDE) % HALF_CHUNKS_WIDE;
                                byte a = (byte)RockType.Gran;
                                this.RockLayers[yy * HALF_CHUNKS_WIDE * HALF_CHUNKS_WIDE + zz * HALF_CHUNKS_WIDE + xx] = a;
                            }
                        }
                    }
                }
            }
            seed = CellNoise.lcgRandom(seed);
            // Places 20 to 59 Diab columns. Each is 11 cells tall at a single x,z, clamped at the
            // bottom and top layers. x and z are already in 0..15, so they need no wrapping.
            int diabBlobs = 20 + (int)(seed % 40);
            for (int i = 0; i < diabBlobs; i++)
            {
                seed = CellNoise.lcgRandom(seed);
                int x = (int)(seed % HALF_CHUNKS_WIDE);
                seed = CellNoise.lcgRandom(seed);
                int y = 0;
                y = (int)(seed % HALF_CHUNKS_HIGH);
                seed = CellNoise.lcgRandom(seed);
                int z = (int)(seed % HALF_CHUNKS_WIDE);
                for (int yi = -5; yi <= 5; yi++)
                {
                    int yy = Math.Max(0,Math.Min(HALF_CHUNKS_WIDE, y + yi));   
                    this.RockLayers[yy * HALF_CHUNKS_WIDE * HALF_CHUNKS_WIDE + z * HALF_CHUNKS_WIDE + x] = (byte)RockType.Diab;
                }
            }
        }

        
    }
}
