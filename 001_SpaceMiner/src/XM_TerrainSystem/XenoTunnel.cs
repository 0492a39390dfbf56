/*
 * Carves a round tunnel along z through each of the 3 by 3 chunks around the structure's chunk.
 * Every chunk gets the same local x centre and height 80, so consecutive chunks along z join into
 * one tube.
 */
using System;
using Prilerel.Primitive;
using Prilerel.Screens;
using ZalbeTo;

namespace SpaceMiner.XM_TerrainSystem
{
    public class XenoTunnel : XenoStructure
    {
        public XenoTunnel(Vector3i location) : base(location){}

        public override bool TestLocationInVlock(VLockData vlock)
        {
            int xDiff = (StructureLocation.X >> 4) - vlock.VLockX;
            int zDiff = (StructureLocation.Z >> 4) - vlock.VLockZ;

            return xDiff >= -1 && xDiff <= 1 && zDiff >= -1 && zDiff <= 1;
        }

        public override void BuildStructure(VLockData vlock, XenominerBiome_TerrainSystem terrainSystem)
        {
            // zMiddle serves as the y centre of the cross-section.
            const int xMiddle = VLockData.XZ_SIZE / 2;
            const int zMiddle = 80;
            const int width = 6;

            for (int z = 0; z < VLockData.XZ_SIZE; z++)
            {
                for (int x = xMiddle - width; x <= xMiddle + width; x++)
                {
                    for (int y = zMiddle - width; y <= zMiddle + width; y++)
                    {
                        int xDiff = xMiddle - x;
                        int yDiff = zMiddle - y;
                        // The distance is truncated, so the wall is a one-voxel ring. Offsets (6,
                        // 0) and (5, 4) give 6 and become Xenium, (4, 4) gives 5 and becomes air,
                        // and (6, 4) gives 7 and is left untouched.
                        int dist = (int)Math.Sqrt((xDiff * xDiff) + (yDiff * yDiff));

                        if (dist == width)
                        {
                            // On slices where z is a multiple of 8, Mercury replaces the ring at
                            // its top, bottom and both sides.
                            if (z % 8 == 0 && (x == xMiddle || y == zMiddle))
                                SetVoxel(vlock, x, y, z, (byte)VoxelType.Mercury_Collider);
                            else
                                SetVoxel(vlock, x, y, z, (byte)VoxelType.Xenium_Collider);
                        }
                        else if (dist < width)
                            SetVoxel(vlock, x, y, z, (byte)VoxelType.Air);
                    }
                }
            }
        }
    }
}
