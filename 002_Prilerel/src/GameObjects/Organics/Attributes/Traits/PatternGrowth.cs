/*
 * Grows coral-like paths from fixed direction sequences. The constructor picks one sequence per
 * branch from a shared static pool and wraps each in a DirectionSet. GrowAction then walks every
 * branch outward from a start position and checks the voxel at each step. RandomList is filled on
 * the first construction and shared by all later instances.
 */
using System;
using System.Collections.Generic;
using Prilerel.GameObjects.Organics.Attributes.Aspects;
using Prilerel.Helpers;
using Prilerel.Primitive;
using Prilerel.World;

namespace Prilerel.GameObjects.Organics.Attributes.Traits
{
    public class PatternGrowth : GrowthTrait
    {
        #region CoralResources
        public static List<DirectionCode> CoralBaseOne = new List<DirectionCode> { DirectionCode.RIGHT, DirectionCode.BACK, DirectionCode.BACK, DirectionCode.RIGHT, DirectionCode.RIGHT };
        public static List<DirectionCode> CoralBaseTwo = new List<DirectionCode> { DirectionCode.UP, DirectionCode.RIGHT, DirectionCode.UP, DirectionCode.UP, DirectionCode.DOWN, DirectionCode.UP };
        public static List<DirectionCode> CoralBaseThree = new List<DirectionCode> { DirectionCode.RIGHT, DirectionCode.RIGHT, DirectionCode.LEFT, DirectionCode.LEFT, DirectionCode.DOWN, DirectionCode.UP };
        public static List<DirectionCode> CoralBaseFour = new List<DirectionCode> { DirectionCode.FRONT, DirectionCode.RIGHT, DirectionCode.FRONT, DirectionCode.RIGHT, DirectionCode.BACK, DirectionCode.RIGHT, DirectionCode.LEFT };
        public static List<DirectionCode> CoralFlower = new List<DirectionCode> { DirectionCode.UP, DirectionCode.RIGHT, DirectionCode.BACK, DirectionCode.RIGHT, DirectionCode.FRONT, DirectionCode.FRONT, DirectionCode.RIGHT, DirectionCode.LEFT, DirectionCode.LEFT, DirectionCode.RIGHT, DirectionCode.UP, DirectionCode.UP, DirectionCode.RIGHT };
        public static List<List<DirectionCode>> RandomList = new List<List<DirectionCode>>();
        #endregion

        #region Properties
        public List<DirectionSet> Branches { get; protected set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Makes a new pattern growth
        /// </summary>
        /// <param name="branches">How many paths will proceed from the first</param>
        public PatternGrowth(int patternNum, int branches)
        {
            Branches = new List<DirectionSet>();
            // The fill order makes index 0 CoralFlower and indices 1 to 4 CoralBaseOne to
            // CoralBaseFour, and patternNum indexes by that order.
            if (RandomList.Count == 0)
            {
                RandomList.Add(CoralFlower);
                RandomList.Add(CoralBaseOne);
                RandomList.Add(CoralBaseTwo);
                RandomList.Add(CoralBaseThree);
                RandomList.Add(CoralBaseFour);
            }
            for (int ND = 0; ND < branches; ND++)
            {
                int RandomInt = 0;

                //Determines which path will be used to grow the coral based on the int given to the method
                if (patternNum == 0)
                {
                    RandomInt = GlobalHelpers.GlobalRandom.Next(RandomList.Count);
                }
                else
                {
                    // A nonzero patternNum is used directly as the index, so 1 to 4 pick a base
                    // pattern, CoralFlower is reached only through the random case, and a negative
                    // value or one of 5 or more makes the list index throw.
                    RandomInt = patternNum;
                }
                // The first branch gets 0 as the second DirectionSet argument; branch ND gets ND
                // plus the first branch's direction count divided by the branch count, capped at
                // that count. With 3 branches and a 13-entry first branch, branch 1 gets min(13, 1
                // + 4) = 5 and branch 2 gets min(13, 6) = 6. The division runs only when there are
                // at least two branches.
                Branches.Add(new DirectionSet(RandomList[RandomInt], ND == 0 ? 0 : Math.Min(Branches[0].Directions.Count, ND + (Branches[0].Directions.Count / branches))));
            }
        }
        #endregion

        public GrowthResult GrowAction(Vector3i pos)
        {
            Vector3i NewPosition;
            foreach(DirectionSet X in Branches)
            {
                NewPosition = pos;
                foreach(DirectionCode Y in X.Directions)
                {
                    // Offsets accumulate along one branch, and each branch restarts from pos; the
                    // first Anamoly voxel on any branch ends the search with CACHE, otherwise
                    // FALSE.
                    NewPosition += DirectionCodeDecoder.getVector3iForCode(Y);
                    if (((ZalbeTo.VoxelType)World.World.WORLD.VoxelAt(NewPosition)) == ZalbeTo.VoxelType.Anamoly)
                    {
                        return GrowthResult.CACHE;
                    }
                }
            }
            return GrowthResult.FALSE;
        }
    }
}
