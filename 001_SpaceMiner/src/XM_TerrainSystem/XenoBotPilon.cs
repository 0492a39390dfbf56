/*
 * Builds a tower spread over the 3 by 3 chunks around the chunk holding StructureLocation, with
 * each call building only the current chunk's part. The centre chunk gets a stepped platform at
 * floorY + 14, lights, gravity platform items, bridge levels from 92 downward and a final dome at
 * 104. Side chunks get two pillars and a ramp meeting the platform edge, and diagonal chunks get
 * one corner column. Local coordinates assume 16 voxels per chunk side, as the >> 4 shifts and
 * hard-coded 15s do.
 */
using Prilerel;
using Prilerel.Primitive;
using Prilerel.Screens;
using Microsoft.Xna.Framework;
using ZalbeTo;

namespace SpaceMiner.XM_TerrainSystem
{
    public class XenoBotPilon : XenoStructure
    {
        /// <summary>
        /// Height of the platform top above floorY; the edge strips and the upper ends of the side
        /// ramps sit at that same height.
        /// </summary>
        const int WORKING_CENTER_HEIGHT = 14;
        /// <summary>
        /// Used both as the depth below floorY where pillars and corner columns start, and as the
        /// far edge (10) of the 5-to-10 strip shared by the platform edges and the ramps.
        /// </summary>
        const int WORKING_CENTER_START = 10;
        /// <summary>
        /// Top of the side pillars; the final dome sits 4 above, at 104.
        /// </summary>
        const int START_BOTTOM_BLOCK = 100;

        public XenoBotPilon(Vector3i location) : base(location){}

        /// <summary>
        /// Shifting by 4 turns a voxel coordinate into a chunk index, and the test accepts the
        /// anchor chunk and its eight neighbours. A structure at x = 37 lies in chunk 2, so chunks
        /// 1 to 3 pass on x.
        /// </summary>
        public override bool TestLocationInVlock(VLockData vlock)
        {
            int xDiff = (StructureLocation.X >> 4) - vlock.VLockX;
            int zDiff = (StructureLocation.Z >> 4) - vlock.VLockZ;

            return xDiff >= -1 && xDiff <= 1 && zDiff >= -1 && zDiff <= 1;
        }

        public override void BuildStructure(VLockData vlock, XenominerBiome_TerrainSystem terrainSystem)
        {
            int floorY = StructureLocation.Y;
            // These offsets have the reverse sign of TestLocationInVlock: -1 means this chunk lies
            // on the lower-x or lower-z side of the anchor.
            int xDiff = vlock.VLockX - (StructureLocation.X >> 4);
            int zDiff = vlock.VLockZ - (StructureLocation.Z >> 4);

            bool vlockChange = VLockChangeLog.VLockInLog(vlock);

            if (xDiff == 0 && zDiff == 0)
            {
                int y, x, z;
                //working center
                for (y = 0; y < 6; y++)
                {
                    // The six layers shrink by one voxel per side going down. Layer 0 covers x and
                    // z 2 to 13 at floorY + 14, and layer 5 covers only 7 to 8 at floorY + 9,
                    // forming an inverted step pyramid.
                    for (x = 2 + y; x < WORKING_CENTER_HEIGHT - y; x++)
                    {
                        for (z = 2 + y; z < WORKING_CENTER_HEIGHT - y; z++)
                        {
                            SetVoxel(vlock, x, floorY + WORKING_CENTER_HEIGHT - y, z, (byte)VoxelType.Xenium_Collider);
                        }
                    }
                    // Gives two diagonal voxels of the 2 by 2 bottom layer at floorY + 9 a
                    // different type.
                    SetVoxel(vlock, 8, floorY + WORKING_CENTER_HEIGHT - 5, 8, (byte)VoxelType.Mercury_Collider);
                    SetVoxel(vlock, 7, floorY + WORKING_CENTER_HEIGHT - 5, 7, (byte)VoxelType.Mercury_Collider);
                }

                int i, j;
                //the edge
                for (i = 0; i < 2; i++)
                {
                    // Two-voxel-deep strips along all four chunk edges, spanning 5 to 10 on the
                    // other axis at platform height, line up with the ramps built in the side
                    // chunks.
                    for (j = 5; j <= WORKING_CENTER_START; j++)
                    {
                        SetVoxel(vlock, i, floorY + WORKING_CENTER_HEIGHT, j, (byte)VoxelType.Xenium_Collider);
                        SetVoxel(vlock, 15 - i, floorY + WORKING_CENTER_HEIGHT, j, (byte)VoxelType.Xenium_Collider);
                        SetVoxel(vlock, j, floorY + WORKING_CENTER_HEIGHT, i, (byte)VoxelType.Xenium_Collider);
                        SetVoxel(vlock, j, floorY + WORKING_CENTER_HEIGHT, 15 - i, (byte)VoxelType.Xenium_Collider);
                    }
                }

                // Light clusters above the platform around z 7, mirrored about x = 8: x 4, 5 and 6
                // here match x 12, 11 and 10 below.
                SetVoxel(vlock, 4, floorY + WORKING_CENTER_HEIGHT + 1, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 4, floorY + WORKING_CENTER_HEIGHT + 2, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 5, floorY + WORKING_CENTER_HEIGHT + 1, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 5, floorY + WORKING_CENTER_HEIGHT + 2, 7, (byte)VoxelType.Mercury_Collider);
                SetVoxel(vlock, 5, floorY + WORKING_CENTER_HEIGHT + 3, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 5, floorY + WORKING_CENTER_HEIGHT + 4, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 5, floorY + WORKING_CENTER_HEIGHT + 1, 6, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 5, floorY + WORKING_CENTER_HEIGHT + 2, 6, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 5, floorY + WORKING_CENTER_HEIGHT + 1, 8, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 5, floorY + WORKING_CENTER_HEIGHT + 2, 8, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 6, floorY + WORKING_CENTER_HEIGHT + 1, 5, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 6, floorY + WORKING_CENTER_HEIGHT + 1, 9, (byte)VoxelType.Zinc_Light);

                SetVoxel(vlock, 12, floorY + WORKING_CENTER_HEIGHT + 1, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 12, floorY + WORKING_CENTER_HEIGHT + 2, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 11, floorY + WORKING_CENTER_HEIGHT + 1, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 11, floorY + WORKING_CENTER_HEIGHT + 2, 7, (byte)VoxelType.Mercury_Collider);
                SetVoxel(vlock, 11, floorY + WORKING_CENTER_HEIGHT + 3, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 11, floorY + WORKING_CENTER_HEIGHT + 4, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 11, floorY + WORKING_CENTER_HEIGHT + 1, 6, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 11, floorY + WORKING_CENTER_HEIGHT + 2, 6, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 11, floorY + WORKING_CENTER_HEIGHT + 1, 8, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 11, floorY + WORKING_CENTER_HEIGHT + 2, 8, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 10, floorY + WORKING_CENTER_HEIGHT + 1, 5, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, 10, floorY + WORKING_CENTER_HEIGHT + 1, 9, (byte)VoxelType.Zinc_Light);

                // The centre of the chunk with z minus 1. When XZ_SIZE / 2 is 8, this is local
                // (8, 7), the centre used by BuildBridge and the ring walls.
                Vector3 pos = new Vector3(vlock.VLockX * VLockData.XZ_SIZE + VLockData.XZ_SIZE / 2, floorY + WORKING_CENTER_HEIGHT + 1, vlock.VLockZ * VLockData.XZ_SIZE + VLockData.XZ_SIZE / 2 - 1);
                CreateWorldItem("Xenotech Gravity Platform", pos, Vector3.UnitY, vlock, vlockChange);
                
                const int TOP_BLOCK = 92;
                const int NUMBER_OF_PLATFORMS = 16;

                // For floorY 30 the gap is 92 - 52 = 40, so heightRatio is 40 / 16 + 1 = 3 and
                // heightBuild is 40 / 3 = 13. Levels are then built at 92, 79, 66 and 53, and the
                // loop ends when the next value, 40, falls below 52.
                int heightRatio = ((TOP_BLOCK - (floorY + WORKING_CENTER_HEIGHT + 8)) / NUMBER_OF_PLATFORMS) + 1;
                int heightBuild = (TOP_BLOCK - (floorY + WORKING_CENTER_HEIGHT + 8)) / heightRatio;

                // Levels are built top down. Each gets a gravity platform item at the chunk
                // centre, a bridge, and corner blocks one voxel above the level.
                for (i = TOP_BLOCK; i >= floorY + WORKING_CENTER_HEIGHT + 8; i -= heightBuild)
                {
                    pos = new Vector3(vlock.VLockX * VLockData.XZ_SIZE + VLockData.XZ_SIZE / 2, i, vlock.VLockZ * VLockData.XZ_SIZE + VLockData.XZ_SIZE / 2 - 1);
                    CreateWorldItem("Xenotech Gravity Platform", pos, Vector3.UnitY, vlock, vlockChange);
                    BuildBridge(vlock, i);
                    BuildBlock(vlock, i + 1, 3);
                }

                // The final dome and its corner blocks are built once, after all levels, at 104.
                BuildBridge_Final(vlock, START_BOTTOM_BLOCK + 4);
                BuildBlock(vlock, START_BOTTOM_BLOCK + 4, 3);
            }

            // Lower-x side chunk: pillars stand at local x 12 near both z edges. The ramp's top at
            // x 15, floorY + 14, meets x 0 of the centre chunk, then falls one voxel per step to
            // floorY - 1 at x 0.
            if (xDiff == -1 && zDiff == 0)
            {
                BuildPillar(vlock, floorY - WORKING_CENTER_START, START_BOTTOM_BLOCK, 12, 2);
                BuildPillar(vlock, floorY - WORKING_CENTER_START, START_BOTTOM_BLOCK, 12, 13);
                // Each step lays zinc at z 5 and 10 and Xenium across z 6 to 9, with Xenium again
                // one voxel lower under z 6 to 9.
                for (int i = 15; i >= 0; i--)
                {
                    SetVoxel(vlock, i, floorY + WORKING_CENTER_HEIGHT - 15 + i, 5, (byte)VoxelType.Zinc_Light);
                    for (int j = 6; j <= 9; j++)
                        SetVoxel(vlock, i, floorY + WORKING_CENTER_HEIGHT - 15 + i, j, (byte)VoxelType.Xenium_Collider);
                    SetVoxel(vlock, i, floorY + WORKING_CENTER_HEIGHT - 15 + i, WORKING_CENTER_START, (byte)VoxelType.Zinc_Light);
                    for (int j = 6; j <= 9; j++)
                        SetVoxel(vlock, i, floorY + WORKING_CENTER_HEIGHT - 15 + i - 1, j, (byte)VoxelType.Xenium_Collider);
                }
            }
            else if (xDiff == 1 && zDiff == 0)
            {
                // Mirror for the higher-x side: pillars at x 3, and a ramp that starts at x 0 at
                // floorY + 14 and falls to floorY - 1 at x 15.
                BuildPillar(vlock, floorY - WORKING_CENTER_START, START_BOTTOM_BLOCK, 3, 2);
                BuildPillar(vlock, floorY - WORKING_CENTER_START, START_BOTTOM_BLOCK, 3, 13);
                for (int i = 0; i <= 15; i++)
                {
                    SetVoxel(vlock, i, floorY + WORKING_CENTER_HEIGHT - i, 5, (byte)VoxelType.Zinc_Light);
                    for (int j = 6; j <= 9; j++)
                        SetVoxel(vlock, i, floorY + WORKING_CENTER_HEIGHT - i, j, (byte)VoxelType.Xenium_Collider);
                    SetVoxel(vlock, i, floorY + WORKING_CENTER_HEIGHT - i, WORKING_CENTER_START, (byte)VoxelType.Zinc_Light);
                    for (int j = 6; j <= 9; j++)
                        SetVoxel(vlock, i, floorY + WORKING_CENTER_HEIGHT - i - 1, j, (byte)VoxelType.Xenium_Collider);
                }
            }

            if (zDiff == -1 && xDiff == 0)
            {
                // The z-side chunks repeat the x-side layout with x and z swapped. The returns end
                // the method, though no later branch could match these offsets anyway.
                BuildPillar(vlock, floorY - WORKING_CENTER_START, START_BOTTOM_BLOCK, 2, 12);
                BuildPillar(vlock, floorY - WORKING_CENTER_START, START_BOTTOM_BLOCK, 13, 12);
                for (int i = 15; i >= 0; i--)
                {
                    SetVoxel(vlock, 5, floorY + WORKING_CENTER_HEIGHT - 15 + i, i, (byte)VoxelType.Zinc_Light);
                    for (int j = 6; j <= 9; j++)
                        SetVoxel(vlock, j, floorY + WORKING_CENTER_HEIGHT - 15 + i, i, (byte)VoxelType.Xenium_Collider);
                    SetVoxel(vlock, WORKING_CENTER_START, floorY + WORKING_CENTER_HEIGHT - 15 + i, i, (byte)VoxelType.Zinc_Light);
                    for (int j = 6; j <= 9; j++)
                        SetVoxel(vlock, j, floorY + WORKING_CENTER_HEIGHT - 15 + i - 1, i, (byte)VoxelType.Xenium_Collider);
                }
                return;
            }
            else if (zDiff == 1 && xDiff == 0)
            {
                BuildPillar(vlock, floorY - WORKING_CENTER_START, START_BOTTOM_BLOCK, 2, 3);
                BuildPillar(vlock, floorY - WORKING_CENTER_START, START_BOTTOM_BLOCK, 13, 3);
                for (int i = 0; i <= 15; i++)
                {
                    SetVoxel(vlock, 5, floorY + WORKING_CENTER_HEIGHT - i, i, (byte)VoxelType.Zinc_Light);
                    for (int j = 6; j <= 9; j++)
                        SetVoxel(vlock, j, floorY + WORKING_CENTER_HEIGHT - i, i, (byte)VoxelType.Xenium_Collider);
                    SetVoxel(vlock, WORKING_CENTER_START, floorY + WORKING_CENTER_HEIGHT - i, i, (byte)VoxelType.Zinc_Light);
                    for (int j = 6; j <= 9; j++)
                        SetVoxel(vlock, j, floorY + WORKING_CENTER_HEIGHT - i - 1, i, (byte)VoxelType.Xenium_Collider);
                }
                return;
            }

            // Each diagonal chunk gets one column at the corner voxel nearest the centre chunk,
            // such as (15, 15) for the chunk at lower x and lower z.
            if (xDiff == -1 && zDiff == -1)
            {
                BuildSingleCorner(vlock, floorY - WORKING_CENTER_START, 106, 15, 15);
                return;
            }
            else if (xDiff == -1 && zDiff == 1)
            {
                BuildSingleCorner(vlock, floorY - WORKING_CENTER_START, 106, 15, 0);
                return;
            }
            else if (xDiff == 1 && zDiff == 1)
            {
                BuildSingleCorner(vlock, floorY - WORKING_CENTER_START, 106, 0, 0);
                return;
            }
            else if (xDiff == 1 && zDiff == -1)
            {
                BuildSingleCorner(vlock, floorY - WORKING_CENTER_START, 106, 0, 15);
            }
        }

        private void BuildSingleCorner(VLockData vlockData, int start, int end, int x, int z)
        {
            // Counting down from end, every 16th voxel is Mercury: with end 106 these are heights
            // 105, 89, 73 and so on. The rest are Xenium, and a zinc light caps the column at end.
            for (int i = start; i < end; i++)
            {
                if ((end - i - 1) % 16 == 0)
                    SetVoxel(vlockData, x, i, z, (byte)VoxelType.Mercury_Collider);
                else
                    SetVoxel(vlockData, x, i, z, (byte)VoxelType.Xenium_Collider);
            }
            SetVoxel(vlockData, x, end, z, (byte)VoxelType.Zinc_Light);
        }

        /// <summary>
        /// Lays a cross of walkways at y + 1 centred on local (8, 7). Each arm covers distances 4
        /// to XZ_SIZE / 2 - 1 from the centre, with Xenium down the middle and zinc on both sides.
        /// </summary>
        private void BuildBridge(VLockData vlockData, int y)
        {
            for (int i = 4; i < VLockData.XZ_SIZE / 2; i++)
            {
                SetVoxel(vlockData, 8 - i, y + 1, 6, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 8 - i, y + 1, 7, (byte)VoxelType.Xenium_Collider);
                SetVoxel(vlockData, 8 - i, y + 1, 8, (byte)VoxelType.Zinc_Light);

                SetVoxel(vlockData, 8 + i, y + 1, 6, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 8 + i, y + 1, 7, (byte)VoxelType.Xenium_Collider);
                SetVoxel(vlockData, 8 + i, y + 1, 8, (byte)VoxelType.Zinc_Light);

                SetVoxel(vlockData, 7, y + 1, 7 - i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 8, y + 1, 7 - i, (byte)VoxelType.Xenium_Collider);
                SetVoxel(vlockData, 9, y + 1, 7 - i, (byte)VoxelType.Zinc_Light);

                SetVoxel(vlockData, 7, y + 1, 7 + i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 8, y + 1, 7 + i, (byte)VoxelType.Xenium_Collider);
                SetVoxel(vlockData, 9, y + 1, 7 + i, (byte)VoxelType.Zinc_Light);
            }

            // Mercury marks the inner end of each arm, at distance 4 from the centre.
            SetVoxel(vlockData, 4, y + 1, 7, (byte)VoxelType.Mercury_Collider);
            SetVoxel(vlockData, 12, y + 1, 7, (byte)VoxelType.Mercury_Collider);
            SetVoxel(vlockData, 8, y + 1, 3, (byte)VoxelType.Mercury_Collider);
            SetVoxel(vlockData, 8, y + 1, 11, (byte)VoxelType.Mercury_Collider);

            // Zinc runs under all four arms on layer y, starting one voxel nearer the centre, at
            // distance 3.
            for (int i = 3; i < VLockData.XZ_SIZE / 2; i++)
            {
                SetVoxel(vlockData, 8 - i, y, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 8 + i, y, 7, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 8, y, 7 - i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 8, y, 7 + i, (byte)VoxelType.Zinc_Light);
            }

            // Walls around the same centre on y - 1, y and y + 1, with the radius growing from 5
            // to 7 going up.
            BuildCircularWall(vlockData, 8, 7, y - 1, 5, (byte)VoxelType.Xenium_Collider);
            BuildCircularWall(vlockData, 8, 7, y, 6, (byte)VoxelType.Xenium_Collider);
            BuildCircularWall(vlockData, 8, 7, y + 1, 7, (byte)VoxelType.Zinc_Light);
        }

        /// <summary>
        /// A dome around (8, 7). The floor is walls of radii 2 to 5 at y - 1, a radius 6 wall sits
        /// at y, and radius 7 walls rise from y + 1 to y + 5. Radii then shrink in pairs to 1 at y
        /// + 8, with one Mercury voxel at the centre top.
        /// </summary>
        private void BuildBridge_Final(VLockData vlockData, int y)
        {
            BuildCircularWall(vlockData, 8, 7, y - 1, 2, (byte)VoxelType.Zinc_Light);
            BuildCircularWall(vlockData, 8, 7, y - 1, 3, (byte)VoxelType.Xenium_Collider);
            BuildCircularWall(vlockData, 8, 7, y - 1, 4, (byte)VoxelType.Xenium_Collider);
            BuildCircularWall(vlockData, 8, 7, y - 1, 5, (byte)VoxelType.Zinc_Light);

            BuildCircularWall(vlockData, 8, 7, y, 6, (byte)VoxelType.Zinc_Light);

            BuildCircularWall(vlockData, 8, 7, y + 1, 7, (byte)VoxelType.Copper_Collider);

            BuildCircularWall(vlockData, 8, 7, y + 2, 7, (byte)VoxelType.Copper_Collider);

            BuildCircularWall(vlockData, 8, 7, y + 3, 7, (byte)VoxelType.Copper_Collider);

            BuildCircularWall(vlockData, 8, 7, y + 4, 7, (byte)VoxelType.Zinc_Light);
            BuildCircularWall(vlockData, 8, 7, y + 5, 7, (byte)VoxelType.Xenium_Collider);
            BuildCircularWall(vlockData, 8, 7, y + 6, 6, (byte)VoxelType.Xenium_Collider);
            BuildCircularWall(vlockData, 8, 7, y + 6, 5, (byte)VoxelType.Xenium_Collider);
            BuildCircularWall(vlockData, 8, 7, y + 7, 4, (byte)VoxelType.Xenium_Collider);
            BuildCircularWall(vlockData, 8, 7, y + 7, 3, (byte)VoxelType.Xenium_Collider);
            BuildCircularWall(vlockData, 8, 7, y + 8, 2, (byte)VoxelType.Xenium_Collider);
            BuildCircularWall(vlockData, 8, 7, y + 8, 1, (byte)VoxelType.Xenium_Collider);

            SetVoxel(vlockData, 8, y + 8, 7, (byte)VoxelType.Mercury_Collider);

            // Writes the shared GlobalHelpers.botPosition in world units: the chunk centre on x,
            // the dome height y, and 3.5 voxels into the chunk on z. Each call overwrites the
            // previous value.
            GlobalHelpers.botPosition = new Vector3(vlockData.VLockX * VLockData.XZ_SIZE + VLockData.XZ_SIZE / 2, y, vlockData.VLockZ * VLockData.XZ_SIZE + 3.5f);
        }

        /// <summary>
        /// At each of the four chunk corners, lays a zinc diagonal of length size running inward.
        /// Each step is doubled one voxel below and widened by one voxel along x and z toward the
        /// middle. With size 3 the steps cover corner offsets 0 to 2 and reach offset 3.
        /// </summary>
        private void BuildBlock(VLockData vlockData, int y, int size)
        {
            for (int i = 0; i < size; i++)
            {
                SetVoxel(vlockData, i, y, i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, i, y - 1, i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, i + 1, y, i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, i, y, i + 1, (byte)VoxelType.Zinc_Light);

                SetVoxel(vlockData, i, y, 15 - i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, i, y - 1, 15 - i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, i + 1, y, 15 - i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, i, y, 15 - i - 1, (byte)VoxelType.Zinc_Light);

                SetVoxel(vlockData, 15 - i, y, i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 15 - i, y - 1, i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 15 - i - 1, y, i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 15 - i, y, i + 1, (byte)VoxelType.Zinc_Light);

                SetVoxel(vlockData, 15 - i, y, 15 - i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 15 - i, y - 1, 15 - i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 15 - i - 1, y, 15 - i, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlockData, 15 - i, y, 15 - i - 1, (byte)VoxelType.Zinc_Light);
            }
        }

        /// <summary>
        /// Builds a 3 by 3 Xenium column from yFrom to yTo - 1, with 3 by 3 zinc plates just below
        /// it and at yTo and a single zinc voxel beyond each plate. Four zinc columns stand at the
        /// ±2 diagonals. Centred at (12, 2), the body spans x 11 to 13 and z 1 to 3, and the lights
        /// stand at x 10 and 14, z 0 and 4.
        /// </summary>
        private void BuildPillar(VLockData vlock, int yFrom, int yTo, int xPosition, int zPosition)
        {
            for (int x = -1; x <= 1; x++)
            {
                for (int z = -1; z <= 1; z++)
                {
                    SetVoxel(vlock, xPosition + x, yFrom - 1, zPosition + z, (byte)VoxelType.Zinc_Light);
                    SetVoxel(vlock, xPosition + x, yTo, zPosition + z, (byte)VoxelType.Zinc_Light);
                }
            }
            SetVoxel(vlock, xPosition, yFrom - 2, zPosition, (byte)VoxelType.Zinc_Light);
            SetVoxel(vlock, xPosition, yTo + 1, zPosition, (byte)VoxelType.Zinc_Light);

            for (int y = yFrom; y < yTo; y++)
            {
                SetVoxel(vlock, xPosition - 2, y, zPosition - 2, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, xPosition - 2, y, zPosition + 2, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, xPosition + 2, y, zPosition - 2, (byte)VoxelType.Zinc_Light);
                SetVoxel(vlock, xPosition + 2, y, zPosition + 2, (byte)VoxelType.Zinc_Light);

                for (int x = -1; x <= 1; x++)
                {
                    for (int z = -1; z <= 1; z++)
                    {
                        SetVoxel(vlock, xPosition + x, y, zPosition + z, (byte)VoxelType.Xenium_Collider);
                    }
                }
            }
        }
    }
}
