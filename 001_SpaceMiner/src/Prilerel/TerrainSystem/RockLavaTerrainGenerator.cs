/*
 * Fills one 16-by-16-column voxel lock with rock and lava terrain. Generate calls Gen_RockLaya,
 * which first samples cell and simplex noise on a coarse grid every 4 voxels. It then blends biome
 * heights for each column and walks each column from level 126 down to 1, choosing air, mountain
 * rock, surface material or an ore type from interpolated 3D noise and OreLayerCalculator. Its
 * grid buffers are instance fields, so one instance serves one call at a time. Afterwards
 * Gen_AlienStructures builds a fixed structure in two locks near spawn, or may record a mob spawn
 * point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.World;
using Prilerel.TerrainSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner;
using SpaceMiner.GameObjects;
using static SpaceMiner.GameObjects.Player;
using SpaceMiner.XM_TerrainSystem;
using Prilerel.GameObjects;
using Prilerel.ParticleSystems;
using ZalbeTo;



namespace Prilerel.TerrainSystem
{
    // Rock / Lava
    class RockLavaTerrainGenerator : TerrainGenerator
    {
        
        #region Fields
        // Cave systems;
        private const float caveStart = 0.05f;

        // noise scaling factors for zooming in and out of same noise
        const int zoom1 = 4;
        /// <summary>
        /// zoom1Dec is the reciprocal of zoom1, so with zoom1 = 4 it holds 0.25.
        /// </summary>
        const double zoom1Dec = (double)1 / (double)zoom1;
        const int zoom2 = 2;
        const int zoom4 = 4;
        const int zoom6 = 6;
        const int zoom5 = 5;

        // Base Terrain Constants affecting overall terrain Height
        int commonAmp = 64;
        /// <summary>
        /// Per-column height candidates on a 5-by-5 grid of noise samples spaced 4 voxels apart,
        /// indexed j + k * 5. Five samples per axis cover offsets 0 to 16, so the last row and
        /// column fall on the same noise positions as the first samples of the neighbouring lock.
        /// </summary>
        double[] terrainAmp1 = new double[25];
        double[] terrainAmp2 = new double[25];
        double[] terrainAmp3 = new double[25];

        // Caves/Mountains/Flat
        const int chunksSquared = 33;
        /// <summary>
        /// chunkSizeSquared (5) is the number of samples along x and z, and it enters the 3D index
        /// as y * 25. chunksSquared (33) equals the number of vertical samples taken at 4-voxel
        /// steps from level 0 to 128.
        /// </summary>
        const int chunkSizeSquared = 5;
        /// <summary>
        /// 3D noise volumes of 5 x 5 x 33 = 825 samples, indexed x + z * 5 + y * 25 (j + k * 5 + p
        /// * 25 when filled). surfaceLong2DArr drives carving and mountain shape, and its bottom
        /// layer also feeds three height candidates. surface1Arr to surface4Arr are the four fields
        /// handed to OreLayerCalculator.
        /// </summary>
        double[] surfaceLong2DArr = new double[825];
        double[] surface1Arr = new double[825];
        double[] surface2Arr = new double[825];
        double[] surface3Arr = new double[825];
        double[] surface4Arr = new double[825];

        // Vertical scaling
        double[] scaleMul2DArr = new double[25];
        
        // Space Crater Noise
        double[] spaceCrater2DArr = new double[25];
        /// <summary>
        /// 2D per-sample values kept for interpolation. spaceFlat2DArr is a fourth height
        /// candidate. crater2DArr and flat2DArr hold the X component of the crater and flat cell
        /// noise. spaceCrater2DArr and scaleMul2DArr hold low-frequency simplex noise that picks
        /// the biome blend and the flattening mode.
        /// </summary>
        double[] spaceFlat2DArr = new double[25];
        double[] crater2DArr = new double[25];
        double[] flat2DArr = new double[25];

        /// <summary>
        /// Single-element buffer passed by ref to every CellNoise call here and in Gen_FlatValue,
        /// so all of those calls share it.
        /// </summary>
        float[] controlPointHeight = new float[1];
        /// <summary>
        /// Lookup tables of the parabolic bump computed by Sin with radius 20, 25 and 30. Entry 128
        /// + i holds 1 - i*i/(r*r) for |i| &lt; r and 0 beyond, for i from -128 to 128.
        /// OreLayerCalculator reads entry 128 + y - k to get a depth band centred on level k.
        /// </summary>
        double[] Sin20 = new double[257];
        double[] Sin25 = new double[257];
        double[] Sin30 = new double[257];
        #endregion

        /// <summary>
        /// Face selector for Gen_Squares; only TopFace and BottomFace give it a position and a
        /// normal.
        /// </summary>
        public enum CubeFace
        {
            TopFace = 0,
            BottomFace,
            SideFace1,
            SideFace2,
            SideFace3,
            SideFace4
        }

        // Constructor
        public RockLavaTerrainGenerator()
        {
            // Fills all 257 slots of each table once per instance. Example: Sin20[128 + 10] = 1 -
            // 100/400 = 0.75, and Sin20[128 + 20] = 0 because a distance equal to the radius
            // already yields 0.
            for (int i = -128; i <= 128; i += 1)
            {
                Sin20[(int)(128 + i)] = Sin(i, 20, 0, 1);
                Sin25[(int)(128 + i)] = Sin(i, 25, 0, 1);
                Sin30[(int)(128 + i)] = Sin(i, 30, 0, 1);
            }
        }
        /// <summary>
        /// Entry point for one lock. It passes zero for all four cave levels, so in Gen_RockLaya
        /// the interpolated lava weight is 0 in every column, the lava-pool noise is skipped, and
        /// column heights come only from the biome blend.
        /// </summary>
        public override void Generate(VLockData vlock, List<Vector3i> mobSpawnPoints)
        {
            Gen_RockLaya(vlock, mobSpawnPoints, 0, 0, 0, 0);
        }

        /// <summary>
        /// Builds the whole lock in three stages. First it samples coarse noise into the field
        /// arrays. Then, for each of the 256 columns, it interpolates those samples into a surface
        /// height and walks down the column choosing a voxel per level. Last it adds a structure or
        /// a mob spawn point. The four cave levels act as corner weights that are bilinearly
        /// interpolated across the lock: at weight 1 a column takes the lava-pool height, at 0 the
        /// biome height.
        /// </summary>
        public void Gen_RockLaya(VLockData vlockData, List<Vector3i> mobSpawnPoints, float caveLevelMin1, float caveLevelMax1, float caveLevelMin2, float caveLevelMax2)
        {
            // Noise origins in voxel units: seed is the lock x times 16 plus the world seed, and
            // seed2 is the lock z times 16 with no world seed. Neighbouring locks differ by
            // exactly 16, the lock width, so sample positions continue across lock borders.
            uint seed = (uint)vlockData.VLockX * 16 + GlobalHelpers.WorldSeed;
            uint seed2 = (uint)vlockData.VLockZ * 16;

            // Signed copies of the origins. In the sampling loop noisePosZ is built from x_OVER
            // and noisePosX from z_OVER. Gen_FlatValue, Gen_StoneStreet and the Res_SPAWN helpers
            // receive x_OVER with x2 and z_OVER with z2.
            int x_OVER = (int)seed;
            int z_OVER = (int)seed2;

            // For 3D Noise, much more effecient than world space
            float seedZ = (vlockData.VLockX % 16000) * 16;
            // Lava-pool noise origin. Each lock coordinate is reduced modulo 16000 before scaling
            // by 16, so this pattern repeats every 16000 locks. seedZ is taken from VLockX and
            // seedX from VLockZ.
            float seedX = (vlockData.VLockZ % 16000) * 16;


            // Pointer to an internal array;
            byte[] voxelTypeData = vlockData.VoxelData;

            // SpaceMiner check for alien structures
            SpaceMiner.XM_TerrainSystem.StructureType sType = SpaceMiner.XM_TerrainSystem.StructureType.None;
            // Receives the surface level of one marker column during the column walk: (7, 7) for
            // BotTower1, (8, 8) for CrashSite. The structure builders use it as their base height.
            // It stays 0 when no structure is chosen.
            int sY = 0;
            // Cleared by the first Gen_StoneStreet call, so each lock gets at most one of those
            // formations per generation.
            bool hasStone = true;
            // Structure choice depends only on lock position relative to GlobalHelpers.Spawn. The
            // lock 3 steps up in x and 3 down in z gets BotTower1, and the spawn lock itself gets
            // CrashSite. The two positions differ, so at most one applies.
            if (vlockData.VLockX == (GlobalHelpers.Spawn + 3) && vlockData.VLockZ == (GlobalHelpers.Spawn - 3) )
            {
                sType = SpaceMiner.XM_TerrainSystem.StructureType.BotTower1;
            }
            // CrashSite also turns off all three cave filters and the erosion filter in the column
            // walk, so its terrain stays solid up to the blended surface.
            if (vlockData.VLockX == (GlobalHelpers.Spawn) && vlockData.VLockZ == (GlobalHelpers.Spawn))
            {
                sType = SpaceMiner.XM_TerrainSystem.StructureType.CrashSite;
            }

            // Init the Base Arrays

            #region Terrain Arrays

            Array.Clear(terrainAmp1, 0, 25);
            // The buffers are instance fields shared by every call on this generator. After
            // clearing, the sampling loop writes all 25 or 825 slots of each buffer before any
            // slot is read.
            Array.Clear(terrainAmp2, 0, 25);
            Array.Clear(terrainAmp3, 0, 25);
            Array.Clear(spaceFlat2DArr, 0, 25);
            Array.Clear(crater2DArr, 0, 25);
            Array.Clear(flat2DArr, 0, 25);
            Array.Clear(spaceCrater2DArr, 0, 25);
            Array.Clear(scaleMul2DArr, 0, 25);
            Array.Clear(surfaceLong2DArr, 0, 825);
            Array.Clear(surface1Arr, 0, 825);
            Array.Clear(surface2Arr, 0, 825);
            Array.Clear(surface3Arr, 0, 825);
            Array.Clear(surface4Arr, 0, 825);
            #endregion Init Arrays

            #region Noise Values
            // Terrain Height
            for (int j = 0; j <= 4; j += 1)
            {
                // Samples are 4 voxels apart. j and k run from 0 to 4, so positions span the lock
                // plus one step into the next lock. Example: lock x 2 with world seed 0 gives
                // x_OVER 32 and samples at 32, 36, 40, 44 and 48.
                uint noisePosZ = (uint)(x_OVER + (j * 4));
                for (int k = 0; k <= 4; k += 1)
                {
                    uint noisePosX = (uint)(z_OVER + (k * 4));

                    // Three cell-noise fields at different scales and seeds, of which only the X
                    // components are used. CellTerrainNoise at 1/200 feeds terrainAmp1. crater at
                    // 1/100 feeds terrainAmp1 and crater2DArr. flat at 1/40 feeds terrainAmp1,
                    // spaceFlat2DArr and flat2DArr.
                    Vector4 CellTerrainNoise = CellNoise.CellNoise2DFunc(new Vector2((float)noisePosZ / 200f, (float)noisePosX / 200f), 123, ref controlPointHeight, 2);
                    Vector4 crater = CellNoise.CellNoise2DFuncCrater(new Vector2((float)noisePosZ / 100f, (float)noisePosX / 100f), 12, ref controlPointHeight, 2);
                    Vector4 flat = CellNoise.CellNoise2DFuncCrater(new Vector2((float)noisePosZ / 40f, (float)noisePosX / 40f), 1234, ref controlPointHeight, 1);
                    // 33 vertical samples at p * 4, from level 0 to 128. A trilinear lookup at
                    // level 126 (cell 31) can therefore still read the layer above it (layer 32).
                    for (int p = 0; p <= 32; p++)
                    {
                        uint noisePosY = (uint)(p * 4);
                        // Four octaves for surfaceLong2DArr. The first is stretched far more
                        // horizontally than vertically (0.001 against 0.02), and the last samples
                        // at the raw coordinates.
                        double surface1 = PerlinSimplexNoise.noise((float)noisePosZ * .001f, (float)noisePosY * .02f, (float)noisePosX * .001f);
                        double surface2 = PerlinSimplexNoise.noise((float)noisePosZ * .025f, (float)noisePosY * .025f, (float)noisePosX * .025f);
                        double surface3 = PerlinSimplexNoise.noise((float)noisePosZ * .05f, (float)noisePosY * .05f, (float)noisePosX * .05f);
                        double surface4 = PerlinSimplexNoise.noise((float)noisePosZ * 1f, (float)noisePosY * 1f, (float)noisePosX * 1f);
                        int ar = j + k * 5 + p * 5 * 5;
                        // Weighted sum with weights 0.1, 0.3, 0.3 and 0.1 (total 0.8), so for
                        // noise within -1 to 1 the result stays within -0.8 to 0.8.
                        surfaceLong2DArr[ar] = surface1 * 0.1 + surface2 * 0.3 + surface3 * 0.3 + surface4 * 0.1;
                        // Ore fields. They share a horizontal scale of 0.6 (0.5 for the fourth)
                        // and a vertical scale of 1. Their noisePosZ is shifted by 0, +10, -200
                        // and -100 so the four fields differ at the same point. OreLayerCalculator
                        // compares each field against ±0.6 and against narrow bands.
                        surface1Arr[ar] = PerlinSimplexNoise.noise((float)(noisePosZ) * 0.6f, (float)noisePosY * 1f, (float)noisePosX * 0.6f);
                        surface2Arr[ar] = PerlinSimplexNoise.noise((float)(noisePosZ + 10) * 0.6f, (float)noisePosY * 1f, (float)noisePosX * 0.6f);
                        surface3Arr[ar] = PerlinSimplexNoise.noise((float)(noisePosZ - 200) * 0.6f, (float)noisePosY * 1f, (float)noisePosX * 0.6f);
                        surface4Arr[ar] = PerlinSimplexNoise.noise((float)(noisePosZ - 100) * 0.5f, (float)noisePosY * 1f, (float)noisePosX * 0.5f);
                    }

                    // Terrain Amp 1 - Base Height of Terrain
                    terrainAmp1[j + k * 5] = (double)commonAmp + (5d - (1 - CellTerrainNoise.X) * 15 - (1 - crater.X * 10)) - ((1 - flat.X) * 5);
                    // Terrain Amp 2 - Cave Level
                    terrainAmp2[j + k * 5] = (double)commonAmp + 5 + (surfaceLong2DArr[j + k * 5] * 30);
                    // terrainAmp1 above depends on the three cell noises. With all three X values
                    // at 1 it is 64 + (5 - 0 - (1 - 10)) - 0 = 78; with all at 0 it is 64 + (5 -
                    // 15 - 1) - 5 = 48. terrainAmp2 is 69 plus 30 times index j + k * 5 of
                    // surfaceLong2DArr, which is the p = 0 layer. spaceFlat2DArr here reads the
                    // same layer: 64 plus 5 times that value plus (1 - flat.X) * 20.
                    spaceFlat2DArr[j + k * 5] = (double)commonAmp + (surfaceLong2DArr[j + k * 5] * 5 + ((1 - flat.X) * 20));
                    // Terrain Amp3 - Height concerns for entire terrain
                    double heightAmpNoise = 0;
                    // heightSurface is mapped onto a plateau: 0 up to 0.5, rising linearly to 1 by
                    // 0.6, flat at 1 until 0.7, falling to 0 by 0.8, and 0 beyond. Example: 0.55
                    // gives (0.55 - 0.5) * 10 = 0.5, and 0.75 gives 1 - 0.5 = 0.5.
                    double heightSurface = PerlinSimplexNoise.noise((float)(noisePosZ) * .01f, (float)(noisePosX) * .01f);
                    if (heightSurface > .8) heightAmpNoise = 0;
                    else if (heightSurface > .7) heightAmpNoise = 1 - (heightSurface - .7) * 10;
                    else if (heightSurface > .6) heightAmpNoise = 1;
                    else if (heightSurface > .5) heightAmpNoise = (heightSurface - .5) * 10;
                    else heightAmpNoise = 0;
                    // terrainAmp3 drops from 79 to 64 as the plateau value goes from 0 to 1, plus
                    // 5 times the bottom layer of surfaceLong2DArr.
                    terrainAmp3[j + k * 5] = (double)commonAmp + 15 - heightAmpNoise * 15 + surfaceLong2DArr[j + k * 5] * 5;
                    // Very low frequency field (0.0003). It becomes mountainHeightBlob, which
                    // decides how the height candidates are blended in each column.
                    spaceCrater2DArr[j + k * 5] = PerlinSimplexNoise.noise((float)noisePosZ * 0.0003f, (float)noisePosX * 0.0003f);
                    // Becomes heightMultipler, which Gen_FlatValue uses to choose between no
                    // flattening and one of two cell-noise scales.
                    scaleMul2DArr[j + k * 5] = PerlinSimplexNoise.noise((float)noisePosZ * 0.005f, (float)noisePosX * 0.005f);
                    crater2DArr[j + k * 5] = crater.X;
                    flat2DArr[j + k * 5] = flat.X;
                }

            }
            #endregion Noise Values

            // Fills entries 0 to 255 with Bedrock. Under the index layout (y * 16 + z) * 16 + x
            // these form level 0, which the column walk never writes because it stops at level 1.
            int i3 = 0;
            while (i3 < 256)
            {
                voxelTypeData[i3++] = (byte)(VoxelType.Bedrock);
            }
            // Give the crashlab some space to spawn
            bool spawnChecker = (vlockData.VLockZ >= (GlobalHelpers.Spawn - 1) && vlockData.VLockZ <= (GlobalHelpers.Spawn + 1)
               && vlockData.VLockX >= (GlobalHelpers.Spawn - 1) && vlockData.VLockX <= (GlobalHelpers.Spawn + 1));

            // Offset in voxels of this lock's origin from the spawn centre, which is the spawn
            // lock origin plus 8. Adding z2 or x2 gives each column's offset for the spawn
            // clearing below.
            float spawnVecZ = (vlockData.VLockZ * 16) - ((GlobalHelpers.Spawn * 16) + 8);
            float spawnVecX = (vlockData.VLockX * 16) - ((GlobalHelpers.Spawn * 16) + 8);

            for (int x2 = 0; x2 < 16; x2 += 1)
            {
                // Grid cell of the column (x2 / 4) and its position inside that cell, sampled at
                // voxel centres: ((x2 & 3) + 0.5) / 4 gives 0.125, 0.375, 0.625 or 0.875. Example:
                // x2 = 6 lies in cell 1 with adjXC 0.625, so the sample at x = 8 weighs 0.625 and
                // the sample at x = 4 weighs 0.375.
                int chunkAndCoordX = x2 >> 2;
                
                double adjXC2 = (x2 & 3) + .5d;
                double adjXC = .25d * adjXC2;
                double adjXCRev = (double)1 - adjXC;
                for (int z2 = 0; z2 < 16; z2++)
                {
                    // Bilinear interpolation of the four cave levels. Each pair is first blended
                    // along z2 (z2 / 16), then the two results are blended along x2. With all four
                    // levels at 0, as Generate passes them, noiseForCavesFlat is 0 everywhere.
                    float caveFaultNoise2 = caveLevelMax1 + ((caveLevelMax2 - caveLevelMax1) * z2 * 0.0625F);
                    
                    float noiseForCaves = caveLevelMin1 + ((caveLevelMin2 - caveLevelMin1) * z2 * 0.0625F);
                    float noiseForCavesFlat = noiseForCaves + (caveFaultNoise2 - noiseForCaves) * x2 * 0.0625F;
                    

                    float lavaPoolAmp = 0.0F;               
                    // The lava-pool height is only computed where it has weight. At weight 0,
                    // lavaPoolAmp stays 0 and is multiplied by 0 below.
                    if (noiseForCavesFlat != 0f)
                    {
                        float instanceNoise = PerlinSimplexNoise.noise((float)(seedZ + x2) * 0.015f, (float)(seedX + z2) * 0.015f);
                        float instanceNoise2 = PerlinSimplexNoise.noise((float)(seedZ + x2) * 0.03f, (float)(seedX + z2) * 0.03f);
                        float instanceNoise3 = instanceNoise * 0.22f + instanceNoise2 * 0.11f;
                        // Squares the combined noise and scales it by 80, so the added height is
                        // never negative. Example: both noises at 0.5 give 0.165, squared
                        // 0.027225, times 80 about 2.18, so lavaPoolAmp is about 66.18.
                        instanceNoise3 *= instanceNoise3 * 2 * 40.0f;

                        lavaPoolAmp = commonAmp + instanceNoise3;
                    }
                    // Same cell and fraction split for z2, giving the row weights adjZC and
                    // adjZCRev.
                    int chunkAndCoordZ = z2 >> 2;
                    double adjZC2 = (z2 & 3) + .5d;
                    double adjZC = .25d * adjZC2;
                    double adjZCRev = (double)1 - adjZC;

                    // Indices of the four surrounding 2D samples: outerChunk at the lower x and z,
                    // chunk1 one step in x, chunk0 one step in z, chunk2 one step in both. Each
                    // block below first blends along x at both z rows, then along z.
                    int outerChunk = chunkAndCoordX + chunkAndCoordZ * 5;
                    int chunk0 = outerChunk + 5;
                    int chunk1 = outerChunk + 1;    
                    int chunk2 = outerChunk + 5 + 1;
                    #region LazyMath
                    double adjXCToVal0 = adjXCRev * spaceCrater2DArr[outerChunk] + adjXC * spaceCrater2DArr[chunk1];
                    double adjXCToVal1 = adjXCRev * spaceCrater2DArr[chunk0] + adjXC * spaceCrater2DArr[chunk2];
                    // mountainHeightBlob is the interpolated spaceCrater2DArr value; it selects
                    // the biome weights further down.
                    double mountainHeightBlob = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;

                    adjXCToVal0 = adjXCRev * crater2DArr[outerChunk] + adjXC * crater2DArr[chunk1];
                    adjXCToVal1 = adjXCRev * crater2DArr[chunk0] + adjXC * crater2DArr[chunk2];
                    // craterVal and flatVal steer the mountain rock and the surface material.
                    // heightMultipler only feeds Gen_FlatValue.
                    double craterVal = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;

                    adjXCToVal0 = adjXCRev * scaleMul2DArr[outerChunk] + adjXC * scaleMul2DArr[chunk1];
                    adjXCToVal1 = adjXCRev * scaleMul2DArr[chunk0] + adjXC * scaleMul2DArr[chunk2];
                    double heightMultipler = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;

                    adjXCToVal0 = adjXCRev * flat2DArr[outerChunk] + adjXC * flat2DArr[chunk1];
                    adjXCToVal1 = adjXCRev * flat2DArr[chunk0] + adjXC * flat2DArr[chunk2];
                    double flatVal = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;

                    // Terrain Amp 1
                    adjXCToVal0 = adjXCRev * terrainAmp1[outerChunk] + adjXC * terrainAmp1[chunk1];
                    // Each of the four height candidates is interpolated the same way. They are
                    // combined only after the biome weights are known.
                    adjXCToVal1 = adjXCRev * terrainAmp1[chunk0] + adjXC * terrainAmp1[chunk2];
                    double terrainAmp1Val = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                    // Terrain Amp 2
                    adjXCToVal0 = adjXCRev * terrainAmp2[outerChunk] + adjXC * terrainAmp2[chunk1];
                    adjXCToVal1 = adjXCRev * terrainAmp2[chunk0] + adjXC * terrainAmp2[chunk2];
                    double terrainAmp2Val = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                    // Terrain Amp 3
                    adjXCToVal0 = adjXCRev * terrainAmp3[outerChunk] + adjXC * terrainAmp3[chunk1];
                    adjXCToVal1 = adjXCRev * terrainAmp3[chunk0] + adjXC * terrainAmp3[chunk2];
                    double terrainAmp3Val = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                    // space Flat value
                    adjXCToVal0 = adjXCRev * spaceFlat2DArr[outerChunk] + adjXC * spaceFlat2DArr[chunk1];
                    adjXCToVal1 = adjXCRev * spaceFlat2DArr[chunk0] + adjXC * spaceFlat2DArr[chunk2];
                    double flatMountain2DVal = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                    #endregion                        
                    
                    // crashBeltRemove defaults to 1, which blocks Gen_StoneStreet because that
                    // needs a value below 0.005. Only the nine centre columns (x2 and z2 from 7 to
                    // 9) can lower it. This keeps the ±6 offsets of the stone formation inside the
                    // lock's 0 to 15 range.
                    float crashBeltRemove = 1.0f;
                    if (x2 > 6 && x2 < 10 && z2 > 6 && z2 < 10)
                    {
                        // Gen_FlatValue gets the voxel position and heightMultipler; for
                        // heightMultipler below 0.33 it always returns 1.
                        crashBeltRemove = Gen_FlatValue(x_OVER + x2, z_OVER + z2, heightMultipler);
                    }

                    // FROM SPAWN

                    double spawnLakeFlag = 0;
                    // Only the 3-by-3 locks around spawn take this path, and nothing is lost by
                    // that. A lock two steps away begins 24 voxels from the spawn centre, where
                    // the flag below is already 0.
                    if (spawnChecker)
                    {
                        float xerp = (spawnVecZ + z2);
                        float zerp = (spawnVecX + x2);
                        // Squared horizontal distance of this column from the spawn centre. Within
                        // 8 voxels the flag is 1. From 8 to 24 it falls as 1 - (d² - 64) / 514: d
                        // = 16 gives 1 - 192/514, about 0.63, and d² just under 576 gives about
                        // 0.004. Beyond 24 it stays 0.
                        float xxzz = (xerp*xerp) + (zerp*zerp);
                        if (xxzz < 8.0F * 8.0F)
                        {
                            spawnLakeFlag = 1;
                        }
                        else if (xxzz < 24 * 24) 
                        {
                            spawnLakeFlag = 1.0D - (xxzz - 8.0F * 8.0F) / 514D;
                        }
                        // Near spawn the stone formation is always suppressed, whatever value the
                        // centre-column test produced.
                        crashBeltRemove = 1.0f;
                    }
                    

                    // Biome weights from mountainHeightBlob; in every band they sum to 1. Below
                    // 0.2 only terrainPartial applies. From 0.2 to 0.3 partial fades into factor1,
                    // then factor1 alone up to 0.45. From 0.45 to 0.55 factor1 fades into factor3,
                    // then factor3 alone up to 0.7. From 0.7 to 0.8 factor3 fades into factor2,
                    // and factor2 alone beyond. Example: 0.25 gives partial 0.5 and factor1 0.5.
                    float terrainFactor1 = 0.0f;
                    float terrainFactor2 = 0.0f;
                    float terrainFactor3 = 0.0f;
                    float terrainPartial = 0.0f;
                    if (mountainHeightBlob < .2)
                    {
                        terrainPartial = 1;
                    }
                    else if (mountainHeightBlob < .3)
                    {
                        terrainPartial = 1 - (float)((mountainHeightBlob - .2) * 10);
                        terrainFactor1 = (float)((mountainHeightBlob - .2) * 10);
                    }
                    else if (mountainHeightBlob < .45)
                    {
                        terrainFactor1 = 1;
                    }
                    else if (mountainHeightBlob < .55)
                    {
                        terrainFactor3 = (float)((mountainHeightBlob - .45) * 10);
                        terrainFactor1 = 1 - (float)((mountainHeightBlob - .45) * 10);
                    }
                    else if (mountainHeightBlob < .7)
                    {
                        terrainFactor3 = 1;
                    }
                    else if (mountainHeightBlob < .8)
                    {
                        terrainFactor2 = (float)((mountainHeightBlob - .7) * 10);
                        terrainFactor3 = 1 - (float)((mountainHeightBlob - .7) * 10);
                    }
                    else
                    {
                        terrainFactor2 = 1;
                    }
                    int terrainHeight;
                    
                    // The weights pair factor1 with terrainAmp1, factor2 with terrainAmp2,
                    // terrainPartial with terrainAmp3, and factor3 with the spaceFlat2DArr value.
                    double terrainBasePerLocationHeightAKA5 = terrainFactor1 * terrainAmp1Val + terrainFactor2 * terrainAmp2Val + terrainAmp3Val * terrainPartial + flatMountain2DVal * terrainFactor3;
                    // Lava blend: at weight 1 the column takes lavaPoolAmp, at 0 it keeps the
                    // biome height.
                    terrainBasePerLocationHeightAKA5 = lavaPoolAmp * noiseForCavesFlat + (1.0f - noiseForCavesFlat) * terrainBasePerLocationHeightAKA5;
                    // Spawn blend towards a fixed height of 55, then truncated to int. Example:
                    // base 70 with flag 0.63 gives 0.37 * 70 + 0.63 * 55 = 60.55, so terrainHeight
                    // is 60.
                    terrainHeight = (int)((1.0D - spawnLakeFlag) * terrainBasePerLocationHeightAKA5 + spawnLakeFlag * 55);

                    // surfaceFlag stays true until a surface voxel is chosen in this column. y
                    // counts the voxels placed by the surface branch and the final else, so y == 1
                    // picks out the single layer right under the surface.
                    bool surfaceFlag = true;
                    int y = 0;

                    // Walks down from 126 to 1, so the first level that survives the air tests
                    // becomes the surface. This loop never writes level 127, and level 0 keeps its
                    // bedrock.
                    for (int yLevel = 126; yLevel >= 1; yLevel--)
                    {
                        int chunkAndCoordY = yLevel >> 2;
                        // Vertical cell and fraction, as for x and z. Example: level 126 is in
                        // cell 31 with adjYC (2 + 0.5) / 4 = 0.625.
                        double adjYC2 = (yLevel & 3) + .5d;
                        double adjYC = 0.25d * adjYC2;
                        double adjYCRev = 1d - adjYC;

                        // 3D indices of the eight samples around the voxel. outerChunkRev1 is x +
                        // y * 25 + z * 5 at the lower corner; +5 steps in z, +25 steps in y, +1
                        // steps in x, and c is the far corner at +31.
                        int outerChunkRev1 = chunkAndCoordX + chunkAndCoordY * chunkSizeSquared * 5 + chunkAndCoordZ * 5;
                        int outerChunkRev2 = outerChunkRev1 + 5;
                        int outerChunkRev3 = outerChunkRev1 + 25;
                        int outerChunkRev4 = outerChunkRev1 + 5 + 25;
                        int integarForChunk0p125 = outerChunkRev1 + 1;
                        int integarForChunk0p5 = outerChunkRev1 + 5 + 1;
                        int integarForChunk0p625 = outerChunkRev1 + 25 + 1;
                        int c = outerChunkRev1 + 25 + 5 + 1;
                        adjXCToVal0 = adjXCRev * surfaceLong2DArr[outerChunkRev3] + adjXC * surfaceLong2DArr[integarForChunk0p625];
                        adjXCToVal1 = adjXCRev * surfaceLong2DArr[outerChunkRev4] + adjXC * surfaceLong2DArr[c];
                        double adjZCUpper = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                        adjXCToVal0 = adjXCRev * surfaceLong2DArr[outerChunkRev1] + adjXC * surfaceLong2DArr[integarForChunk0p125];
                        adjXCToVal1 = adjXCRev * surfaceLong2DArr[outerChunkRev2] + adjXC * surfaceLong2DArr[integarForChunk0p5];
                        double adjZCLower = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                        // d is the trilinear value of surfaceLong2DArr at this voxel: the upper
                        // and lower layers are each blended in x and z, then mixed by adjYC. d
                        // drives the mountain shape, the cave and erosion filters, and the ore
                        // tests.
                        double d = adjYC * adjZCUpper + adjYCRev * adjZCLower;

                        VoxelType voxelType;
                        // Mountain branch. It applies only in columns with some factor1 weight and
                        // only more than 20 levels above the blended surface. Levels from
                        // terrainHeight + 1 to terrainHeight + 20 fall through to the plain air
                        // branch. Voxels placed here touch neither surfaceFlag nor y.
                        if (yLevel > terrainHeight + 20 && terrainFactor1 > 0d)
                        {
                            // minmountainHeight is terrainHeight + 60, capped at 110. Below it, d4
                            // is 1 / (1 + gap / 5)²: 10 levels below gives 1 / 3² ≈ 0.11, and 39
                            // below gives 1 / 8.8² ≈ 0.013.
                            double minmountainHeight = Math.Min(110, terrainHeight + 60);
                            double d4 = 0;
                            if (yLevel > minmountainHeight)
                            {
                                // Above minmountainHeight, d4 falls linearly by 0.2 per level; 2
                                // levels above gives 1 - 2/5 = 0.6.
                                d4 = 1.0D - ((double)yLevel - minmountainHeight) / 5D;
                            }
                            else
                            {
                                d4 = 1.0d / Math.Pow(1 + ((minmountainHeight - yLevel) / 5), 2);
                                d4 = Math.Min(d4, 1);
                            }

                            double mountains = (1 - craterVal) * d4 * terrainFactor1 * d;

                            // Mountain rock needs mountains above 0.01 and a level below
                            // minmountainHeight + 6 + |6d|. With d = 0.5 that ceiling is 9 levels
                            // above minmountainHeight.
                            if (yLevel < minmountainHeight + 6d + Math.Abs(d * 6D) && mountains > .01)
                            {
                                if (d <= .4d && d >= -.4d)
                                {
                                    // Layering by height relative to minmountainHeight: more than
                                    // 3 above is Slate, 1 to 3 above is Sand. The level itself and
                                    // the one below are Aluminium where craterVal is under 0.03.
                                    // Anything deeper goes to the ore calculator.
                                    if (yLevel > minmountainHeight + 3)
                                    {
                                        voxelType = VoxelType.Slate;
                                    }
                                    else if (yLevel > minmountainHeight)
                                    {
                                        voxelType = VoxelType.Sand;
                                    }
                                    else if (yLevel >= minmountainHeight - 1 && craterVal < .03)
                                    {
                                        voxelType = VoxelType.Aluminium;
                                    }
                                    else   // Craggy Peaks
                                    {
                                        // Same trilinear lookup as for d, applied to the four ore
                                        // fields with the eight indices already computed for this
                                        // voxel.
                                        adjXCToVal0 = adjXCRev * surface1Arr[outerChunkRev3] + adjXC * surface1Arr[integarForChunk0p625];
                                        adjXCToVal1 = adjXCRev * surface1Arr[outerChunkRev4] + adjXC * surface1Arr[c];
                                        adjZCUpper = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                        adjXCToVal0 = adjXCRev * surface1Arr[outerChunkRev1] + adjXC * surface1Arr[integarForChunk0p125];
                                        adjXCToVal1 = adjXCRev * surface1Arr[outerChunkRev2] + adjXC * surface1Arr[integarForChunk0p5];
                                        adjZCLower = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                        double surface1 = adjYC * adjZCUpper + adjYCRev * adjZCLower;

                                        adjXCToVal0 = adjXCRev * surface2Arr[outerChunkRev3] + adjXC * surface2Arr[integarForChunk0p625];
                                        adjXCToVal1 = adjXCRev * surface2Arr[outerChunkRev4] + adjXC * surface2Arr[c];
                                        adjZCUpper = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                        adjXCToVal0 = adjXCRev * surface2Arr[outerChunkRev1] + adjXC * surface2Arr[integarForChunk0p125];
                                        adjXCToVal1 = adjXCRev * surface2Arr[outerChunkRev2] + adjXC * surface2Arr[integarForChunk0p5];
                                        adjZCLower = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                        double surface2 = adjYC * adjZCUpper + adjYCRev * adjZCLower;

                                        adjXCToVal0 = adjXCRev * surface3Arr[outerChunkRev3] + adjXC * surface3Arr[integarForChunk0p625];
                                        adjXCToVal1 = adjXCRev * surface3Arr[outerChunkRev4] + adjXC * surface3Arr[c];
                                        adjZCUpper = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                        adjXCToVal0 = adjXCRev * surface3Arr[outerChunkRev1] + adjXC * surface3Arr[integarForChunk0p125];
                                        adjXCToVal1 = adjXCRev * surface3Arr[outerChunkRev2] + adjXC * surface3Arr[integarForChunk0p5];
                                        adjZCLower = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                        double surface3 = adjYC * adjZCUpper + adjYCRev * adjZCLower;

                                        adjXCToVal0 = adjXCRev * surface4Arr[outerChunkRev3] + adjXC * surface4Arr[integarForChunk0p625];
                                        adjXCToVal1 = adjXCRev * surface4Arr[outerChunkRev4] + adjXC * surface4Arr[c];
                                        adjZCUpper = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                        adjXCToVal0 = adjXCRev * surface4Arr[outerChunkRev1] + adjXC * surface4Arr[integarForChunk0p125];
                                        adjXCToVal1 = adjXCRev * surface4Arr[outerChunkRev2] + adjXC * surface4Arr[integarForChunk0p5];
                                        adjZCLower = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                        double surface4 = adjYC * adjZCUpper + adjYCRev * adjZCLower;

                                        // d is passed as vPur, so the value that shapes the
                                        // terrain also places iron and granite.
                                        voxelType = OreLayerCalculator(surface1, surface2, surface3, surface4, d, yLevel);
                                    }
                                }
                                else  // air pockets
                                {
                                    voxelType = VoxelType.Aether;
                                }
                            }
                            else
                            {
                                voxelType = VoxelType.Aether;
                            }
                        }
                        else if (yLevel > terrainHeight)
                        {
                            // Everything above terrainHeight that the mountain branch did not take
                            // becomes air.
                            voxelType = VoxelType.Aether;                        
                        }
                        else if (d + (yLevel / 128f) < -.2 && d + (yLevel / 128f) > -.5
                             && sType != StructureType.CrashSite) // Cave Filter 1 && 2
                        {
                            // Cave filters 1 and 2 carve where d + yLevel/128 lies between -0.5
                            // and -0.2. At level 1 that needs d between about -0.51 and -0.21; at
                            // level 64 it needs d between -1.0 and -0.7. These tests run before
                            // the surface branch, so a carved level pushes the surface of the
                            // column further down.
                            voxelType = VoxelType.Aether;
                        }
                        else if (d < -.25 && d > -.4 && sType != StructureType.CrashSite) // Cave Filter 3
                        {
                            // Cave filter 3 carves a fixed band of d, whatever the level.
                            voxelType = VoxelType.Aether;
                        }
                        // ErosionFilter
                        else if (d > 0.4d && yLevel > (double)(commonAmp) - d * 5D && sType != StructureType.CrashSite)
                        {
                            // Erosion removes voxels with d above 0.4 that lie above 64 - 5d; for
                            // d = 0.6 that means above level 61.
                            voxelType = VoxelType.Aether;
                        }
                        else if (surfaceFlag)
                        {
                            // Records the surface level of the structure's marker column, which
                            // the structure builders use as their base height.
                            if (sType == StructureType.BotTower1 && z2 == 7 && x2 == 7)
                            {
                                sY = yLevel;
                            }
                            else if (sType == StructureType.CrashSite && z2 == 8d && x2 == 8d)
                            {
                                sY = yLevel;
                            }
                            // Only a lock without a structure can receive the stone formation, and
                            // only once, tracked by hasStone. It must be in a centre column whose
                            // flattening value is under 0.005 and whose factor1 weight is
                            // positive. The formation writes straight into the voxel array before
                            // the walk reaches those cells.
                            switch (sType) 
                            { 
                                case StructureType.BotTower1:
                                    break; 
                                case StructureType.CrashSite:
                                    break; 
                                default:
                                    if (hasStone == true && crashBeltRemove < .005f && terrainFactor1 > 0)
                                    {
                                        hasStone = false;
                                        Gen_StoneStreet(x2, yLevel, z2, vlockData, x_OVER, z_OVER);
                                    } break;
                            }
                            // Runs at the surface of column (8, 8) in the spawn lock while
                            // GlobalHelpers.SpawnHeight is still 0.
                            // Gen_SpawnHeightSetPointParticle sets it to this level + 3, which is
                            // never 0, so later generations of the lock skip this call.
                            if (vlockData.VLockX == GlobalHelpers.Spawn && vlockData.VLockZ == GlobalHelpers.Spawn
                                    && GlobalHelpers.SpawnHeight == 0 && x2 == 8d && z2 == 8d)
                            {
                                Gen_SpawnHeightSetPointParticle(yLevel);
                            }
                            //spawn
                            if (vlockData.VLockX == GlobalHelpers.Spawn &&
                                vlockData.VLockZ == GlobalHelpers.Spawn && spawnLakeFlag == 1)
                            {
                                // The spawn lock's own surface within 8 voxels of the spawn centre
                                // becomes Ether, on ground already flattened to 55.
                                voxelType = VoxelType.Ether;
                            }
                            // Sunkenlake
                            else if (terrainPartial > 0.6 && yLevel < commonAmp + (d * 3) )
                            {
                                // Surface material is chosen in order, and the first match wins. A
                                // sunken lake gives Stone where terrainPartial is above 0.6 and
                                // the level is below 64 + 3d. Next come the two checks for flatVal
                                // at or below about 0.1, each using craterVal above 0.9 to pick
                                // one of two types. Otherwise the level decides: Stone above 76 +
                                // 4d, Dirt above 69, and Slate below that.
                                voxelType = VoxelType.Stone;
                            }
                            // cold volcanic
                            else if (flatVal <= .10000000149011612D && terrainFactor1 > .5)
                            {
                                if (craterVal > .9)
                                {
                                    voxelType = VoxelType.Lead; // Syzygenic Blue Stone
                                }
                                else
                                {
                                    voxelType = VoxelType.Stardust; // From Dissolved Star 
                                }
                            }
                            // Lava Pits
                            else if (flatVal <= .10000000149011612D && terrainFactor3 > .5) 
                            {
                                // Same pair of choices as the previous check, but for columns
                                // weighted mostly towards factor3 instead of factor1.
                                if (craterVal > .9)
                                {
                                    voxelType = VoxelType.Obsidian; //Low Grade Obsidian
                                }
                                else
                                {
                                    voxelType = VoxelType.Crystal; // Crystalized Dirt
                                }
                            }
                            // Common Flats
                            else if (yLevel > commonAmp + 12 + (d * 4))
                            {
                                voxelType = VoxelType.Stone;
                            }
                            else if (yLevel > commonAmp + 5)
                            {
                                voxelType = VoxelType.Dirt;
                            }
                            else
                            {
                                voxelType = VoxelType.Slate;
                            }
                            // Marks the surface as placed; every later solid voxel in this column
                            // goes to the final branch.
                            y++;
                            surfaceFlag = false;
                        }
                        else
                        {
                            // The first solid voxel under the surface (y == 1) is Sand above level
                            // 69 and Mesh at or below it. Deeper voxels use the ore calculator.
                            if ((y < 2))
                            {
                                if (yLevel > commonAmp + 5)
                                {
                                    voxelType = VoxelType.Sand;
                                }
                                else
                                {
                                    voxelType = VoxelType.Mesh;
                                }
                            }
                            else
                            {
                                adjXCToVal0 = adjXCRev * surface1Arr[outerChunkRev3] + adjXC * surface1Arr[integarForChunk0p625];
                                adjXCToVal1 = adjXCRev * surface1Arr[outerChunkRev4] + adjXC * surface1Arr[c];
                                adjZCUpper = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                adjXCToVal0 = adjXCRev * surface1Arr[outerChunkRev1] + adjXC * surface1Arr[integarForChunk0p125];
                                adjXCToVal1 = adjXCRev * surface1Arr[outerChunkRev2] + adjXC * surface1Arr[integarForChunk0p5];
                                adjZCLower = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                double surface1 = adjYC * adjZCUpper + adjYCRev * adjZCLower;

                                adjXCToVal0 = adjXCRev * surface2Arr[outerChunkRev3] + adjXC * surface2Arr[integarForChunk0p625];
                                adjXCToVal1 = adjXCRev * surface2Arr[outerChunkRev4] + adjXC * surface2Arr[c];
                                adjZCUpper = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                adjXCToVal0 = adjXCRev * surface2Arr[outerChunkRev1] + adjXC * surface2Arr[integarForChunk0p125];
                                adjXCToVal1 = adjXCRev * surface2Arr[outerChunkRev2] + adjXC * surface2Arr[integarForChunk0p5];
                                adjZCLower = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                double surface2 = adjYC * adjZCUpper + adjYCRev * adjZCLower;

                                adjXCToVal0 = adjXCRev * surface3Arr[outerChunkRev3] + adjXC * surface3Arr[integarForChunk0p625];
                                adjXCToVal1 = adjXCRev * surface3Arr[outerChunkRev4] + adjXC * surface3Arr[c];
                                adjZCUpper = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                adjXCToVal0 = adjXCRev * surface3Arr[outerChunkRev1] + adjXC * surface3Arr[integarForChunk0p125];
                                adjXCToVal1 = adjXCRev * surface3Arr[outerChunkRev2] + adjXC * surface3Arr[integarForChunk0p5];
                                adjZCLower = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                double surface3 = adjYC * adjZCUpper + adjYCRev * adjZCLower;

                                adjXCToVal0 = adjXCRev * surface4Arr[outerChunkRev3] + adjXC * surface4Arr[integarForChunk0p625];
                                adjXCToVal1 = adjXCRev * surface4Arr[outerChunkRev4] + adjXC * surface4Arr[c];
                                adjZCUpper = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                adjXCToVal0 = adjXCRev * surface4Arr[outerChunkRev1] + adjXC * surface4Arr[integarForChunk0p125];
                                adjXCToVal1 = adjXCRev * surface4Arr[outerChunkRev2] + adjXC * surface4Arr[integarForChunk0p5];
                                adjZCLower = adjZCRev * adjXCToVal0 + adjZC * adjXCToVal1;
                                double surface4 = adjYC * adjZCUpper + adjYCRev * adjZCLower;

                                voxelType = OreLayerCalculator(surface1, surface2, surface3, surface4, d, yLevel);
                            }                           
                            // Counted for ore voxels too; y only needs to tell the layer right
                            // under the surface apart from the rest.
                            y++;
                        }

                        
                        // Index layout used throughout: x varies fastest, then z, then y, with 16
                        // by 16 voxels per level. Example: x2 3, z2 2, yLevel 10 gives (10 * 16 +
                        // 2) * 16 + 3 = 2595.
                        int voxByte = (yLevel * 16 + z2) * 16 + x2;

                        // Only a slot still holding 0 is written. A non-zero byte already there is
                        // kept, such as one that Gen_StoneStreet wrote earlier in this pass into a
                        // cell the walk reaches later.
                        if (voxelTypeData[voxByte] == 0)
                        {
                            voxelTypeData[voxByte] = (byte)voxelType;
                        }
                        VoxLight voxLight;
                        // A light source is registered at the lock-local cell for light-emitting
                        // types, when VoxLight.GetVoxLight reports success.
                        if (VET_TerrainSystem._voxelCodex.IsLight[(int)voxelType] && VoxLight.GetVoxLight(voxelType, out voxLight, new Vector3i(x2, yLevel, z2)))
                        {
                            vlockData.SetLightSource_PreWorldCoord(voxLight);
                        }
                    }
                }
            }

            // Runs after every column is finished, so structures and mob markers overwrite terrain
            // rather than being overwritten by it.
            Gen_AlienStructures(vlockData, sType, sY, mobSpawnPoints);
        }

        /// <summary>
        /// Dispatches on the chosen structure. With no structure it tries a mob spawn point, which
        /// needs a non-null list. CrashSite and BotTower1 build their structure at base height sY.
        /// Other enum values do nothing.
        /// </summary>
        public void Gen_AlienStructures(VLockData vlockData, StructureType structureType, int sY, List<Vector3i> mobSpawnPoints)
        { 
            switch (structureType)
            {
                case StructureType.None:
                    if (mobSpawnPoints == null)
                    {
                        return;
                    }
                    Gen_Mob2(vlockData, mobSpawnPoints);                    
                    break;
                case StructureType.CrashSite:
                    Gen_Structure1(vlockData, sY);
                    break;
                case StructureType.BotTower1:
                    Gen_Structure2(vlockData, sY);
                    break;

            }
        }

        /// <summary>
        /// Publishes the spawn height (surface + 3) to GlobalHelpers. If the player is not loaded
        /// yet, it resets the player controller and places the player at the player's position. The
        /// particle origin then moves to the player's position in both cases.
        /// </summary>
        private void Gen_SpawnHeightSetPointParticle(int heightSet)
        {
            GlobalHelpers.SpawnHeight = (int)heightSet + 3 ;
            GlobalHelpers.SpawnPoint.Y = (int)heightSet + 3;
            GlobalHelpers.SpawnHeightSet = true;
            if (!PlayerOne.IsLoaded)
            {
                PlayerOne.PlayerController.ResetForRespawn(0);
                PlayerOne.PlayerController.SetPositionOnInit(PlayerOne.Position);
            }
            ParticleSystemManager.Manager.ParticleSystemOrigin = PlayerOne.Position;
        }
        /// <summary>
        /// Builds the crash site at base height heightSet using lock-local coordinates. It lays an
        /// 8-by-8 Ether slab (x and z 4 to 11), then single voxels with Aegis lights, then Flow
        /// voxels in the layers above, then three items. checker is read first; it tells whether
        /// this lock already has logged changes, and it is passed to every item placement.
        /// </summary>
        public void Gen_Structure1(VLockData vlockData, int heightSet)
        {
            bool checker = VLockChangeLog.VLockInLog(vlockData);
            for (int x2 = 4; x2 < 12; x2++)
            {
                for (int z2 = 4; z2 < 12; z2++)
                {
                    vlockData.SetVoxel(x2, heightSet, z2, (byte)VoxelType.Ether);
                }
            }
            // Single voxels on the slab level. A later write to the same cell replaces an earlier
            // one, so order matters where positions repeat, as at (6, heightSet, 5).
            vlockData.SetVoxel(2, heightSet, 5, (byte)VoxelType.Glass);
            vlockData.SetVoxel(3, heightSet, 4, (byte)VoxelType.Glass);
            vlockData.SetVoxel(5, heightSet, 4, (byte)VoxelType.Gold);
            vlockData.SetVoxel(5, heightSet, 5, (byte)VoxelType.Glass); 
            //InfoCube
            vlockData.SetVoxel(6, heightSet, 4, (byte)VoxelType.Gold);
            vlockData.SetVoxel(6, heightSet, 5, (byte)VoxelType.Aegis);
            VoxLight voxLight;
            // The Aegis light is fetched for its lock-local cell and registered after the voxel
            // has been set.
            VoxLight.GetVoxLight(VoxelType.Aegis, out voxLight, new Vector3i(6, heightSet, 5));
            vlockData.SetVoxel(6, heightSet, 5, (byte)VoxelType.Aegis);
            vlockData.SetLightSource_PreWorldCoord(voxLight);
            //-
            vlockData.SetVoxel(7, heightSet, 4, (byte)VoxelType.Glass);
            vlockData.SetVoxel(7, heightSet, 5, (byte)VoxelType.Glass);

            vlockData.SetVoxel(2, heightSet + 1, 2, (byte)VoxelType.Ether);
            vlockData.SetVoxel(3, heightSet + 1, 2, (byte)VoxelType.Ether);
            vlockData.SetVoxel(5, heightSet + 1, 2, (byte)VoxelType.Ether);
            vlockData.SetVoxel(2, heightSet + 1, 8, (byte)VoxelType.Ether);
            vlockData.SetVoxel(3, heightSet + 1, 8, (byte)VoxelType.Ether);
            vlockData.SetVoxel(4, heightSet + 1, 8, (byte)VoxelType.Ether);            
            
            // A 5-by-2 patch of FX2 (x 8 to 12, z 4 and 5) replaces part of the Ether slab laid
            // earlier.
            for (int x2 = 8; x2 < 13; x2++)
            {
                for (int z2 = 4; z2 < 6; z2++)
                {
                    vlockData.SetVoxel(x2, heightSet, z2, (byte)VoxelType.FX2);
                }
            }
            vlockData.SetVoxel(8, heightSet, 6, (byte)VoxelType.FX2);
            vlockData.SetVoxel(8, heightSet, 3, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(10, heightSet, 3, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(11, heightSet, 5, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(13, heightSet, 4, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(12, heightSet, 6, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(13, heightSet, 6, (byte)VoxelType.Mesh);
            //LampPost
            vlockData.SetVoxel(9, heightSet, 3, (byte)VoxelType.Aegis);
            // voxLight2 is fetched once for (9, heightSet, 3). Each later lamp only changes its
            // Position before being registered again.
            VoxLight voxLight2;
            VoxLight.GetVoxLight(VoxelType.Aegis, out voxLight2, new Vector3i(9, heightSet, 3));
            vlockData.SetLightSource_PreWorldCoord(voxLight2);
            vlockData.SetVoxel(11, heightSet, 3, (byte)VoxelType.Aegis);
            voxLight2.Position = new Vector3i(11, heightSet, 3);
            vlockData.SetLightSource_PreWorldCoord(voxLight2);
            vlockData.SetVoxel(12, heightSet, 3, (byte)VoxelType.Aegis);
            voxLight2.Position = new Vector3i(12, heightSet, 3);
            vlockData.SetLightSource_PreWorldCoord(voxLight2);
            vlockData.SetVoxel(9, heightSet, 6, (byte)VoxelType.Aegis);
            voxLight2.Position = new Vector3i(9, heightSet, 6);
            vlockData.SetLightSource_PreWorldCoord(voxLight2);
            vlockData.SetVoxel(10, heightSet, 6, (byte)VoxelType.Aegis);
            voxLight2.Position = new Vector3i(10, heightSet, 6);
            vlockData.SetLightSource_PreWorldCoord(voxLight2);
            vlockData.SetVoxel(11, heightSet, 6, (byte)VoxelType.Aegis);
            voxLight2.Position = new Vector3i(11, heightSet, 6);
            vlockData.SetLightSource_PreWorldCoord(voxLight2);

            // AirVent
            vlockData.SetVoxel(8, heightSet + 1, 2, (byte)VoxelType.Flow2);
            // Flow1, Flow2 and Flow3 voxels fill the layers from heightSet + 1 to + 3 along the
            // edges of the FX2 patch; no light sources are attached to them.
            vlockData.SetVoxel(9, heightSet + 1, 2, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(10, heightSet + 1, 2, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(11, heightSet + 1, 2, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(12, heightSet + 1, 2, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(12, heightSet + 2, 2, (byte)VoxelType.Flow1);
            vlockData.SetVoxel(13, heightSet + 2, 3, (byte)VoxelType.Flow1);
            vlockData.SetVoxel(12, heightSet + 3, 3, (byte)VoxelType.Flow1);
            vlockData.SetVoxel(13, heightSet + 3, 4, (byte)VoxelType.Flow1);
            vlockData.SetVoxel(8, heightSet + 2, 2, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(9, heightSet + 2, 2, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(10, heightSet + 2, 2, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(11, heightSet + 2, 2, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(8, heightSet + 3, 3, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(9, heightSet + 3, 3, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(10, heightSet + 3, 3, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(11, heightSet + 3, 3, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(12, heightSet + 3, 4, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(12, heightSet + 3, 5, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(8, heightSet + 3, 6, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(9, heightSet + 3, 6, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(10, heightSet + 3, 6, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(11, heightSet + 3, 6, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(13, heightSet + 2, 5, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(12, heightSet + 2, 6, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(11, heightSet + 2, 7, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(8, heightSet + 2, 7, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(9, heightSet + 2, 7, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(10, heightSet + 2, 7, (byte)VoxelType.Flow3);

            // FX3 BASE
            for (int x2 = 8; x2 < 13; x2++)
            {
                // A 5-by-2 Flow3 layer four levels above the slab, over the FX2 patch.
                for (int z2 = 4; z2 < 6; z2++)
                {
                    vlockData.SetVoxel(x2, heightSet + 4, z2, (byte)VoxelType.Flow3);
                }
            }

            vlockData.SetVoxel(7, heightSet + 3, 5, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(7, heightSet + 2, 6, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(7, heightSet + 1, 6, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(8, heightSet + 1, 7, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(9, heightSet + 1, 7, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(10, heightSet + 1, 7, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(12, heightSet + 1, 8, (byte)VoxelType.Flow2);            
            vlockData.SetVoxel(14, heightSet + 1, 10, (byte)VoxelType.Flow2);
            vlockData.SetVoxel(15, heightSet + 2, 5, (byte)VoxelType.Flow3);
            vlockData.SetVoxel(15, heightSet + 1, 5, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(15, heightSet + 1, 6, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(15, heightSet + 1, 7, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(14, heightSet + 1, 7, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(14, heightSet + 1, 6, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(14, heightSet + 2, 7, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(13, heightSet + 1, 7, (byte)VoxelType.Mesh);
            vlockData.SetVoxel(15, heightSet + 1, 4, (byte)VoxelType.Ether);
            vlockData.SetVoxel(14, heightSet + 1, 4, (byte)VoxelType.Ether);
            vlockData.SetVoxel(14, heightSet + 1, 5, (byte)VoxelType.Ether);
            vlockData.SetVoxel(14, heightSet + 2, 4, (byte)VoxelType.Ether);
            // Two more Aegis lights at heightSet + 2. Each is registered through voxLight, which
            // every GetVoxLight call overwrites.
            vlockData.SetVoxel(14, heightSet + 2, 6, (byte)VoxelType.Aegis);
            VoxLight.GetVoxLight(VoxelType.Aegis, out voxLight, new Vector3i(14, heightSet + 2, 6));
            vlockData.SetLightSource_PreWorldCoord(voxLight);
            vlockData.SetVoxel(14, heightSet + 2, 5, (byte)VoxelType.Ether);
            vlockData.SetVoxel(13, heightSet + 1, 3, (byte)VoxelType.Ether);
            vlockData.SetVoxel(13, heightSet + 3, 5, (byte)VoxelType.Ether);
            vlockData.SetVoxel(13, heightSet + 2, 6, (byte)VoxelType.Ether);
            vlockData.SetVoxel(13, heightSet + 2, 7, (byte)VoxelType.Aegis);
            VoxLight.GetVoxLight(VoxelType.Aegis, out voxLight, new Vector3i(13, heightSet + 2, 7));
            vlockData.SetLightSource_PreWorldCoord(voxLight);
            vlockData.SetVoxel(12, heightSet + 1, 7, (byte)VoxelType.Ether);
            vlockData.SetVoxel(11, heightSet + 1, 7, (byte)VoxelType.Ether);

            // SolarArray
            Vector3 lightVec = new Vector3((vlockData.VLockX * 16) + 13, heightSet + 1, (vlockData.VLockZ * 16) + 10);
            // Items are placed by world position: the lock origin (VLockX * 16, VLockZ * 16) plus
            // a local offset, one level above the slab. Gen_Voxel masks the position back to
            // lock-local cells when placing the voxel.
            Gen_AlienSpawnItem("Class A Solar Array", lightVec, Vector3.UnitY, vlockData, checker);
            lightVec = new Vector3((vlockData.VLockX * 16) + 2, heightSet + 1, (vlockData.VLockZ * 16) + 5);
            Gen_AlienSpawnItem("Class A Solar Array", lightVec, Vector3.UnitY, vlockData, checker);
            // Singlex
            lightVec = new Vector3((vlockData.VLockX * 16) + 12, heightSet + 1, (vlockData.VLockZ * 16) + 5);
            Gen_AlienSpawnItem("Singlex Processing Core", lightVec, Vector3.UnitY, vlockData, checker);
        }
        /// <summary>
        /// Places the voxel of a named item and, unless checker is true, sets up the item itself
        /// too. Names are looked up with ItemFactory.GetItem; a name that yields no VoxelTypeItem
        /// places nothing.
        /// </summary>
        public void Gen_AlienSpawnItem(String item, Vector3 inVec, Vector3 normal, VLockData vlockData, bool checker)
        {
            VoxelTypeItem vox = ItemFactory.GetItem(item) as VoxelTypeItem;
            if (vox == null)
            {
                return;
            }
            
            // Gen_Voxel masks the position to 0 to 15 in x and z and 0 to 255 in y, and handles
            // the light bookkeeping for the old and new type.
            Gen_Voxel(vlockData, (int)inVec.X, (int)inVec.Y, (int)inVec.Z, (byte)vox.VoxType);
            // With checker false, the item's facing and render position are set. When a game world
            // exists, the item goes to WorldItems.TerrainGenItem, and a light-emitting type also
            // gets a light with the item's colour at the world position. Without a game world, the
            // voxel is written at the world position and recorded with VLockChangeLog.LogChange.
            if (!checker)
            {
                vox.FaceNormal = normal;
                vox.RenderPosition = inVec;
                if (GameWorld.GAMEWORLD != null)
                {
                    GameWorld.GAMEWORLD.WorldItems.TerrainGenItem(vox);
                    if (VET_TerrainSystem._voxelCodex.IsLight[(int)vox.VoxType])
                    {
                        VoxLight voxLight = new VoxLight() { Position = new Vector3i(vox.RenderPosition), VoxType = (byte)vox.VoxType, Color = ((ILightItem)vox).Color };
                        vlockData.SetLightSource(voxLight);
                    }
                }
                else
                {
                    // Set like this for almighty crashlab
                    Vector3i vec = new Vector3i(inVec);
                    vlockData.SetVoxel(vec, (byte)vox.VoxType);
                    VLockChangeLog.LogChange(vec.X, vec.Y, vec.Z, (byte)vox.VoxType);
                }
            }
        }


        /// <summary>
        /// Writes a plus-shaped FX8 patch of six voxels: the centre cell, the cell above it, and
        /// the four horizontal neighbours. Gen_Structure2 only passes x2 and z2 from 1 to 13, so
        /// the neighbours stay within 0 to 14.
        /// </summary>
        private void Gen_Platter(VLockData vlockData, int x2, int heightSet, int z2)
        {
            vlockData.SetVoxel(x2, heightSet, z2, (byte)VoxelType.FX8);
            vlockData.SetVoxel(x2, heightSet + 1, z2, (byte)VoxelType.FX8);

            vlockData.SetVoxel(x2 + 1, heightSet, z2, (byte)VoxelType.FX8);
            vlockData.SetVoxel(x2 - 1, heightSet, z2, (byte)VoxelType.FX8);
            vlockData.SetVoxel(x2, heightSet, z2 + 1, (byte)VoxelType.FX8);
            vlockData.SetVoxel(x2, heightSet, z2 - 1, (byte)VoxelType.FX8);
        }
        /// <summary>
        /// Fills an FX8 disc on one level, centred on (7, 7), with cells strictly closer than r.
        /// Example: r = 3 includes (7, 9) at distance 2 but not (7, 10) at distance 3. Only x and z
        /// from 1 to 14 are visited, and cells outside the disc keep their content.
        /// </summary>
        private void Gen_Circle(VLockData vlockData, int heightSet, int r)
        {
            for (int x2 = 1; x2 < 15; x2++)
            {
                for (int z3 = 1; z3 < 15; z3++)
                {
                    int a = 7 - x2;
                    int b = 7 - z3;
                    if (a * a + b * b < r * r)
                    {
                        vlockData.SetVoxel(x2, heightSet, z3, (byte)VoxelType.FX8);
                    }
                }
            }
        }
        /// <summary>
        /// Writes a ring layer centred on (7, 7) across the whole 16-by-16 level. Cells whose
        /// distance truncates to r form the ring, and every other cell on the level is set to
        /// Aether. Example: r = 5 takes (12, 10) at about 5.83 but not (13, 7) at 6. With fillet
        /// 22, ring cells get an FX6 light source instead of a voxel and keep their earlier
        /// content; otherwise they take fillet as their voxel type.
        /// </summary>
        private void Gen_Circle2(VLockData vlockData, int heightSet, int r, byte fillet)
        {
            for (int x2 = 0; x2 < 16; x2++)
            {
                for (int z3 = 0; z3 < 16; z3++)
                {
                    int a = 7 - x2;
                    int b = 7 - z3;
                    if ((int)Math.Sqrt((a * a) + (b * b)) == r)
                    {
                        if (fillet == 22) // fillet is for lighting like 22 in this case
                        {
                            VoxLight tempLightA;
                            VoxLight.GetVoxLight(VoxelType.FX6, out tempLightA, new Vector3i(x2, heightSet, z3));
                            vlockData.SetLightSource_PreWorldCoord(tempLightA);
                        }
                        // normal loading
                        else
                        {
                            vlockData.SetVoxel(x2, heightSet, z3, fillet);
                        }

                    }
                    else
                    {
                        vlockData.SetVoxel(x2, heightSet, z3, (byte)VoxelType.Aether); // Filler
                    }
                }
            }
        }
        // AKA Patrol Clear
        private void Gen_GangerSpace(VLockData vlockData, int height)
        {
            // Sets a 3-by-2 block of columns (x 6 to 8, z 7 and 8) to Aether for 16 levels,
            // starting at height.
            for (int h = height; h < height + 16; h++)
            {
                vlockData.SetVoxel(7, h, 8, (byte)VoxelType.Aether);
                vlockData.SetVoxel(7, h, 7, (byte)VoxelType.Aether);

                vlockData.SetVoxel(6, h, 7, (byte)VoxelType.Aether);
                vlockData.SetVoxel(8, h, 7, (byte)VoxelType.Aether);
                vlockData.SetVoxel(8, h, 8, (byte)VoxelType.Aether);
                vlockData.SetVoxel(6, h, 8, (byte)VoxelType.Aether);
            }
        }
        
        /// <summary>
        /// Spawns a "Green Light" item at lock-local (x2, z2) and the given height, converted to
        /// world coordinates. TopFace makes it face up and BottomFace down.
        /// </summary>
        private void Gen_Squares(VLockData vlockData, int x2, int height, int z2, CubeFace face, bool checker)
        {
            Vector3 lightVec = Vector3.Zero;
            Vector3 normal = Vector3.Zero;

            switch (face)
            {
                case CubeFace.TopFace: // top Face
                    lightVec = new Vector3((vlockData.VLockX * 16) + x2, height, (vlockData.VLockZ * 16) + z2);
                    normal = Vector3.UnitY;
                    break;
                case CubeFace.BottomFace: // bottom Face
                    lightVec = new Vector3((vlockData.VLockX * 16) + x2, height, (vlockData.VLockZ * 16) + z2);
                    normal = -Vector3.UnitY;
                    break;
            }
            Gen_AlienSpawnItem("Green Light", lightVec, normal, vlockData, checker);
        }
        
        /// <summary>
        /// Builds the tower around base height heightSet. It places a gravity platform item and two
        /// FX6 lights, four diagonal legs of platters running up and down, FX8 discs and rings
        /// above them, and a light item. Then it clears a shaft and sets GlobalHelpers.botPosition
        /// to local (7, heightSet + 15, 9.5) in world terms. The ring layers also clear the rest of
        /// their level to Aether.
        /// </summary>
        private void Gen_Structure2(VLockData vlockData, int heightSet)
        {
            bool checker = VLockChangeLog.VLockInLog(vlockData);
            // XenoGravityPlatform
            Vector3 lightVec = new Vector3((vlockData.VLockX * 16) + 7, heightSet + 1, (vlockData.VLockZ * 16) + 7);
            Gen_AlienSpawnItem("Xenotech Gravity Platform", lightVec, Vector3.UnitY, vlockData, checker);

            VoxLight voxLight;
            VoxLight.GetVoxLight(VoxelType.FX6, out voxLight, new Vector3i(8, heightSet + 1, 7));
            vlockData.SetLightSource_PreWorldCoord(voxLight);
            VoxLight.GetVoxLight(VoxelType.FX6, out voxLight, new Vector3i(6, heightSet + 1, 7));
            vlockData.SetLightSource_PreWorldCoord(voxLight);

            // Legs: z3 = r / 2 steps 0, 0, 1, 1 up to 5, 5. Each of the four legs starts at a
            // corner (1 or 13 in x and z) and moves one cell inward every two levels, reaching 6
            // or 8 at r = 11. The same four legs are mirrored below heightSet.
            for (int r = 0; r < 12; r++)
            {
                int z3 = r / 2;
                // down from the middle
                Gen_Platter(vlockData, 1 + z3, heightSet + r, 1 + z3);
                Gen_Platter(vlockData, 1 + z3, heightSet + r, 13 - z3);
                Gen_Platter(vlockData, 13 - z3, heightSet + r, 1 + z3);
                Gen_Platter(vlockData, 13 - z3, heightSet + r, 13 - z3);
                // up from the middle
                Gen_Platter(vlockData, 1 + z3, heightSet - r, 1 + z3);
                Gen_Platter(vlockData, 1 + z3, heightSet - r, 13 - z3);
                Gen_Platter(vlockData, 13 - z3, heightSet - r, 1 + z3);
                Gen_Platter(vlockData, 13 - z3, heightSet - r, 13 - z3);
            }

            for (int r = 12; r < 15; r++)
            {
                // 3, 4, and 5 r flying donuts
                Gen_Circle(vlockData, heightSet + r, r - 9);
            }

            // Beampushers
            Gen_Circle2(vlockData, heightSet + 15, 5, (byte)VoxelType.FX8);
            // Five ring levels at heightSet + 15 to + 19 with radii 5, 6, 7, 6 and 5. The middle
            // one, with fillet 22, adds only light sources. A solid disc of radius 5 then closes
            // the top at heightSet + 20.
            Gen_Circle2(vlockData, heightSet + 16, 6, (byte)VoxelType.FX8);
            Gen_Circle2(vlockData, heightSet + 17, 7, (byte)22);
            Gen_Circle2(vlockData, heightSet + 18, 6, (byte)VoxelType.FX8);
            Gen_Circle2(vlockData, heightSet + 19, 5, (byte)VoxelType.FX8);
            Gen_Circle(vlockData, heightSet + 20, 5);
            // Green light item at local (5, 5), one level under the top disc and facing down. The
            // shaft from heightSet + 2 to + 17 is cleared after the discs, so its air cuts through
            // them instead of being filled back in.
            Gen_Squares(vlockData, 5, heightSet + 19, 5, CubeFace.BottomFace, checker);

            // GangerSpace clear out circle
            Gen_GangerSpace(vlockData, heightSet + 2);

            // FINAL MOB CALC
            GlobalHelpers.botPosition = new Vector3((vlockData.VLockX * 16) + 7, heightSet+15, (vlockData.VLockZ * 16) + 9.5f);
        }

        /// <summary>
        /// Looks for a mob spawn point, but only in a lock at least 5 locks from the spawn point
        /// (squared lock distance 25 or more). A simplex value at the lock coordinates picks one
        /// diagonal column. The method scans that column down from level 88 for the first Dirt or
        /// Slate voxel with Aether directly above it, and hands that index to Gen_Light.
        /// </summary>
        private void Gen_Mob2(VLockData vlockData, List<Vector3i> mobSpawnPoints)
        {
            Vector3 spawnPoint = GlobalHelpers.GetSpawnPoint();
            // Converts the spawn point to lock coordinates by shifting out the 4 bits of in-lock
            // position.
            int spawnX = (int)spawnPoint.X >> 4;
            int spawnZ = (int)spawnPoint.Z >> 4;
            int xDist = vlockData.VLockX - spawnX;
            int zDist = vlockData.VLockZ - spawnZ;
            if (xDist * xDist + zDist * zDist < 5 * 5)
            {
                return;
            }
            float noiseCheck = PerlinSimplexNoise.noise((float)vlockData.VLockX, (float)vlockData.VLockZ);
            // Only noise in (0, caveStart] places anything. Then x_v = z_v = 3 + (int)(noise *
            // 200), which runs from 3 to 13. Example: noise 0.025 gives 3 + 5 = 8, so column (8,
            // 8).
            if (noiseCheck <= caveStart && noiseCheck > 0.0f)
            {
                int x_v = 3 + (int)((noiseCheck * 10f) / caveStart);
                int z_v = 3 + (int)((noiseCheck * 10f) / caveStart);
                byte[] voxels = vlockData.VoxelData;
                int y_v = 128 - 40;
                // Packed index x + z * 16 + y * 256; each step down subtracts 256. Because x_v is
                // at least 3, the index at level 1 is still above 256, so levels 88 down to 1 are
                // tested.
                int i_v = x_v + (z_v << 4) + (y_v << (4 + 4));
                while (i_v > (1 << (4 + 4)))
                {
                    // The voxel above must be Aether and the voxel itself Dirt or Slate. The first
                    // match from the top is used, and the method returns.
                    if (voxels[i_v + (1 << (4 + 4))] == (byte)VoxelType.Aether)
                    {
                        if (voxels[i_v] == (byte)VoxelType.Dirt || voxels[i_v] == (byte)VoxelType.Slate)
                        {
                            Gen_Light(vlockData, i_v, mobSpawnPoints);
                            return;
                        }
                    }
                    i_v -= (1 << (4 + 4));
                }
            }
        }

        /// <summary>
        /// Decorates the cell found by Gen_Mob2 and records it. On the level above, each of the
        /// eight neighbours becomes Broz where noise exceeds 0.25, with diagonal values scaled by
        /// 0.75 first. On the cell's own level, a plus of Broz surrounds an Antares centre. The
        /// index is then unpacked into world coordinates and added to mobSpawnPoints.
        /// </summary>
        private void Gen_Light(VLockData vlockData, int i, List<Vector3i> mobSpawnPoints)
        {
            // moving up terrain
            i += (1 << 8);
            byte[] voxels = vlockData.VoxelData;
            float dx = vlockData.VLockX * 16;
            float dz = vlockData.VLockZ * 16;
            // The noise reads the lock origin plus the neighbour offset in x and z, and the raised
            // index value as its middle coordinate.
            float dy = i;
            for (int z = -1; z < 2; z++)
            {
                for (int x = -1; x < 2; x++)
                {
                    if (x != 0 || z != 0)
                    {
                        float noise = PerlinSimplexNoise.noise(dx + x, dy, dz + z);
                        // x * z is ±1 exactly for the four diagonal neighbours.
                        if (x*z == 1 || x*z == -1)
                        {
                            noise *= .75f;
                        }
                        if (noise > .25f)
                        {
                            int ixz;
                            // Neighbour index: x steps by 1 and z by 16. The chosen column is 3 to
                            // 13 in x and z, so ±1 stays within the level.
                            ixz = (i + x) + (z * (1 << 4));
                            voxels[ixz] = (byte)VoxelType.Broz;
                        }
                    }
                }
            }
            i -= (1 << 8);
            // Back on the spawn cell's level: Broz at z - 1, x - 1, x + 1 and z + 1 around the
            // Antares centre.
            voxels[i - (1 << 4)] = (byte)VoxelType.Broz;
            voxels[i-1] = (byte)VoxelType.Broz;
            voxels[i] = (byte)VoxelType.Antares;
            voxels[i + 1] = (byte)VoxelType.Broz;
            voxels[i + (1 << 4)] = (byte)VoxelType.Broz;
            
            // Unpacks the index: the low 4 bits are x, the next 4 bits z, the rest y. Example: 8 +
            // 8 * 16 + 60 * 256 = 15496 gives (8, 60, 8) in lock space.
            int x_v = i & 15;
            int z_v = (i & ((1 << (4 + 4)) - 1)) >> 4;
            int y_v = i >> (4 + 4);
            mobSpawnPoints.Add(new Vector3i(vlockData.VLockX * 16 + x_v, y_v, vlockData.VLockZ * 16 + z_v));
        }

        /// <summary>
        /// Flattening value for a centre column. heightMultipler below 0.33 returns 1, which never
        /// lets the stone formation through. Below 0.75 it uses cell noise at 1/30 of the voxel
        /// position; otherwise it uses cell noise at the raw position with a different last
        /// argument. The X component is returned.
        /// </summary>
        private float Gen_FlatValue(int x, int y, double val)
        {
            Vector4 temp = default(Vector4);
            // 1/3 of terrain is flat
            if (val < .33)
            {
                return 1f;
            }
            else if (val < .75)
            {
                temp = CellNoise.CellNoise2DFunc(new Vector2((float)x / (float)30, (float)y / (float)30), 123, ref controlPointHeight, 1);
            }
            else
            {
                temp = CellNoise.CellNoise2DFunc(new Vector2((float)x / (float)1, (float)y / (float)1), 123, ref controlPointHeight, 0);
            }
            return temp.X;
        }

        // Actually own Lake
        private void Gen_StoneStreet(int x2, int yLevel, int z2, VLockData vlockData, int x_OVER, int z_OVER)
        {
            float noise;
            // sinLVL = 15 + (int)(7 * noise), where the noise is taken at 100 times the lock
            // origin plus the column. Example: noise 0.5 gives 15 + 3 = 18, and noise -0.5 gives
            // 15 - 3 = 12 because the cast truncates toward zero.
            noise = PerlinSimplexNoise.noise((float)((x_OVER * 100) + x2), (float)((z_OVER * 100) + z2));
            int sinLVL = 15 + (int)(7d * noise);

            // Builds, in order, a sand spiral sinLVL levels tall, a stone cone shell whose tip is
            // sinLVL levels up, and a second shell whose tip is 5 levels up and which reaches 5
            // levels below the surface. Where they overlap, the stone written later replaces
            // spiral sand.
            Res_SPAWN4(vlockData, x2, yLevel, z2, sinLVL);
            Res_SPAWN(vlockData, x2, yLevel, z2, x_OVER, z_OVER, sinLVL);
            Res_SPAWN5(vlockData, x2, yLevel, z2, x_OVER, z_OVER);
        }
        private void Res_SPAWN5(VLockData vlockData, int x2, int yLevel, int z2, int x_OVER, int z_OVER)
        {
            byte[] voxels = vlockData.VoxelData;
            // Eleven rings from 5 levels above the surface to 5 below. The inner radius a2 = 5 -
            // shaft grows by one per level down, and each ring is 2 wide (x² + z² from a2² up to
            // (a2 + 2)²). Only the 13-by-13 square around the column is tested, where x² + z² is
            // at most 72, so rings with a2 of 9 or more stay empty.
            for (int shaft = 5; shaft >= -5; shaft--)
            {
                int a2 = 5 - shaft;
                for (int x = -6; x <= 6; x++)
                {
                    for (int z = -6; z <= 6; z++)
                    {
                        if (x * x + z * z >= a2 * a2 && x * x + z * z < (a2 + 2) * (a2 + 2))
                        {
                            // A cell becomes Stone only where 3D noise at its world-relative
                            // position is at most -0.05, which leaves gaps in the shell.
                            if (PerlinSimplexNoise.noise((float)(x_OVER + x2 + x), (float)(yLevel + shaft), (float)(z_OVER + z2 + z)) <= -.05)
                            {
                                // + binds tighter than <<, so this is (yLevel + shaft) * 256 + (z2
                                // + z) * 16 + (x2 + x).
                                int currentConfig = (yLevel + shaft << 8) + (z2 + z << 4) + (x2 + x);
                                voxels[currentConfig] = (byte)VoxelType.Stone;
                            }
                        }
                    }
                }
            }
        }
        private void Res_SPAWN(VLockData vlockData, int x2, int yLevel, int z2, int x_OVER, int z_OVER, int sinLVL)
        {

            // Ten rings from sinLVL levels above the surface down to sinLVL - 9, with radius a2 =
            // sinLVL - shaft growing downwards from 0 to 9. As in Res_SPAWN5, a2 of 9 finds no
            // cell in the 13-by-13 square. Cells become Stone where the noise is at most 0, a
            // looser test than Res_SPAWN5's -0.05.
            for (int shaft = sinLVL; shaft > sinLVL - 10; shaft--)
            {
                int a2 = sinLVL - shaft;                // dist
                for (int x = -6; x <= 6; x++)           // 6 east / 6 west
                {
                    for (int z = -6; z <= 6; z++)       // same but for surface
                    {
                        if (x * x + z * z >= a2 * a2 && x * x + z * z < (a2 + 2) * (a2 + 2))                 // thick include        
                        {
                            if (PerlinSimplexNoise.noise((float)(x_OVER + x2 + x), (float)(yLevel + shaft), (float)(z_OVER + z2 + z)) <= 0f)
                            {
                                int currentConfig = (yLevel + shaft << 8) + (z2 + z << 4) + (x2 + x);
                                vlockData.VoxelData[currentConfig] = (byte)VoxelType.Stone;
                            }
                        }
                    }
                }
            }
        }
        private void Res_SPAWN4(VLockData vlockData, int x2, int yLevel, int z2, int sinLVL)
        {
            // Sand spiral of sinLVL levels, starting at the surface cell. Each level sets the
            // centre cell plus an L of two neighbours, and the L turns with period 4. Level 0 adds
            // (x, z - 1) and (x - 1, z - 1); level 1 adds (x - 1, z) and (x - 1, z + 1); level 2
            // adds (x, z + 1) and (x + 1, z + 1); level 3 adds (x + 1, z) and (x + 1, z - 1).
            // Example: sinLVL 18 covers 18 levels, four and a half turns.
            for (int i = 0; i < sinLVL; i++)                        //sinLVL aka height of ores
            {
                int soff = (i % 4); //  sinLVL off 
                switch (soff)
                {
                    case 0:
                        {
                            // The unchecked neighbour offsets of ±1 and ±16 stay within the same
                            // level because the column is one of the centre columns 7 to 9.
                            int temp4Layer = (((yLevel + i) << 8) + (z2 << 4) + x2);
                            vlockData.VoxelData[temp4Layer] = (byte)VoxelType.Sand; //shape ring
                            vlockData.VoxelData[temp4Layer - 16] = (byte)VoxelType.Sand;
                            vlockData.VoxelData[temp4Layer - 16 - 1] = (byte)VoxelType.Sand;
                        } break;
                    case 1:
                        {
                            int temp4Layer = (((yLevel + i) << 8) + (z2 << 4) + x2);
                            vlockData.VoxelData[temp4Layer] = (byte)VoxelType.Sand;
                            vlockData.VoxelData[temp4Layer - 1] = (byte)VoxelType.Sand;
                            vlockData.VoxelData[temp4Layer - 1 + 16] = (byte)VoxelType.Sand;
                        } break;
                    case 2:
                        {
                            int temp4Layer = (((yLevel + i) << 8) + (z2 << 4) + x2);
                            vlockData.VoxelData[temp4Layer] = (byte)VoxelType.Sand;
                            vlockData.VoxelData[temp4Layer + 16] = (byte)VoxelType.Sand;
                            vlockData.VoxelData[temp4Layer + 16 + 1] = (byte)VoxelType.Sand;
                        } break;
                    case 3:
                        {
                            int temp4Layer = (((yLevel + i) << 8) + (z2 << 4) + x2);
                            vlockData.VoxelData[temp4Layer] = (byte)VoxelType.Sand;
                            vlockData.VoxelData[temp4Layer + 1] = (byte)VoxelType.Sand;
                            vlockData.VoxelData[temp4Layer - 16 + 1] = (byte)VoxelType.Sand;
                        } break;
                }

            }
        }

        // Controls the overall land at each block
        private VoxelType OreLayerCalculator(
            double vLine1, double vLine2, double vLine3, double vLine4, double vPur, int curYLevel)
        {
            // Chooses the solid voxel type for one cell from four ore-field values and vPur, which
            // is d in the caller. Where all four fields lie within ±0.6, the cell is plain rock
            // with thin Stone seams, Iron bands and Granite. Otherwise ore bands are tried by
            // depth, and the first test that passes decides. A band test multiplies a depth bump
            // from Sin20, Sin25 or Sin30, centred on a chosen level, by one field or its negation,
            // and needs a result above 0.6.
            double cubeRaDi = .6;
            if (vLine1 <= cubeRaDi && vLine1 >= -cubeRaDi
            && vLine2 <= cubeRaDi && vLine2 >= -cubeRaDi
            && vLine3 <= cubeRaDi && vLine3 >= -cubeRaDi
            && vLine4 <= cubeRaDi && vLine4 >= -cubeRaDi)
            {
                // Stone seams where vLine3 or vLine2 lies just below zero, between -0.008 and 0.
                if (vLine3 > -.008 && vLine3 < 0)
                {
                        return VoxelType.Stone;
                }
                else if (vLine2 > -.008 && vLine2 < 0)
                {
                    return VoxelType.Stone;
                }
                else if (vPur > .55)
                {
                    // Iron where vPur is beyond ±0.55 or lies in the narrow bands 0.2 to 0.22 and
                    // -0.22 to -0.2.
                    return VoxelType.Iron;
                }
                else if (vPur < .22 && vPur > .2)
                {
                    return VoxelType.Iron;
                }
                else if (vPur < -.55)
                {
                    return VoxelType.Iron;
                }
                else if (vPur > -.22 && vPur < -.2)
                {
                    return VoxelType.Iron;
                }
                else if ((vPur > .3 || vPur < -.6) && (curYLevel < 60 || curYLevel > 90))
                {
                    // Granite where vPur is above 0.3 or below -0.6 and the level is below 60 or
                    // above 90; everything else in this region is Rock.
                    return VoxelType.Granite;
                }
                else
                {
                    return VoxelType.Rock;
                }
            }
            //pockets of ore
            double oreSpawn = 0;
            // Outside the rock region at least one field exceeds ±0.6. The bump is at most 1, so a
            // band can only fire on a field beyond 0.6 in the sign tested, and only near its
            // centre. For radius 20, 1 - g²/400 > 0.6 needs g < √160, about 12.6 levels.
            if (curYLevel < 25)
            {
                // Bands below level 25. Sin20[128 + y] is centred on level 0; level 5 gives 1 -
                // 25/400 = 0.9375. With vLine1 at 0.7 that makes 0.656, which selects
                // Proanthocydin, while vLine1 at 0.65 gives about 0.609, which selects Aluminium.
                oreSpawn = (double)Sin20[128 + curYLevel] * (double)vLine1;
                if (oreSpawn > .65)
                {
                    return VoxelType.Proanthocydin;
                }
                else if (oreSpawn > cubeRaDi)
                {
                    return VoxelType.Aluminium;
                }
                // The remaining tests in this block are centred on level 10. The first band above
                // 0.6 returns, so an earlier type wins over a later one that would also pass.
                oreSpawn = (double)Sin20[(128 + curYLevel) - 10] * -(double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.Dog;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 10] * -(double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.FX6;
                }
                oreSpawn = (double)Sin30[(128 + curYLevel) - 10] * (double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.Quebit;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 10] * -(double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.GG;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 10] * (double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.GG;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 10] * -(double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.GG;
                }
            }
            // Bands below level 45, centred between levels 20 and 25.
            if (curYLevel < 45)
            {
                oreSpawn = (double)Sin20[(128 + curYLevel) - 20] * (double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.XHard;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 22] * -(double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.XHard;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 24] * -(double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.XHard;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 20] * (double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.GG;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 25] * -(double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.GG;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 25] * (double)vLine4;
                if (oreSpawn > .6)
                {
                    return VoxelType.F;
                }
            }
            // Bands for levels 11 to 69, centred on levels 35, 38 and 40.
            if (curYLevel > 10 && curYLevel < 70)
            {
                oreSpawn = (double)Sin20[(128 + curYLevel) - 35] * (double)vLine4;
                if (oreSpawn > .6)
                {
                    return VoxelType.F;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 35] * (double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.F;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 40] * -(double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.Gold;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 40] * -(double)vLine4;
                if (oreSpawn > .6)
                {
                    return VoxelType.Gold;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 40] * (double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.Gold;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 35] * (double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.Gold;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 38] * -(double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.Gold;
                }
            }
            // Bands for levels 26 to 79, centred on 45, 50 and 55. The Sin25 tests use radius 25,
            // so they reach about 15.8 levels from their centre.
            if (curYLevel > 25 && curYLevel < 80)
            {
                oreSpawn = (double)Sin20[(128 + curYLevel) - 50] * (double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.Dog;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 45] * -(double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.Glass;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 45] * -(double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.Glass;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 50] * (double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.Glass;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 50] * (double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 50] * (double)vLine4;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
                oreSpawn = (double)Sin25[(128 + curYLevel) - 55] * -(double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.Glass;
                }
                oreSpawn = (double)Sin25[(128 + curYLevel) - 55] * (double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.Dog;
                }
                oreSpawn = (double)Sin25[(128 + curYLevel) - 55] * (double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
                oreSpawn = (double)Sin25[(128 + curYLevel) - 55] * -(double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 55] * -(double)vLine4;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
            }
            // Bands for levels 31 to 89, using Sin25 centred on 60 and 65.
            if (curYLevel > 30 && curYLevel < 90)
            {
                oreSpawn = (double)Sin25[(128 + curYLevel) - 60] * -(double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.Glass;
                }
                oreSpawn = (double)Sin25[(128 + curYLevel) - 60] * -(double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.Glass;
                }
                oreSpawn = (double)Sin25[(128 + curYLevel) - 60] * -(double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.Glass;
                }
                oreSpawn = (double)Sin25[(128 + curYLevel) - 65] * (double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
                oreSpawn = (double)Sin25[(128 + curYLevel) - 65] * (double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
                oreSpawn = (double)Sin25[(128 + curYLevel) - 65] * (double)vLine4;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
            }
            // Bands for levels 41 to 109, centred on 70 and 80.
            if (curYLevel > 40 && curYLevel < 110)
            {
                oreSpawn = (double)Sin20[(128 + curYLevel) - 70] * (double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 70] * -(double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 80] * -(double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.Gold;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 80] * (double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.Gold;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 80] * -(double)vLine3;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 80] * (double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.GG;
                }
            }
            // Bands above level 70, centred on 90, 95, 100 and 105. The level blocks overlap in
            // height, and earlier blocks are tried first.
            if (curYLevel > 70)
            {
                oreSpawn = (double)Sin20[(128 + curYLevel) - 90] * (double)vLine4;
                if (oreSpawn > .6)
                {
                    return VoxelType.E;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 105] * (double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.F;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 105] * -(double)vLine2;
                if (oreSpawn > .6)
                {
                    return VoxelType.F;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 95] * (double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.GG;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 95] * -(double)vLine1;
                if (oreSpawn > .6)
                {
                    return VoxelType.GG;
                }
                oreSpawn = (double)Sin20[(128 + curYLevel) - 100] * (double)vLine4;
                if (oreSpawn > .6)
                {
                    return VoxelType.Quebit;
                }
            }
            // No band fired: the same Granite or Rock rule as in the rock region applies.
            if ((vPur > .3 || vPur < -.6) && (curYLevel < 60 || curYLevel > 90))
            {
                return VoxelType.Granite;
            }
            else
            { 
                return VoxelType.Rock;
            } 
        }


        /// <summary>
        /// Returns a parabolic bump: (1 - (distance / radius)²) times amplitude for distances below
        /// the radius, else 0. Example: Sin(10, 20, 0, 1) = 0.75 and Sin(-20, 20, 0, 1) = 0.
        /// </summary>
        private static double Sin(int position, int radius, int center, double amplitude)
        {
            double distance = Math.Abs((double)(position - center));
            return distance >= (double)radius ? (double)0 : ((double)1 - distance * distance / ((double)radius * (double)radius)) * amplitude;

        }
        /// <summary>
        /// Places a voxel type given world or lock-local coordinates. Masking with 15 and 255 keeps
        /// the in-lock part, negative world coordinates included under two's complement: -3 becomes
        /// 13. A light-emitting new type is only registered as a light source, with the codex
        /// colour at the local cell; SetVoxel runs only for the other types.
        /// </summary>
        protected void Gen_Voxel(VLockData vlockData, int x, int y, int z, byte voxType)
        {
            x &= 15;
            y &= 255;
            z &= 15;
                        
            // Reads the current type before any change, so the old light source can be removed
            // first.
            byte currentType = vlockData.GetVoxel_Forced(x, y, z);
            if (VET_TerrainSystem._voxelCodex.IsLight[(int)currentType])
            {
                // The old light is removed by world position: the lock origin plus the masked
                // local x and z.
                vlockData.RemoveLightSource(new Vector3i(vlockData.VLockX * 16 + x, y, vlockData.VLockZ * 16 + z));
            }
            if (VET_TerrainSystem._voxelCodex.IsLight[(int)voxType])
            {
                VoxLight vox = new VoxLight() { Color = new Vector3b(VET_TerrainSystem._voxelCodex.LightColor[(int)voxType]), Position = new Vector3i(x, y, z), VoxType = voxType };
                vlockData.SetLightSource_PreWorldCoord(vox);
            }
            else
            {
                vlockData.SetVoxel(x, y, z, voxType);
            }
        }
    }


}
