/*
 * Moves a point-like body through the voxel world by casting rays against padded boxes around
 * solid voxels and sliding along whatever it hits. TryToMove records the start position, and
 * SetupBoundingBoxes builds boxes for the non-walkable voxels in the region the move can reach. A
 * loop then asks FindShortestDistance for the nearest hit and advances to just short of it.
 * SurfaceTest picks the blocked axis, which is zeroed out of the remaining move, the direction and
 * the stored velocity. All work lives in fields and arrays of the one shared instance, so each
 * call overwrites the previous call's state.
 */
using System;
using System.Linq;
using Prilerel.World;
using Prilerel.Primitive;
using Microsoft.Xna.Framework;
using Prilerel.TerrainSystem;
using ZalbeTo;

namespace Prilerel.Helpers
{
    public class CollisionHelper
    {
        /// <summary>
        /// Shared instance whose scratch arrays are reused by every call to TryToMove.
        /// </summary>
        public static CollisionHelper Helper = new CollisionHelper();

        /// <summary>
        /// Padded boxes for solid voxels, in coordinates relative to the low corner of the scanned
        /// region; only the first boundingBoxCount entries are valid, and the array grows by ten
        /// slots whenever it is full.
        /// </summary>
        private BoundingBox[] boundingBoxes = new BoundingBox[125];
        /// <summary>
        /// One ray, nearest-hit distance and hit box index per tracked position, each read up to
        /// positionCount entries.
        /// </summary>
        private Ray[] rays = new Ray[3];
        private float[] distances = new float[3];
        private int[] indices = new int[3];
        private Vector3d[] playerPositions = new Vector3d[3];
        public Vector3i[] iPositions = new Vector3i[3];
        private VoxelType[] types = new VoxelType[3];

        /// <summary>
        /// Half-width of the padding added around each solid voxel on the axes other than the
        /// personal down axis.
        /// </summary>
        private const double MOVE_BOUNDING = 0.3;
        private const float MOVE_BOUNDINGF = (float)MOVE_BOUNDING;
        /// <summary>
        /// Gap kept between the body and a surface: stopping this far short keeps the next ray's
        /// origin outside the box, so its hit distance stays above zero and FindShortestDistance
        /// does not drop it.
        /// </summary>
        private const float EPSILON = 0.001f;
        private const double K_EPSILON = -0.4;
        private const double MAX_EPSILON = 1.49999;
        private const float CLOSE_EPSILON = -0.401f;
        private const float NUMBER_MAX_EPSILON = 1.499f;
        private const double FAR_EPSILON = -0.41;

        private int boundingBoxCount;
        private int positionCount;
        private Vector3d testPosition = new Vector3d(1, 1, 1);

        private Vector3d playerPosition;
        private Vector3d playerPersonalDown;
        private Vector3 personalDown;
        private Vector3 velocity;

        /// <summary>
        /// Returns the new position after moving by inMoveVector with collisions resolved. Only
        /// index 0 of playerPositions and iPositions is filled here from inPosition;
        /// inDPositionCount sets how many entries of the per-position arrays the helpers read. A
        /// zero move returns the input position unchanged.
        /// </summary>
        public Vector3 TryToMove(Vector3 inPosition, Vector3 inMoveVector, Vector3 inVelocity, int inDPositionCount, Vector3 inPersonalDown)
        {
            positionCount = inDPositionCount;
            playerPosition = new Vector3d(inPosition);
            playerPersonalDown = new Vector3d(inPersonalDown);
            personalDown = inPersonalDown;

            playerPositions[0] = playerPosition;
            iPositions[0].Set(playerPositions[0]);
            Vector3 moveVector = inMoveVector;
            velocity = inVelocity;
            float moveLength = moveVector.Length();
            if (moveLength != 0)
            {
                Vector3 moveDirection = Vector3.Normalize(moveVector);
                SetupBoundingBoxes(moveVector, moveDirection);

                // Worked slide: a move of (1,0,1) has length about 1.414 and direction
                // (0.707,0,0.707), and it hits an X face at distance 0.5. Travel is 0.499 along
                // the direction, about (0.353,0,0.353), so the remaining move is (0.647,0,0.647).
                // The X mask turns that into (0,0,0.647), the direction renormalizes to (0,0,1),
                // and the next pass continues along Z.
                while (true)
                {
                    float distance;
                    int triedShortestDistance = FindShortestDistance(out distance);
                    Vector3 travelVector;

                    // Sentinel from FindShortestDistance meaning no ray hit any box, so the full
                    // move is taken.
                    if (distance == 9999f)
                    {
                        if (moveLength > EPSILON)
                            playerPosition.AddVFloat(moveVector);
                        break;
                    }

                    // The hit lies beyond the remaining move, so travel the remainder less EPSILON
                    // and stop.
                    if (moveLength < distance)
                    {
                        if (moveLength > EPSILON)
                        {
                            travelVector = rays[triedShortestDistance].Direction * (moveLength - EPSILON);
                            playerPosition.AddVFloat(travelVector);
                        }
                        break;
                    }

                    Vector3 normalizedTriedVector;
                    // When the body is already within EPSILON of the surface, the blocked axis is
                    // still found, but travel is reset to zero so the body does not move closer.
                    if (distance > EPSILON)
                    {
                        travelVector = rays[triedShortestDistance].Direction * (distance - EPSILON);
                        normalizedTriedVector = SurfaceTest(triedShortestDistance, travelVector, moveDirection);
                        playerPosition.AddVFloat(travelVector);
                    }
                    else
                    {
                        travelVector = rays[triedShortestDistance].Direction * distance;
                        normalizedTriedVector = SurfaceTest(triedShortestDistance, travelVector, moveDirection);
                        travelVector = Vector3.Zero;
                    }

                    // Rays shift by the same travel so they stay at the body's new position in box
                    // coordinates.
                    for (int rayIndex = 0; rayIndex < positionCount; rayIndex++)
                        rays[rayIndex].Position += travelVector;

                    // Multiplying component-wise by the mask from SurfaceTest zeroes the blocked
                    // axis and keeps the others, which is what lets the body slide.
                    velocity *= normalizedTriedVector;
                    moveDirection *= normalizedTriedVector;
                    if (moveDirection != Vector3.Zero)
                        moveDirection = Vector3.Normalize(moveDirection);
                    for (int rayIndex = 0; rayIndex < positionCount; rayIndex++)
                        rays[rayIndex].Direction = moveDirection;

                    moveVector -= travelVector;

                    moveVector *= normalizedTriedVector;
                    moveLength = moveVector.Length();

                    if (moveLength <= EPSILON)
                        break;

                    // Every moving axis has been blocked, so no direction is left to try.
                    if (moveDirection == Vector3.Zero)
                        break;
                }
            }

            return playerPosition.asVector3();

        }

        /// <summary>
        /// Builds the boxes and rays for one TryToMove call. The scanned region spans the integer
        /// cells of each tracked position and of that position plus the move (clamped to plus or
        /// minus 5 per axis). It is widened by one cell on every side, with Y kept within 0 to 127.
        /// </summary>
        private void SetupBoundingBoxes(Vector3 moveVector, Vector3 moveDirection)
        {
            moveVector.X = (float)Math.Max(-5.0, Math.Min(5.0, (double)moveVector.X));
            moveVector.Y = (float)Math.Max(-5.0, Math.Min(5.0, (double)moveVector.Y));
            moveVector.Z = (float)Math.Max(-5.0, Math.Min(5.0, (double)moveVector.Z));

            int minX = Int32.MaxValue;
            int maxX = Int32.MinValue;
            int minY = Int32.MaxValue;
            int maxY = Int32.MinValue;
            int minZ = Int32.MaxValue;
            int maxZ = Int32.MinValue;

            Vector3 moveBounding = new Vector3(MOVE_BOUNDINGF, MOVE_BOUNDINGF, MOVE_BOUNDINGF);
            // With a unit-axis down vector such as (0,-1,0), this gives (0.3,0,0.3): no padding
            // along the down axis and 0.3 on the others.
            moveBounding *= Vector3.One - personalDown * personalDown;

            for (int i = 0; i < positionCount; i++)
            {
                minX = Math.Min(iPositions[i].X, minX);
                maxX = Math.Max(iPositions[i].X, maxX);

                minY = Math.Min(iPositions[i].Y, minY);
                maxY = Math.Max(iPositions[i].Y, maxY);

                minZ = Math.Min(iPositions[i].Z, minZ);
                maxZ = Math.Max(iPositions[i].Z, maxZ);

                Vector3i testIPosition = new Vector3i();
                testIPosition.X = (int)(playerPositions[i].X + moveVector.X);
                testIPosition.Y = (int)(playerPositions[i].Y + moveVector.Y);
                testIPosition.Z = (int)(playerPositions[i].Z + moveVector.Z);

                minX = Math.Min(testIPosition.X, minX);
                maxX = Math.Max(testIPosition.X, maxX);

                minY = Math.Min(testIPosition.Y, minY);
                maxY = Math.Max(testIPosition.Y, maxY);

                minZ = Math.Min(testIPosition.Z, minZ);
                maxZ = Math.Max(testIPosition.Z, maxZ);
            }
            minX -= 1;
            maxX++;
            minY = Math.Max(0, minY - 1);
            maxY = Math.Min(127, maxY + 1);
            minZ -= 1;
            maxZ++;

            // Scan order is Y, then Z, then X. Each solid cell becomes a box from the cell's
            // corner minus the padding to its far corner plus the padding, so a body treated as a
            // point at the ray origin collides as if it had that half-width.
            boundingBoxCount = 0;
            for (int y = minY; y <= maxY; y++)
            {
                for (int z = minZ; z <= maxZ; z++)
                {
                    for (int x = minX; x <= maxX; x++)
                    {
                        byte voxelType = World.World.WORLD.VoxelAt(x, y, z);
                        if (!VET_TerrainSystem._voxelCodex.Walkable[(int)voxelType])
                        {

                            if (boundingBoxCount == boundingBoxes.Length)
                            {
                                BoundingBox[] test = new BoundingBox[boundingBoxCount + 10];
                                Array.Copy(boundingBoxes, test, boundingBoxes.Length);
                                boundingBoxes = test;
                            }
                            boundingBoxes[boundingBoxCount].Min.X = x - minX - moveBounding.X;
                            boundingBoxes[boundingBoxCount].Min.Y = y - minY - moveBounding.Y;
                            boundingBoxes[boundingBoxCount].Min.Z = z - minZ - moveBounding.Z;
                            boundingBoxes[boundingBoxCount].Max.X = (boundingBoxes[boundingBoxCount].Min.X + 2f * moveBounding.X + 1.0f);
                            boundingBoxes[boundingBoxCount].Max.Y = (boundingBoxes[boundingBoxCount].Min.Y + 2f * moveBounding.Y + 1.0f);
                            boundingBoxes[boundingBoxCount].Max.Z = (boundingBoxes[boundingBoxCount].Min.Z + 2f * moveBounding.Z + 1.0f);
                            boundingBoxCount++;
                        }
                    }
                }
            }

            // Subtracting the region's low corner places the rays in the same region-relative
            // frame as the boxes.
            Vector3d low;
            low.X = minX;
            low.Y = minY;
            low.Z = minZ;
            for (int rayIndex = 0; rayIndex < positionCount; rayIndex++)
            {
                ref Ray ray = ref rays[rayIndex];

                ray.Position = (playerPositions[rayIndex] - low).asVector3();
                rays[rayIndex].Direction = moveDirection;
            }
        }

        /// <summary>
        /// For each ray, finds the closest box it hits at a distance above zero, leaving 9999 and
        /// index -1 when there is none. It then returns the ray with the smallest distance, keeping
        /// the lower index on ties, and reports that distance through shortestDistance.
        /// </summary>
        private int FindShortestDistance(out float shortestDistance)
        {
            for (int rayIndex = 0; rayIndex < positionCount; rayIndex++)
            {
                distances[rayIndex] = 9999;
                indices[rayIndex] = -1;

                for (int i = 0; i < boundingBoxCount; i++)
                {
                    var boxResult = boundingBoxes[i].Intersects(rays[rayIndex]);
                    if (boxResult.HasValue && boxResult.Value > 0.0f)
                        if (boxResult < distances[rayIndex])
                        {
                            distances[rayIndex] = boxResult.Value;
                            indices[rayIndex] = i;
                        }
                }
            }

            int shortestIndex = 0;
            shortestDistance = distances[0];

            for (int i = 1; i < positionCount; i++)
            {
                if (distances[i] < shortestDistance)
                {
                    shortestIndex = i;
                    shortestDistance = distances[i];
                }
            }

            return shortestIndex;
        }

        /// <summary>
        /// Finds which axis the hit surface blocks and returns ones with that axis set to zero. It
        /// compares squared distances from the contact point to the hit box's min and max faces on
        /// each axis the move uses, and the nearest face wins, with ties going to X, then Y, then
        /// Z. If moveDirection is all zero, X is masked. Example: a contact x equal to the box's
        /// Min.X gives 0 on X, so the mask is (0,1,1).
        /// </summary>
        private Vector3 SurfaceTest(int rayIndex, Vector3 travelVector, Vector3 moveDirection)
        {
            Vector3 one = Vector3.One;
            Vector3 point = rays[rayIndex].Position + travelVector;
            Vector3 minVector = point - boundingBoxes[indices[rayIndex]].Min;
            Vector3 maxVector = point - boundingBoxes[indices[rayIndex]].Max;
            minVector *= minVector;
            maxVector *= maxVector;

            float maxValue = 9999f;
            int index = 0;

            if (moveDirection.X != 0.0f)
            {
                if (minVector.X < maxValue)
                {
                    maxValue = minVector.X;
                    index = 0;
                }

                if (maxVector.X < maxValue)
                {
                    maxValue = maxVector.X;
                    index = 0;
                }
            }
            if (moveDirection.Y != 0.0f)
            {
                if (minVector.Y < maxValue)
                {
                    maxValue = minVector.Y;
                    index = 1;
                }

                if (maxVector.Y < maxValue)
                {
                    maxValue = maxVector.Y;
                    index = 1;
                }
            }
            if (moveDirection.Z != 0.0f)
            {
                if (minVector.Z < maxValue)
                {
                    maxValue = minVector.Z;
                    index = 2;
                }

                if (maxVector.Z < maxValue)
                {
                    maxValue = maxVector.Z;
                    index = 2;
                }
            }

            if (index == 0)
            {
                one.X = 0.0f;
            }
            else if (index == 1)
            {
                one.Y = 0.0f;
            }
            else
            {
                one.Z = 0.0f;
            }

            return one;
        }
    }
}
