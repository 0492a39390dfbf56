/*
 * Produces deterministic cellular (Worley-style) noise from feature points scattered over an
 * integer grid. For a sample position it visits the 3x3, or 3x3x3, cells around the truncated
 * coordinates and seeds each cell by hashing its coordinates with the seed. That cell's feature
 * points then come from a linear congruential generator, so the same inputs always give the same
 * points and neighbouring samples agree across cell borders. The Vector4 variants keep a sorted
 * list of the nearest squared distances in a caller-supplied array and turn it into a grey colour.
 * The voxel variants track only the nearest point, some also reporting its position; the per-cell
 * point count comes from the probability lookup functions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.World
{
    public static class CellNoise
    {
        #region Cellular 2d function
        /// <summary>
        /// Constants for Hash2D and Hash3D; they are static fields rather than const, and nothing
        /// shown reassigns them.
        /// </summary>
        static uint FNV_offset = 2166136261;
        static uint FNV_prime = 16777619;

        /// <param name="probFuntion">Select between using 3 different probabilities for creation of points</param>
        public static Vector4 CellNoise2DFunc(this Vector2 input, int seed, ref float[] distanceArray,
                                                        int probFuntion)
        {
            // distanceArray is scratch owned by the caller, and its length sets how many nearest
            // squared distances are kept. Refilling every slot with 6666 makes each one larger
            // than any real squared distance from the nearby cells, so the first insertions always
            // land.
            for (int j = 0; j < distanceArray.Length; j++)
            {
                distanceArray[j] = 6666;
            }

            uint randomI = 0;
            uint currNumOfPoints;
            Vector2 currPointCoordinates;
            Vector2 ownCoordinates;

            int currI;
            int currJ;

            // The cast truncates toward zero, so every coordinate in (-1, 1) maps to cell 0.
            int inputX = (int)input.X;
            int inputY = (int)input.Y;


            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    currI = inputX + i;
                    currJ = inputY + j;

                    // Cell seed: the seed is added to the X index before hashing, and the cast to
                    // uint wraps negative indices instead of failing. One LCG step follows, and
                    // its value picks the point count.
                    randomI = lcgRandom(Hash2D((uint)(currI + seed), (uint)currJ));
                    // probFuntion 0 gives 1 to 9 points per cell, 1 gives 1 or 2, and any other
                    // value gives 1 to 5.
                    switch (probFuntion)
                    {
                        case 0:
                            currNumOfPoints = probLookup9(randomI);
                            break;
                        case 1:
                            currNumOfPoints = probLookup2(randomI);
                            break;
                        default:
                            currNumOfPoints = probLookup(randomI);
                            break;
                    }


                    // Each point takes two more LCG steps, X then Y, each divided by 2^32 into the
                    // unit interval and offset by the cell index. The chain continues from the
                    // value that chose the count.
                    for (uint iter = 0; iter < currNumOfPoints; iter++)
                    {
                        randomI = lcgRandom(randomI);

                        currPointCoordinates.X = randomI / 4294967296f;
                        randomI = lcgRandom(randomI);
                        currPointCoordinates.Y = randomI / 4294967296f;
                        ownCoordinates = new Vector2(currPointCoordinates.X + currI, currPointCoordinates.Y + currJ);
                        // Inserts the squared distance, not the true distance, keeping the array
                        // sorted with the smallest values first.
                        distanceInsertion(distanceArray, EuclidianDistanceFunc(input, ownCoordinates));
                    }
                }
            }
            // Sum of all kept squared distances, then clamped to [0,1]. A slot still holding 6666
            // drives the result to 1; this can only happen when the array has more slots than the
            // points found, and every cell yields at least one.
            float result = ColorFunctionNoAverage(distanceArray);
            result = result < 0 ? 0 : result;
            result = result > 1 ? 1 : result;

            return new Vector4(result, result, result, 1);
        }

        public static Vector4 CellNoise2DFuncCrater(this Vector2 input, int seed, ref float[] distanceArray,
                                                        int probFuntion)
        {
            // Same reset, cell scan and point generation as CellNoise2DFunc; only the colour step
            // at the end differs.
            for (int j = 0; j < distanceArray.Length; j++)
            {
                distanceArray[j] = 6666;
            }

            uint randomI = 0;
            uint currNumOfPoints;
            Vector2 currPointCoordinates;
            Vector2 ownCoordinates;

            int currI;
            int currJ;

            int inputX = (int)input.X;
            int inputY = (int)input.Y;


            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    currI = inputX + i;
                    currJ = inputY + j;

                    randomI = lcgRandom(Hash2D((uint)(currI + seed), (uint)currJ));
                    switch (probFuntion)
                    {
                        case 0:
                            currNumOfPoints = probLookup9(randomI);
                            break;
                        case 1:
                            currNumOfPoints = probLookup2(randomI);
                            break;
                        default:
                            currNumOfPoints = probLookup(randomI);
                            break;
                    }


                    for (uint iter = 0; iter < currNumOfPoints; iter++)
                    {
                        randomI = lcgRandom(randomI);

                        currPointCoordinates.X = randomI / 4294967296f;
                        randomI = lcgRandom(randomI);
                        currPointCoordinates.Y = randomI / 4294967296f;
                        ownCoordinates = new Vector2(currPointCoordinates.X + currI, currPointCoordinates.Y + currJ);
                        distanceInsertion(distanceArray, EuclidianDistanceFunc(input, ownCoordinates));
                    }
                }
            }
            // Only the nearest squared distance counts: 20 times it, clamped. The colour reaches 1
            // once the nearest point is about 0.224 units away, since 0.05 * 20 = 1.
            float result = ColorFunctionCrater(distanceArray);
            result = result < 0 ? 0 : result;
            result = result > 1 ? 1 : result;

            return new Vector4(result, result, result, 1);
        }

        public static float EuclidianDistanceFunc(Vector2 p1, Vector2 p2)
        {
            // Returns the squared distance with no square root, which keeps the ordering but
            // changes the scale. Points 3 and 4 apart on the two axes give 25, not 5.
            return (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
        }

        public static float EuclidianDistanceFunc(Vector3 p1, Vector3 p2)
        {
            return
                (p1.X - p2.X) * (p1.X - p2.X) +
                (p1.Y - p2.Y) * (p1.Y - p2.Y) +
                (p1.Z - p2.Z) * (p1.Z - p2.Z)
                ;
        }

        /// <summary>
        /// Reads only slot 0, the smallest value after distanceInsertion; an empty array throws.
        /// </summary>
        public static  float ColorFunctionCrater(float[] aFloats)
        {
            return 20*aFloats[0];
        }

        /// <summary>
        /// Adds every entry with no division, so the scale grows with the array length. Four slots
        /// holding 0.1, 0.2, 0.3 and 0.4 return 1.0.
        /// </summary>
        public static float ColorFunctionNoAverage(float[] aFloats)
        {
            float result = 0;
            float currItem;
            foreach (float f in aFloats)
            {
                currItem = (float) f;
                result += currItem;
            }

            return result;
        }

        /// <summary>
        /// Inserts one value into an array kept sorted ascending, dropping the largest when full.
        /// It walks from the end while the new value is &lt;= the current slot, writing the new
        /// value there and moving the old one a place right. Example: [1,3,5] with 2 becomes
        /// [1,3,2], then [1,2,3], then stops at 1. A value above the last slot changes nothing, and
        /// an empty array is left as it is.
        /// </summary>
        private static void distanceInsertion(float[] distances, float distance)
        {
            int index = distances.Length - 1;

            float swaper;
            while (index >= 0)
            {
                if (distance <= distances[index])
                {
                    swaper = (float)distances[index];
                    distances[index] = distance;
                    	
                    // Keeps the last slot's displaced value from being written past the end; that
                    // value is discarded.
                    if (index + 1 < distances.Length)
                    {
                        distances[index + 1] = swaper;
                    }
                }
                else
                {
                    break;
                }
                index--;
            }
        }
        #endregion
        #region Voxel method

        /// <summary>
        /// Gives the same value as CellNoise2DFuncCrater with a probFuntion other than 0 or 1,
        /// without the scratch array. It tracks only the nearest squared distance over 1 to 5
        /// points per cell, times 20 and capped at 1; no lower clamp is needed because squared
        /// distances are never negative. Example: a nearest point 0.1 away gives 0.01 * 20 = 0.2.
        /// </summary>
        public static float CellNoise2DFuncCraterFast2(float x, float y, int seed)
        {

            float result = 6666;
            uint randomI;
            uint currNumOfPoints;
            float currPointCoordinatesX;
            float currPointCoordinatesY;
            float ownCoordinatesX;
            float ownCoordinatesY;

            int currI;
            int currJ;

            int inputX = (int)x;
            int inputY = (int)y;


            float tempX;
            float tempY;
            float tempResult;

            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    currI = inputX + i;
                    currJ = inputY + j;

                    randomI = lcgRandom(Hash2D((uint)(currI + seed), (uint)currJ));
                    currNumOfPoints = probLookup(randomI);

                    for (uint iter = 0; iter < currNumOfPoints; iter++)
                    {
                        randomI = lcgRandom(randomI);
                        currPointCoordinatesX = (randomI / 4294967296f);
                        randomI = lcgRandom(randomI);
                        currPointCoordinatesY = (randomI / 4294967296f);

                        ownCoordinatesX = currPointCoordinatesX + currI;
                        ownCoordinatesY = currPointCoordinatesY + currJ;

                        tempX = (x - ownCoordinatesX);
                        tempY = (y - ownCoordinatesY);
                        tempResult = (tempX * tempX + tempY * tempY);

                        // Strict <, so on equal distances the point met earlier in scan order is
                        // kept.
                        if (tempResult < result)
                        {
                            result = tempResult;
                        }
                    }
                }
            }

            result = result * 20;
            result = result > 1 ? 1 : result;


            return result;
        }

        /// <summary>
        /// Same value as CellNoise2DFuncCraterFast2, plus the world position of the nearest point
        /// written into craterCenter. Every cell yields at least one point, and any real distance
        /// beats the 6666 start, so craterCenter is always overwritten.
        /// </summary>
        public static float CellNoise2DFuncCraterFast_Center(float x, float y, int seed, ref Vector2 craterCenter)
        {

            craterCenter = Vector2.Zero;
            float result = 6666;
            uint randomI;
            uint currNumOfPoints;
            float currPointCoordinatesX;
            float currPointCoordinatesY;
            float ownCoordinatesX;
            float ownCoordinatesY;

            int currI;
            int currJ;

            int inputX = (int)x;
            int inputY = (int)y;


            float tempX;
            float tempY;
            float tempResult;

            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    currI = inputX + i;
                    currJ = inputY + j;

                    randomI = lcgRandom(Hash2D((uint)(currI + seed), (uint)currJ));
                    currNumOfPoints = probLookup(randomI);

                    for (uint iter = 0; iter < currNumOfPoints; iter++)
                    {
                        randomI = lcgRandom(randomI);
                        currPointCoordinatesX = (randomI / 4294967296f);
                        randomI = lcgRandom(randomI);
                        currPointCoordinatesY = (randomI / 4294967296f);

                        ownCoordinatesX = currPointCoordinatesX + currI;
                        ownCoordinatesY = currPointCoordinatesY + currJ;

                        tempX = (x - ownCoordinatesX);
                        tempY = (y - ownCoordinatesY);
                        tempResult = (tempX * tempX + tempY * tempY);

                        if (tempResult < result)
                        {
                            result = tempResult;
                            craterCenter.X = ownCoordinatesX;
                            craterCenter.Y = ownCoordinatesY;
                        }
                    }
                }
            }

            result = result * 20;
            result = result > 1 ? 1 : result;


            return result;
        }

        /// <summary>
        /// One point per cell, with no count lookup, so the first LCG step after the hash already
        /// gives X; point positions therefore differ from the crater variants for the same seed.
        /// The result is 20 times the nearest squared distance with no cap, so it exceeds 1 once
        /// the nearest point is past about 0.224 units.
        /// </summary>
        public static float CellNoise2DFuncCaveFast2(float x, float y, int seed)
        {

            float result = 6666;
            uint randomI;
            float currPointCoordinatesX;
            float currPointCoordinatesY;
            float ownCoordinatesX;
            float ownCoordinatesY;

            int currI;
            int currJ;

            int inputX = (int)x;
            int inputY = (int)y;


            float tempX;
            float tempY;
            float tempResult;

            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    currI = inputX + i;
                    currJ = inputY + j;

                    randomI = Hash2D((uint)(currI + seed), (uint)currJ);
                    randomI = lcgRandom(randomI);
                    currPointCoordinatesX = (randomI / 4294967296f);
                    randomI = lcgRandom(randomI);
                    currPointCoordinatesY = (randomI / 4294967296f);

                    ownCoordinatesX = currPointCoordinatesX + currI;
                    ownCoordinatesY = currPointCoordinatesY + currJ;

                    tempX = (x - ownCoordinatesX);
                    tempY = (y - ownCoordinatesY);
                    tempResult = (tempX * tempX + tempY * tempY);

                    if (tempResult < result)
                    {
                        result = tempResult;
                    }
                }
            }

            result = result * 20;


            return result;
        }

        /// <summary>
        /// One point per cell, but with the count step kept in the chain, so each cell's point
        /// matches the first point the crater functions place there. Returns the raw nearest
        /// squared distance, unscaled, and writes that point's position into id; id is always
        /// overwritten because the first cell beats 6666.
        /// </summary>
        public static float CellNoise2DFuncSelectBiome(float x, float y, int seed, ref Vector2 id)
        {
            float result = 6666;
            uint randomI;
            float currPointCoordinatesX;
            float currPointCoordinatesY;
            float ownCoordinatesX;
            float ownCoordinatesY;

            int currI;
            int currJ;

            int inputX = (int)x;
            int inputY = (int)y;

            float tempX;
            float tempY;
            float tempResult;

            #region find seed point
            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    currI = inputX + i;
                    currJ = inputY + j;

                    randomI = lcgRandom(Hash2D((uint)(currI + seed), (uint)currJ));
                    randomI = lcgRandom(randomI); // random value
                    currPointCoordinatesX = (randomI / 4294967296f); // to [0-1]
                    randomI = lcgRandom(randomI); // new random value
                    currPointCoordinatesY = (randomI / 4294967296f); // to [0-1]

                    ownCoordinatesX = currPointCoordinatesX + currI;
                    ownCoordinatesY = currPointCoordinatesY + currJ;

                    tempX = (x - ownCoordinatesX);
                    tempY = (y - ownCoordinatesY);
                    tempResult = (tempX * tempX + tempY * tempY);

                    if (tempResult < result)
                    {
                        result = tempResult;
                        id.X = ownCoordinatesX;
                        id.Y = ownCoordinatesY;
                    }
                }
            }
            return result;

            #endregion
        }

        /// <summary>
        /// Scans the 27 surrounding cells with one point each; after the step taken on the hash,
        /// three more LCG steps give X, Y and Z in the unit interval, offset by the cell indices.
        /// Returns the raw nearest squared distance, unscaled, and writes that point into
        /// roidCenter.
        /// </summary>
        public static float CellNoise3DFuncRoidFast_Center(float x, float y, float z, int seed, ref Vector3 roidCenter)
        {
            roidCenter = Vector3.Zero;
            float result = 6666;
            uint randomI;
            float currPointCoordinatesX;
            float currPointCoordinatesY;
            float currPointCoordinatesZ;
            float ownCoordinatesX;
            float ownCoordinatesY;
            float ownCoordinatesZ;

            int currI;
            int currJ;
            int currK;

            int inputX = (int)x;
            int inputY = (int)y;
            int inputZ = (int)z;

            float tempX;
            float tempY;
            float tempZ;
            float tempResult;

            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    for (int k = -1; k < 2; k++)
                    {
                        currI = inputX + i;
                        currJ = inputY + j;
                        currK = inputZ + k;

                        randomI = lcgRandom(Hash2D((uint)(currI + seed), (uint)currJ));
                        randomI = lcgRandom(randomI);
                        currPointCoordinatesX = (randomI / 4294967296f);
                        randomI = lcgRandom(randomI);
                        currPointCoordinatesY = (randomI / 4294967296f);
                        randomI = lcgRandom(randomI);
                        currPointCoordinatesZ = (randomI / 4294967296f);

                        ownCoordinatesX = currPointCoordinatesX + currI;
                        ownCoordinatesY = currPointCoordinatesY + currJ;
                        ownCoordinatesZ = currPointCoordinatesZ + currK;

                        tempX = (x - ownCoordinatesX);
                        tempY = (y - ownCoordinatesY);
                        tempZ = (z - ownCoordinatesZ);
                        tempResult = (tempX * tempX + tempY * tempY + tempZ * tempZ);

                        if (tempResult < result)
                        {
                            result = tempResult;
                            roidCenter.X = ownCoordinatesX;
                            roidCenter.Y = ownCoordinatesY;
                            roidCenter.Z = ownCoordinatesZ;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same scan, points and result as CellNoise3DFuncRoidFast_Center, without reporting the
        /// position.
        /// </summary>
        public static float CellNoise3DFuncRoidFast(float x, float y, float z, int seed)
        {
            float result = 6666;
            uint randomI;
            float currPointCoordinatesX;
            float currPointCoordinatesY;
            float currPointCoordinatesZ;
            float ownCoordinatesX;
            float ownCoordinatesY;
            float ownCoordinatesZ;

            int currI;
            int currJ;
            int currK;

            int inputX = (int)x;
            int inputY = (int)y;
            int inputZ = (int)z;


            float tempX;
            float tempY;
            float tempZ;
            float tempResult;

            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    for (int k = -1; k < 2; k++)
                    {
                        currI = inputX + i;
                        currJ = inputY + j;
                        currK = inputZ + k;

                        randomI = lcgRandom(Hash2D((uint)(currI + seed), (uint)currJ));
                        randomI = lcgRandom(randomI);
                        currPointCoordinatesX = (randomI / 4294967296f);
                        randomI = lcgRandom(randomI);
                        currPointCoordinatesY = (randomI / 4294967296f);
                        randomI = lcgRandom(randomI);
                        currPointCoordinatesZ = (randomI / 4294967296f);

                        ownCoordinatesX = currPointCoordinatesX + currI;
                        ownCoordinatesY = currPointCoordinatesY + currJ;
                        ownCoordinatesZ = currPointCoordinatesZ + currK;

                        tempX = (x - ownCoordinatesX);
                        tempY = (y - ownCoordinatesY);
                        tempZ = (z - ownCoordinatesZ);
                        tempResult = (tempX * tempX + tempY * tempY + tempZ * tempZ);

                        if (tempResult < result)
                        {
                            result = tempResult;
                        }
                    }
                }
            }

            return result;
        }
        #endregion

        #region probability function
        /// <summary>
        /// Maps a 32-bit value to a point count using fixed thresholds in ascending order: below
        /// the first gives 1, at or above the last gives 9. probLookup uses the first, third, fifth
        /// and seventh of these thresholds, and probLookup2 only the fifth.
        /// </summary>
        public static uint probLookup9(uint value)
        {
            if (value < 393325350)
                return 1;
            if (value < 1022645910)
                return 2;
            if (value < 1861739990)
                return 3;
            if (value < 2700834071)
                return 4;
            if (value < 3372109335)
                return 5;
            if (value < 3819626178)
                return 6;
            if (value < 4075350088)
                return 7;
            if (value < 4203212043)
                return 8;
            return 9;
        }

        /// <summary>
        /// Example: 0 gives 1, 2,000,000,000 gives 3, and uint.MaxValue gives 5.
        /// </summary>
        public static uint probLookup(uint value)
        {
            if (value < 393325350)
                return 1;
            if (value < 1861739990)
                return 2;
            if (value < 3372109335)
                return 3;
            if (value < 4075350088)
                return 4;
            return 5;
        }

        /// <summary>
        /// Returns 1 below the threshold and 2 at or above it; this is the choice behind
        /// probFuntion 1.
        /// </summary>
        public static uint probLookup2(uint value)
        {
            if (value < 3372109335)
                return 1;
            return 2;
        }
        #endregion

        #region randomNumberGeneration

        /// <summary>
        /// An int times a uint is computed as long in C#, so the product fits without overflow. The
        /// % 2^32 then keeps the low 32 bits before the cast. Example: 0 maps to 12345.
        /// </summary>
        public static uint lcgRandom(uint lastValue)
        {
            return (uint)((1103515245 * lastValue + 12345) % 4294967296);
        }

        /// <summary>
        /// Each input is xored in and then multiplied by the prime, with uint products wrapping
        /// around in the default unchecked context.
        /// </summary>
        static uint Hash3D(uint x, uint y, uint z)
        {
            return (uint)((((FNV_offset ^ x) * FNV_prime ^ y) * FNV_prime ^ z) * FNV_prime);
        }

        /// <summary>
        /// Two-input form of the same hash; every cell seed in this class, 2D and 3D, comes from
        /// it.
        /// </summary>
        static uint Hash2D(uint x, uint y)
        {
            return (uint)(((FNV_offset ^ x) * FNV_prime ^ y) * FNV_prime);
        }
        
        #endregion
    }

}
