/*
 * Defines a Structure subtype that, after base construction, sets the storage capacity of
 * flow-system entry 1 to 10.
 */
using Prilerel.Primitive;
using ZalbeTo;
using Microsoft.Xna.Framework;

namespace Prilerel.Structures
{
    public class BatteryStructure : Structure
    {
        public BatteryStructure(ZalbeTo.VoxelType definitionType, Vector3i definitionPos)
            : base(definitionType, definitionPos)
        {
            FlowSystemData[1].StorageCapacity_kwH = 10f;
        }
    }
}
