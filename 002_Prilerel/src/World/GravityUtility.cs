/*
 * Works out a velocity for one step of movement in a voxel world. ApplyGravity first passes the
 * velocity to AdjustVelocityForAntiGrav. That method scans up to 16 voxels along ±Y, ±X and ±Z
 * from the position, and from adjacent columns, looking for AntiGravity voxels, and pushes the
 * velocity away from any it finds. If any of those scans set inAntiGrav, the normal pull along the
 * caller's down vector is skipped, and then each component is clamped to ±32. The scan helpers
 * read World.WORLD.VoxelAt and the terrain codex's Walkable table, stop at the first voxel whose
 * entry is false, and report the hit distance through a ref count that callers reset before every
 * probe.
 */
using System;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.World;
using Xna = Microsoft.Xna.Framework;

namespace Prilerel.World
{
    public static class GravityUtility
    {
        public const float PLAYERJUMPVELOCITY = -8.0f;
        /// <summary>
        /// Acceleration scale for the gravity step. With adjust 0.1 and a unit down vector,
        /// ApplyGravity adds 1.0 to the velocity per call.
        /// </summary>
        public const float PLAYERGRAVITY = 10.0f;
        public const float GRAVMAXSPEED = 16.0f;
        /// <summary>
        /// HALFGRAV, QUARTERGRAV and EIGHTHGRAV are 1/2, 1/4 and 1/8 of GRAVMAXSPEED (16), not of
        /// PLAYERGRAVITY (10).
        /// </summary>
        public const float HALFGRAV = 8.0f;
        public const float QUARTERGRAV = 4.0f;
        public const float EIGHTHGRAV = 2.0f;
        public const float PLAYERJETHORIZONTALSPEED = 10.0f;
        public const float PLAYERRUNSPEED = 5.0f;
        /// <summary>
        /// Also serves as the damping rate when anti-gravity pushes from both sides of one
        /// horizontal axis.
        /// </summary>
        public const float PLAYERWALKSPEED = 1.0f;
        public const float ROTATIONSPEED = 0.2f;
        public const float DAMAMGESPEEDSQUARED = 256.0f;
        /// <summary>
        /// Negative on purpose: the clamps use it as the lower bound and its negation as the upper
        /// bound, so every component ends in [-32, 32].
        /// </summary>
        public const float TERMINALVELOCITY = -32.0f;
        /// <summary>
        /// Returns the new velocity and sets inAntiGrav when any anti-gravity influence was found.
        /// The anti-gravity pass is given Xna.Vector3.Down, while the gravity step uses the
        /// caller's down vector.
        /// </summary>
        public static Xna.Vector3 ApplyGravity(Vector3d curPosition, Xna.Vector3 curVelocity, Xna.Vector3 down, float adjust, out bool inAntiGrav)
        {
            curVelocity = GravityUtility.AdjustVelocityForAntiGrav(curPosition, curVelocity, Xna.Vector3.Down, adjust, out inAntiGrav);
            // Any hit, including one found only along X or Z, suppresses the whole gravity step,
            // not just its vertical part.
            if (!inAntiGrav)
                curVelocity += down * (PLAYERGRAVITY * adjust);

            // The clamp is per component, so it bounds a box, not the speed. For example, (40,
            // -50, 3) becomes (32, -32, 3), and a diagonal speed can still reach about 55.4.
            curVelocity.X = Math.Min(Math.Max(curVelocity.X, TERMINALVELOCITY), -TERMINALVELOCITY);
            curVelocity.Y = Math.Min(Math.Max(curVelocity.Y, TERMINALVELOCITY), -TERMINALVELOCITY);
            curVelocity.Z = Math.Min(Math.Max(curVelocity.Z, TERMINALVELOCITY), -TERMINALVELOCITY);
            return curVelocity;
        }
        /// <summary>
        /// Probes six directions, each from the position and then from up to four neighbouring
        /// columns, and turns the hits into pushes. Only the side a hit came from matters; the
        /// distance found never scales the push.
        /// </summary>
        private static Xna.Vector3 AdjustVelocityForAntiGrav(Vector3d curPosition, Xna.Vector3 curVelocity, Xna.Vector3 direction, float adjust, out bool inAntiGrav)
        {
            inAntiGrav = false;
            // Scan length for every probe. It also bounds the vertical axis value computed near
            // the end.
            int maxAntigravFind = 16;
            // Find any nearby antigrav voxels and adjust velocity.
            Vector3i iPos = new Vector3i(curPosition);
            Vector3i iPos_Down = iPos;

            int down = maxAntigravFind;
            // Despite the name, dy = -1 scans toward lower Y, and the hit distance lands in down.
            ZalbeTo.VoxelType antiGravAbove = findBlockWithinRange_UD(iPos, ref down, -1);
            switch (antiGravAbove)
            {
                // The centre column accepts PermaAnti as well as AntiGravity. Neighbour hits of
                // PermaAnti are discarded further down.
                case ZalbeTo.VoxelType.AntiGravity:
                case ZalbeTo.VoxelType.PermaAnti:
                    break;
                default:
                    #region Adjacent Down
                    // Neighbour probes run in the order Z-1, Z+1, X+1, X-1. Each one runs only
                    // when the previous probe did not find AntiGravity at a distance above 0, so
                    // the first qualifying neighbour wins. A distance of 0 means the neighbour
                    // voxel at the start height is itself the hit, and that is rejected.
                    iPos_Down.Z = iPos.Z - 1;
                    down = maxAntigravFind;
                    antiGravAbove = findBlockWithinRange_UD(iPos_Down, ref down, -1);
                    if ((antiGravAbove != ZalbeTo.VoxelType.AntiGravity) || (down == 0))
                    {
                        iPos_Down.Z = iPos.Z + 1;
                        down = maxAntigravFind;
                        antiGravAbove = findBlockWithinRange_UD(iPos_Down, ref down, -1);
                        if ((antiGravAbove != ZalbeTo.VoxelType.AntiGravity) || (down == 0))
                        {
                            iPos_Down.Z = iPos.Z;
                            iPos_Down.X = iPos.X + 1;
                            down = maxAntigravFind;
                            antiGravAbove = findBlockWithinRange_UD(iPos_Down, ref down, -1);
                            if ((antiGravAbove != ZalbeTo.VoxelType.AntiGravity) || (down == 0))
                            {
                                iPos_Down.X = iPos.X - 1;
                                down = maxAntigravFind;
                                antiGravAbove = findBlockWithinRange_UD(iPos_Down, ref down, -1);
                                // The last probe rejects only a distance of 0. Any other type it
                                // reports, such as a solid block, is kept, but later only
                                // AntiGravity and PermaAnti count.
                                if (down == 0)
                                    antiGravAbove = ZalbeTo.VoxelType.Air;
                            }
                        }
                    }
                    #endregion
                    // A PermaAnti result here can only come from a neighbour, because a centre
                    // PermaAnti took the other switch branch. So only a PermaAnti in the centre
                    // column counts as above.
                    if (antiGravAbove == ZalbeTo.VoxelType.PermaAnti)
                        antiGravAbove = ZalbeTo.VoxelType.Air;
                    break;
            }

            int up = maxAntigravFind;
            // Scans toward higher Y into up. A PermaAnti stops this scan but is never counted,
            // because belowIsAntiGrav tests AntiGravity only.
            ZalbeTo.VoxelType antiGravBelow = findBlockWithinRange_UD(iPos, ref up, 1);
            if (antiGravBelow != ZalbeTo.VoxelType.AntiGravity)
            {
                #region Adjacent Up
                iPos_Down.Z = iPos.Z - 1;
                up = maxAntigravFind;
                antiGravBelow = findBlockWithinRange_UD(iPos_Down, ref up, 1);
                if ((antiGravBelow != ZalbeTo.VoxelType.AntiGravity) || (up == 0))
                {
                    iPos_Down.Z = iPos.Z + 1;
                    up = maxAntigravFind;
                    antiGravBelow = findBlockWithinRange_UD(iPos_Down, ref up, 1);
                    if ((antiGravBelow != ZalbeTo.VoxelType.AntiGravity) || (up == 0))
                    {
                        iPos_Down.Z = iPos.Z;
                        iPos_Down.X = iPos.X + 1;
                        up = maxAntigravFind;
                        antiGravBelow = findBlockWithinRange_UD(iPos_Down, ref up, 1);
                        if ((antiGravBelow != ZalbeTo.VoxelType.AntiGravity) || (up == 0))
                        {
                            iPos_Down.X = iPos.X - 1;
                            up = maxAntigravFind;
                            antiGravBelow = findBlockWithinRange_UD(iPos_Down, ref up, 1);
                            if (up == 0)
                                antiGravBelow = ZalbeTo.VoxelType.Air;
                        }
                    }
                }
                #endregion
            }

            int left = maxAntigravFind;
            // Reset, because the vertical chains left iPos_Down moved.
            iPos_Down = iPos;
            // Scans -X into antiGravRight, counting with left; neighbour probes vary Y and then Z.
            // Unlike the vertical scan, PermaAnti stops this scan only if its Walkable entry is
            // false.
            ZalbeTo.VoxelType antiGravRight = findBlockWithinRange_EW(iPos_Down, ref left, -1);
            if (antiGravRight != ZalbeTo.VoxelType.AntiGravity)
            {
                #region Adjacent Left
                iPos_Down.Y = iPos.Y - 1;
                left = maxAntigravFind;
                antiGravRight = findBlockWithinRange_EW(iPos_Down, ref left, -1);
                if ((antiGravRight != ZalbeTo.VoxelType.AntiGravity) || (left == 0))
                {
                    iPos_Down.Y = iPos.Y + 1;
                    left = maxAntigravFind;
                    antiGravRight = findBlockWithinRange_EW(iPos_Down, ref left, -1);
                    if ((antiGravRight != ZalbeTo.VoxelType.AntiGravity) || (left == 0))
                    {
                        iPos_Down.Y = iPos.Y;
                        iPos_Down.Z = iPos.Z - 1;
                        left = maxAntigravFind;
                        antiGravRight = findBlockWithinRange_EW(iPos_Down, ref left, -1);
                        if ((antiGravRight != ZalbeTo.VoxelType.AntiGravity) || (left == 0))
                        {
                            iPos_Down.Z = iPos.Z + 1;
                            left = maxAntigravFind;
                            antiGravRight = findBlockWithinRange_EW(iPos_Down, ref left, -1);
                            if (left == 0)
                                antiGravRight = ZalbeTo.VoxelType.Air;
                        }
                    }
                }
                #endregion
            }

            int right = maxAntigravFind;
            iPos_Down = iPos;
            // The mirror scan toward +X, whose result is stored as antiGravLeft.
            ZalbeTo.VoxelType antiGravLeft = findBlockWithinRange_EW(iPos_Down, ref right, 1);
            if (antiGravLeft != ZalbeTo.VoxelType.AntiGravity)
            {
                #region Adjacent Left
                iPos_Down.Y = iPos.Y - 1;
                right = maxAntigravFind;
                antiGravLeft = findBlockWithinRange_EW(iPos_Down, ref right, 1);
                if ((antiGravLeft != ZalbeTo.VoxelType.AntiGravity) || (right == 0))
                {
                    iPos_Down.Y = iPos.Y + 1;
                    right = maxAntigravFind;
                    antiGravLeft = findBlockWithinRange_EW(iPos_Down, ref right, 1);
                    if ((antiGravLeft != ZalbeTo.VoxelType.AntiGravity) || (right == 0))
                    {
                        iPos_Down.Y = iPos.Y;
                        iPos_Down.Z = iPos.Z - 1;
                        right = maxAntigravFind;
                        antiGravLeft = findBlockWithinRange_EW(iPos_Down, ref right, 1);
                        if ((antiGravLeft != ZalbeTo.VoxelType.AntiGravity) || (right == 0))
                        {
                            iPos_Down.Z = iPos.Z + 1;
                            right = maxAntigravFind;
                            antiGravLeft = findBlockWithinRange_EW(iPos_Down, ref right, 1);
                            if (right == 0)
                                antiGravLeft = ZalbeTo.VoxelType.Air;
                        }
                    }
                }
                #endregion
            }

            int forward = maxAntigravFind;
            iPos_Down = iPos;
            // Scans -Z into antiGravForward; neighbour probes vary Y and then X.
            ZalbeTo.VoxelType antiGravForward = findBlockWithinRange_NS(iPos_Down, ref forward, -1);
            if (antiGravForward != ZalbeTo.VoxelType.AntiGravity)
            {
                #region Adjacent Forward
                iPos_Down.Y = iPos.Y - 1;
                forward = maxAntigravFind;
                antiGravForward = findBlockWithinRange_NS(iPos_Down, ref forward, -1);
                if ((antiGravForward != ZalbeTo.VoxelType.AntiGravity) || (forward == 0))
                {
                    iPos_Down.Y = iPos.Y + 1;
                    forward = maxAntigravFind;
                    antiGravForward = findBlockWithinRange_NS(iPos_Down, ref forward, -1);
                    if ((antiGravForward != ZalbeTo.VoxelType.AntiGravity) || (forward == 0))
                    {
                        iPos_Down.Y = iPos.Y;
                        iPos_Down.X = iPos.X - 1;
                        forward = maxAntigravFind;
                        antiGravForward = findBlockWithinRange_NS(iPos_Down, ref forward, -1);
                        if ((antiGravForward != ZalbeTo.VoxelType.AntiGravity) || (forward == 0))
                        {
                            iPos_Down.X = iPos.X + 1;
                            forward = maxAntigravFind;
                            antiGravForward = findBlockWithinRange_NS(iPos_Down, ref forward, -1);
                            if (forward == 0)
                                antiGravForward = ZalbeTo.VoxelType.Air;
                        }
                    }
                }
                #endregion
            }

            int backward = maxAntigravFind;
            iPos_Down = iPos;
            // The mirror scan toward +Z.
            ZalbeTo.VoxelType antiGravBackward = findBlockWithinRange_NS(iPos_Down, ref backward, 1);
            if (antiGravBackward != ZalbeTo.VoxelType.AntiGravity)
            {
                #region Adjacent Backward
                iPos_Down.Y = iPos.Y - 1;
                backward = maxAntigravFind;
                antiGravBackward = findBlockWithinRange_NS(iPos_Down, ref backward, 1);
                if ((antiGravBackward != ZalbeTo.VoxelType.AntiGravity) || (backward == 0))
                {
                    iPos_Down.Y = iPos.Y + 1;
                    backward = maxAntigravFind;
                    antiGravBackward = findBlockWithinRange_NS(iPos_Down, ref backward, 1);
                    if ((antiGravBackward != ZalbeTo.VoxelType.AntiGravity) || (backward == 0))
                    {
                        iPos_Down.Y = iPos.Y;
                        iPos_Down.X = iPos.X - 1;
                        backward = maxAntigravFind;
                        antiGravBackward = findBlockWithinRange_NS(iPos_Down, ref backward, 1);
                        if ((antiGravBackward != ZalbeTo.VoxelType.AntiGravity) || (backward == 0))
                        {
                            iPos_Down.X = iPos.X + 1;
                            backward = maxAntigravFind;
                            antiGravBackward = findBlockWithinRange_NS(iPos_Down, ref backward, 1);
                            if (backward == 0)
                                antiGravBackward = ZalbeTo.VoxelType.Air;
                        }
                    }
                }
                #endregion
            }

            // When both vertical sides are anti-gravity, inAntiGrav is set and Y is left
            // unchanged, so the body keeps its current vertical speed without gravity.
            bool aboveIsAntiGrav = (antiGravAbove == ZalbeTo.VoxelType.AntiGravity) || (antiGravAbove == ZalbeTo.VoxelType.PermaAnti);
            bool belowIsAntiGrav = antiGravBelow == ZalbeTo.VoxelType.AntiGravity;
            if (aboveIsAntiGrav && belowIsAntiGrav)
                inAntiGrav = true;
            else if (aboveIsAntiGrav || belowIsAntiGrav)
            {
                // A hit sets down or up to a value from 0 to 15, so this axis lies in -16..-1 for
                // a hit found scanning toward lower Y and in 1..16 for one found toward higher Y.
                // For example, a hit 3 voxels toward lower Y gives -(16 - 3) = -13.
                int antiGravAxis = -(maxAntigravFind - down);
                if (antiGravBelow == ZalbeTo.VoxelType.AntiGravity)
                    antiGravAxis = maxAntigravFind - up;
                if (antiGravAxis < 0)
                {
                    inAntiGrav = true;
                    // A negative axis pushes toward +Y, away from the hit. For example, Y -6 with
                    // adjust 0.5 becomes -2, and the clamp keeps it within ±8.
                    curVelocity.Y += HALFGRAV * adjust;
                    curVelocity.Y = Math.Min(Math.Max(curVelocity.Y, -HALFGRAV), HALFGRAV);
                }
                else if (antiGravAxis > 0)
                {
                    inAntiGrav = true;
                    // A positive axis pushes toward -Y, away from a hit found scanning upward,
                    // with the same ±8 clamp.
                    curVelocity.Y -= HALFGRAV * adjust;
                    curVelocity.Y = Math.Min(Math.Max(curVelocity.Y, -HALFGRAV), HALFGRAV);
                }
                else
                    curVelocity.Y = Math.Min(Math.Max(curVelocity.Y, -QUARTERGRAV), QUARTERGRAV);
            }

            if ((antiGravLeft == ZalbeTo.VoxelType.AntiGravity) || (antiGravRight == ZalbeTo.VoxelType.AntiGravity))
            {
                // Horizontal hits also set inAntiGrav, which is what makes ApplyGravity skip
                // gravity entirely.
                inAntiGrav = true;
                if ((antiGravRight == ZalbeTo.VoxelType.AntiGravity) && (antiGravLeft == ZalbeTo.VoxelType.AntiGravity))
                    curVelocity.X *= (1.0f - (PLAYERWALKSPEED * adjust));
                else
                {
                    // antiGravRight was found scanning toward -X, so it pushes +X, away from that
                    // hit.
                    if (antiGravRight == ZalbeTo.VoxelType.AntiGravity)
                        curVelocity.X += (HALFGRAV * adjust);
                    else
                        curVelocity.X -= (HALFGRAV * adjust);
                    // For example, X of 7 with adjust 0.5 becomes 11 and is clamped to 8.
                    curVelocity.X = Math.Min(Math.Max(curVelocity.X, -HALFGRAV), HALFGRAV);
                }
            }

            if ((antiGravForward == ZalbeTo.VoxelType.AntiGravity) || (antiGravBackward == ZalbeTo.VoxelType.AntiGravity))
            {
                inAntiGrav = true;
                // Opposite hits damp Z the same way X is damped.
                if ((antiGravForward == ZalbeTo.VoxelType.AntiGravity) && (antiGravBackward == ZalbeTo.VoxelType.AntiGravity))
                    curVelocity.Z *= 1.0f - (PLAYERWALKSPEED * adjust);
                else
                {
                    // antiGravForward was found scanning toward -Z, so it pushes +Z, away from
                    // that hit.
                    if (antiGravForward == ZalbeTo.VoxelType.AntiGravity)
                        curVelocity.Z += HALFGRAV * adjust;
                    else
                        curVelocity.Z -= HALFGRAV * adjust;
                    curVelocity.Z = Math.Min(Math.Max(curVelocity.Z, -HALFGRAV), HALFGRAV);
                }
            }
            return curVelocity;
        }
        /// <summary>
        /// Walks from iPos along iUnitDirection and returns the first voxel that is non-walkable or
        /// PermaAnti, setting steps to that voxel's index. On a miss it returns Air and leaves
        /// steps as the caller passed it.
        /// </summary>
        public static ZalbeTo.VoxelType findBlockWithinRange(Vector3i iPos, Vector3i iUnitDirection, ref int steps)
        {
            for (int i = 0; i < steps; i++)
            {
                ZalbeTo.VoxelType block = (ZalbeTo.VoxelType)World.WORLD.VoxelAt(iPos);
                // The voxel type's byte value indexes the codex's Walkable table, so every type
                // must fit that table.
                if (!TerrainSystem.VET_TerrainSystem._voxelCodex.Walkable[(byte)block] || (block == ZalbeTo.VoxelType.PermaAnti))
                {
                    steps = i;
                    return block;
                }
                iPos += iUnitDirection;
                // The bounds check comes after the step, so a Y outside 0..127 is never read.
                // Leaving range ends the scan as a miss.
                if ((iPos.Y >= 128) || (iPos.Y < 0))
                    break;
            }
            return ZalbeTo.VoxelType.Air;
        }
        public static ZalbeTo.VoxelType findBlockWithinRange_UD(Vector3i iPos, ref int steps, int dy)
        {
            // The step count is clamped so the scan stays within Y 1..128. At Y = 5 a downward
            // scan allows 4 steps, and at Y = 120 an upward scan allows 8. When nothing is found,
            // steps keeps this clamped value rather than the caller's value, and the callers read
            // it as a distance.
            steps = Math.Min(steps, dy < 0 ? iPos.Y - 1 : 128 - iPos.Y);
            // Step 0 reads the start voxel itself. A hit there reports distance 0, which the
            // neighbour probes in AdjustVelocityForAntiGrav treat as no hit.
            for (int i = 0; i < steps; i++)
            {
                ZalbeTo.VoxelType block = (ZalbeTo.VoxelType)World.WORLD.VoxelAt(iPos);
                if (!TerrainSystem.VET_TerrainSystem._voxelCodex.Walkable[(byte)block] || (block == ZalbeTo.VoxelType.PermaAnti))
                {
                    steps = i;
                    return block;
                }
                iPos.Y += dy;
            }
            return ZalbeTo.VoxelType.Air;
        }
        /// <summary>
        /// Scans along X by dx and stops only on a voxel whose Walkable entry is false. There is no
        /// bounds clamp, and a miss returns Air with steps unchanged.
        /// </summary>
        public static ZalbeTo.VoxelType findBlockWithinRange_EW(Vector3i iPos, ref int steps, int dx)
        {
            for (int i = 0; i < steps; i++)
            {
                ZalbeTo.VoxelType block = (ZalbeTo.VoxelType)World.WORLD.VoxelAt(iPos);
                if (!TerrainSystem.VET_TerrainSystem._voxelCodex.Walkable[(byte)block])
                {
                    steps = i;
                    return block;
                }
                iPos.X += dx;
            }
            return ZalbeTo.VoxelType.Air;
        }
        /// <summary>
        /// Same as the X scan, but along Z by dz. A hit sets steps to its index, and a miss returns
        /// Air.
        /// </summary>
        public static ZalbeTo.VoxelType findBlockWithinRange_NS(Vector3i iPos, ref int steps, int dz)
        {
            for (int i = 0; i < steps; i++)
            {
                ZalbeTo.VoxelType block = (ZalbeTo.VoxelType)World.WORLD.VoxelAt(iPos);
                if (!TerrainSystem.VET_TerrainSystem._voxelCodex.Walkable[(byte)block])
                {
                    steps = i;
                    return block;
                }
                iPos.Z += dz;
            }
            return ZalbeTo.VoxelType.Air;
        }
    }
}
