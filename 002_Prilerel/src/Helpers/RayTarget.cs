/*
 * Finds the voxel a view ray points at by stepping cell by cell through the world grid from the
 * eye position. FindTarget does the walk and returns the first targetable cell together with the
 * passable cell before it. FindVoxelTarget runs FindTarget and then intersects the ray with that
 * cell's box to get an exact point. FindTarget_ActiveVoxel repeats the walk but also stops just
 * past a passable cell that borders a given active voxel, with CanTarget_ActiveVoxel deciding each
 * cell.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using Prilerel.World;
using Prilerel.GameObjects;

namespace Prilerel.Helpers
{
    public class RayTarget
    {
        /// <summary>
        /// Sine of 20 degrees, about 0.342, the look-component threshold CanTarget_ActiveVoxel uses
        /// to choose which sides of the active voxel to test.
        /// </summary>
        private static float newAng = (float) Math.Sin(MathHelper.ToRadians(20));

        public static bool FindTarget(float maxDist, out Vector3i? current, out Vector3i? adjacent, out float distance, Vector3 lookVector, Vector3 eyePosition)
        {
            bool hit = false;
            current = null;
            adjacent = null;
            distance = 0;

            var targetBlock = new Vector3i(eyePosition);

            // A zero component counts as negative; the 0.00001 clamp below caps its per-cell value
            // at 100000 instead of dividing by zero.
            Vector3i step = new Vector3i(lookVector.X > 0 ? 1 : -1, lookVector.Y > 0 ? 1 : -1, lookVector.Z > 0 ? 1 : -1);

            // tMax holds, per axis, the ray parameter needed to cross one whole cell, 1 over the
            // absolute look component, so a component of 0.5 gives 2.
            Vector3 tMax = new Vector3(1 / MathHelper.Max((float)Math.Abs(lookVector.X), 0.00001f), 1 / MathHelper.Max((float)Math.Abs(lookVector.Y), 0.00001f), 1 / MathHelper.Max((float)Math.Abs(lookVector.Z), 0.00001f));
            // dist starts as the fraction of the eye's cell already passed on each axis. For
            // positive steps it is flipped to the fraction still ahead, then scaled by tMax into
            // the ray parameter of the first boundary crossing: eye X 3.25 stepping positive with
            // X component 0.5 gives (1 - 0.25) * 2 = 1.5.
            Vector3 dist = new Vector3(eyePosition.X - (int)(eyePosition.X), eyePosition.Y - (int)(eyePosition.Y), eyePosition.Z - (int)(eyePosition.Z));
            if (step.X > 0) { dist.X = 1 - dist.X; }
            if (step.Y > 0) { dist.Y = 1 - dist.Y; }
            if (step.Z > 0) { dist.Z = 1 - dist.Z; }

            dist *= tMax;

            while (distance < maxDist)
            {
                // adjacent holds the cell the walk is leaving, so after a hit it names the cell
                // the ray entered the target from.
                adjacent = targetBlock;
                // The axis with the smallest next crossing is stepped; on a tie the later axis in
                // X, Y, Z order wins.
                if (dist.X < dist.Y)
                {
                    if (dist.X < dist.Z)
                    {
                        targetBlock.X += step.X;
                        dist.X += tMax.X;
                        // distance grows by the stepped axis's absolute look component, 1 / tMax,
                        // not by the ray length; with a unit look vector along X each step adds
                        // exactly 1.
                        distance += (1 / tMax.X);
                    } else {
                        targetBlock.Z += step.Z;
                        dist.Z += tMax.Z;
                        distance += (1 / tMax.Z);
                    }
                } else
                {
                    if (dist.Y < dist.Z)
                    {
                        targetBlock.Y += step.Y;
                        dist.Y += tMax.Y;
                        distance += (1 / tMax.Y);
                    } else {
                        targetBlock.Z += step.Z;
                        dist.Z += tMax.Z;
                        distance += (1 / tMax.Z);
                    }
                }
                if (distance > maxDist)
                {
                    break;
                }
                if (CanTarget(targetBlock))
                {
                    current = targetBlock;
                    // Because adjacent is set on every pass, the hit counts only when the previous
                    // cell is not targetable. A walk that starts inside a solid voxel next to
                    // another solid one stops with no hit.
                    hit = adjacent == null || !CanTarget(adjacent.Value);
                    break;
                }
            }
            if (hit == false)
            {
                current = null;
                adjacent = null;
            } else
            {
                // A hit whose cell or entry cell has Y of 128 or more is discarded and reported as
                // a miss.
                if (current.Value.Y >= 128 || adjacent.Value.Y >= 128)
                {
                    current = null;
                    adjacent = null;
                    hit = false;
                }
            }
            return hit;
        }

        public static bool CanTarget(Vector3i position)
        {
            ZalbeTo.VoxelType voxelType = (ZalbeTo.VoxelType)World.World.WORLD.VoxelAt(position);
            // Cells of type None or AntiGravity let the ray pass; every other type stops it.
            return voxelType != ZalbeTo.VoxelType.None && voxelType != ZalbeTo.VoxelType.AntiGravity;
        }

        public static bool FindVoxelTarget(out Vector3i? voxHit, out Vector3 targetPoint, Vector3 eyePosition, Vector3 lookVector, float maxRange)
        {
            Vector3i? dummy;
            return FindVoxelTarget(out voxHit, out dummy, out targetPoint, eyePosition, lookVector, maxRange);
        }

        public static bool FindVoxelTarget(out Vector3i? voxHit, out Vector3i? adjacentVoxHit, out Vector3 targetPoint, Vector3 eyePosition, Vector3 lookVector, float maxRange)
        {
            BoundingBox voxelBox = new BoundingBox();
            Ray ray = new Ray();
            float dist = 0;

            if (RayTarget.FindTarget(maxRange, out voxHit, out adjacentVoxHit, out dist, lookVector, eyePosition))
            {
                Vector3 voxPos = voxHit.Value.asVector3();
                // The box is the hit cell shifted so the eye sits at the origin, matching the
                // default Ray's zero Position. It is grown by 0.02 on every side to 1.04 wide, so
                // rays that just touch an edge still intersect.
                voxelBox.Min = voxPos - eyePosition - 0.02f * Vector3.One;
                voxelBox.Max = voxelBox.Min + 1.04f * Vector3.One;

                ray.Direction = lookVector;
                float? intersect = voxelBox.Intersects(ray);
                if (intersect != null)
                {
                    // Intersects returns the ray parameter in units of lookVector's length, so
                    // scaling lookVector by it and adding the eye gives the world-space point on
                    // the box surface.
                    targetPoint = lookVector * intersect.Value + eyePosition;
                    return true;
                } else
                {//if we shot at a voxel but missed it's bounding box, cast out to max distance and render a target at end of ray
                    // voxHit and adjacentVoxHit keep FindTarget's cells here even though false is
                    // returned.
                    targetPoint = lookVector * maxRange + eyePosition;
                    return false;
                }
            } else
            {//if we didn't shoot and voxel, we cast out to max distance and render a target at end of ray
                targetPoint = lookVector * maxRange + eyePosition;
                return false;
            }
        }

        /// <summary>
        /// Walks like FindTarget, but a passable cell bordering activeVoxel on a side the look
        /// direction allows sets isActiveNeighbor. The walk then takes one more step and returns
        /// that next cell as current, with the bordering cell as adjacent, whatever the next cell
        /// holds, unless maxDist or the Y limit intervenes.
        /// </summary>
        public static bool FindTarget_ActiveVoxel(float maxDist, out Vector3i? current, out Vector3i? adjacent, out float distance, Vector3 lookVector, Vector3 eyePosition, Vector3i activeVoxel, ref bool isActiveNeighbor)
        {
            isActiveNeighbor = false;
            bool hit = false;
            current = null;
            adjacent = null;
            distance = 0;

            var targetBlock = new Vector3i(eyePosition);

            Vector3i step = new Vector3i(lookVector.X > 0 ? 1 : -1, lookVector.Y > 0 ? 1 : -1, lookVector.Z > 0 ? 1 : -1);
            Vector3 tMax = new Vector3(1 / MathHelper.Max(Math.Abs(lookVector.X), 0.00001f), 1 / MathHelper.Max(Math.Abs(lookVector.Y), 0.00001f), 1 / MathHelper.Max(Math.Abs(lookVector.Z), 0.00001f));
            Vector3 dist = new Vector3(eyePosition.X - (int)(eyePosition.X), eyePosition.Y - (int)(eyePosition.Y), eyePosition.Z - (int)(eyePosition.Z));
            if (step.X > 0) { dist.X = 1 - dist.X; }
            if (step.Y > 0) { dist.Y = 1 - dist.Y; }
            if (step.Z > 0) { dist.Z = 1 - dist.Z; }

            dist = dist * tMax;

            while (distance < maxDist)
            {
                adjacent = targetBlock;
                if (dist.X < dist.Y)
                {
                    if (dist.X < dist.Z)
                    {
                        targetBlock.X += step.X;
                        dist.X += tMax.X;
                        distance += (1 / tMax.X);
                    } else {
                        targetBlock.Z += step.Z;
                        dist.Z += tMax.Z;
                        distance += (1 / tMax.Z);
                    }
                } else
                {
                    if (dist.Y < dist.Z)
                    {
                        targetBlock.Y += step.Y;
                        dist.Y += tMax.Y;
                        distance += (1 / tMax.Y);
                    } else {
                        targetBlock.Z += step.Z;
                        dist.Z += tMax.Z;
                        distance += (1 / tMax.Z);
                    }
                }
                if (distance > maxDist)
                {
                    break;
                }
                // Set on the previous pass, isActiveNeighbor means the cell just entered lies
                // beyond the bordering cell, and it is taken as the hit without a type check.
                if (isActiveNeighbor)
                {
                    current = targetBlock;
                    hit = true;
                    break;
                }
                else if (CanTarget_ActiveVoxel(targetBlock, activeVoxel, lookVector, ref isActiveNeighbor))
                {
                    //In order to fix bug where grappling hook can target blocks through voxels, exiting this branch
                    if (isActiveNeighbor == false)
                    {
                        current = targetBlock;
                        hit = adjacent == null || !CanTarget(adjacent.Value);
                        break;
                    }
                }
            }

            if (hit == false)
            {
                current = null;
                adjacent = null;
            } else
            {
                if (current.Value.Y >= 128 || adjacent.Value.Y >= 128)
                {
                    current = null;
                    adjacent = null;
                    hit = false;
                }
            }
            return hit;
        }

        /// <summary>
        /// Targetable cells return true with isActiveNeighbor false, so the caller treats them as
        /// ordinary hits. Passable cells return true only when one step from activeVoxel along an
        /// allowed axis, and false otherwise so the walk continues. Each check shifts activeVoxel
        /// one cell, compares, and shifts it back, so later checks start from the original cell. A
        /// look X of 0.9 tests only the X+ neighbor, while 0.1 tests both X+ and X-.
        /// </summary>
        public static bool CanTarget_ActiveVoxel(Vector3i position, Vector3i activeVoxel, Vector3 lookVector, ref bool isActiveNeighbor)
        {
            switch ((ZalbeTo.VoxelType)World.World.WORLD.VoxelAt(position))
            {
                case ZalbeTo.VoxelType.None:
                case ZalbeTo.VoxelType.AntiGravity:
                    if (lookVector.X >= -newAng) //test in X+ direction
                    {
                        activeVoxel.X++;
                        if (position == activeVoxel)
                        {
                            isActiveNeighbor = true;
                            return true;
                        } else
                        {
                            activeVoxel.X--;
                        }
                    }
                    if (lookVector.X <= newAng) //test in X- direction
                    {
                        activeVoxel.X--;
                        if (position == activeVoxel)
                        {
                            isActiveNeighbor = true;
                            return true;
                        } else
                        {
                            activeVoxel.X++;
                        }
                    }
                    if (lookVector.Y >= -newAng) //test in Y+ direction
                    {
                        activeVoxel.Y++;
                        if (position == activeVoxel)
                        {
                            isActiveNeighbor = true;
                            return true;
                        } else
                        {
                            activeVoxel.Y--;
                        }
                    }
                    if (lookVector.Y <= newAng) //test in Y- direction
                    {
                        activeVoxel.Y--;
                        if (position == activeVoxel)
                        {
                            isActiveNeighbor = true;
                            return true;
                        } else
                        {
                            activeVoxel.Y++;
                        }
                    }
                    if (lookVector.Z >= -newAng) //test in Z+ direction
                    {
                        activeVoxel.Z++;
                        if (position == activeVoxel)
                        {
                            isActiveNeighbor = true;
                            return true;
                        } else
                        {
                            activeVoxel.Z--;
                        }
                    }
                    if (lookVector.Z <= newAng) //test in Z- direction
                    {
                        activeVoxel.Z--;
                        if (position == activeVoxel)
                        {
                            isActiveNeighbor = true;
                            return true;
                        } else
                        {
                            activeVoxel.Z++;
                        }
                    }
                    return false;
                default:
                    isActiveNeighbor = false;
                    return true;
            }
        }
    }
}
