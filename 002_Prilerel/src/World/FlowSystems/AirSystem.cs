/*
 * A flow system whose InitializeSystem runs VLockChangeLog's scan of _systemVoxels for the
 * IsDuctSystem attribute and then calls ConstructInitialNetwork, in that order.
 */
using TerrainSystem = Prilerel.TerrainSystem;
using Prilerel.Primitive;

namespace Prilerel.World.FlowSystems
{
    public class AirSystem : FlowSystem
    {
        public AirSystem(FlowSystemType type, Prilerel.Structures.StructureSystem structs) : base(type, structs)
        {

        }

        public override void InitializeSystem()
        {
            VLockChangeLog.ScanAndAppendLocationsForAttribute(_systemVoxels, TerrainSystem.VoxelTypeCodex.VoxelAttributeType.IsDuctSystem);
            ConstructInitialNetwork();
        }
    }
}
