/*
 * Fills a static 256-entry table that maps each byte value of VoxelType_OLD to the VoxelType with
 * the same name, falling back to LIGHT_BASALT.
 */
using System;

namespace ZalbeTo
{
    public class VoxelTypeRemap
    {
        public static VoxelType[] gs_remap = null;

        /// <summary>
        /// Creating this instance during type initialization fills the table.
        /// </summary>
        private static VoxelTypeRemap init = new VoxelTypeRemap();
        public VoxelTypeRemap()
        {
            gs_remap = new VoxelType[256];

            for (int i = 0; i <= 255; ++i)
            {
                VoxelType vt = VoxelType.LIGHT_BASALT;
                VoxelType_OLD vt_old = (VoxelType_OLD)(byte)i;

                try
                {
                    // The name match ignores case; an undefined byte prints as digits, which Parse
                    // accepts as that number.
                    vt = (VoxelType)Enum.Parse(typeof(VoxelType), vt_old.ToString(), true);
                }
                catch (Exception)
                {
                    // Do nothing.
                }
                gs_remap[i] = vt;
            }
        }
    }
}
