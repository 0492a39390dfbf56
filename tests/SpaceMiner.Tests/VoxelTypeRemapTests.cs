using System;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    public class VoxelTypeRemapTests
    {
        [Fact]
        public void OldBlockNumberMapsToTheCurrentTypeOfTheSameName()
        {
            Assert.Equal(VoxelType.LIGHT_BASALT, VoxelTypeRemap.gs_remap[0x03]);
            Assert.Equal(7, (int)VoxelTypeRemap.gs_remap[0x03]);
            Assert.Equal(VoxelType.SWITCH, VoxelTypeRemap.gs_remap[(int)VoxelType_OLD.SWITCH]);
            Assert.Equal(VoxelType.LIGHT, VoxelTypeRemap.gs_remap[(int)VoxelType_OLD.LIGHT]);
        }

        [Fact]
        public void OldBlockNumberWithoutANameKeepsItsNumber()
        {
            // 0x33 has no VoxelType_OLD name: its name is the number, which parses as itself.
            Assert.Equal((VoxelType)0x33, VoxelTypeRemap.gs_remap[0x33]);

            // Only a name that fails to parse falls back to LIGHT_BASALT; every old name still
            // exists, so no other old type lands there.
            foreach (VoxelType_OLD old in Enum.GetValues(typeof(VoxelType_OLD)))
            {
                if (old != VoxelType_OLD.LIGHT_BASALT)
                    Assert.NotEqual(VoxelType.LIGHT_BASALT, VoxelTypeRemap.gs_remap[(int)old]);
            }
        }
    }
}
