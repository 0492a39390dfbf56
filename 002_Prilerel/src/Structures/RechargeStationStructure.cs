/*
 * Adds nothing to Structure; its constructor passes the definition voxel type and position
 * straight through.
 */
using Prilerel.Primitive;
using ZalbeTo;

namespace Prilerel.Structures
{
    public class RechargeStationStructure : Structure
    {
        public RechargeStationStructure(VoxelType definitionType, Vector3i definitionPos)
            : base(definitionType, definitionPos)
        {
        }
    }
}
