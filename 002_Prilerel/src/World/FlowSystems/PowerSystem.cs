/*
 * Power flow system. InitializeSystem first appends voxel locations that have the IsPowerSystem
 * attribute to _systemVoxels, then calls ConstructInitialNetwork, so the scan always runs first.
 */
namespace Prilerel.World.FlowSystems
{
    public class PowerSystem : FlowSystem
    {
        public PowerSystem(FlowSystemType type, Structures.StructureSystem structs)
            : base(type, structs)
        {
        }

        public override void InitializeSystem()
        {
            Primitive.VLockChangeLog.ScanAndAppendLocationsForAttribute(_systemVoxels, TerrainSystem.VoxelTypeCodex.VoxelAttributeType.IsPowerSystem);
            ConstructInitialNetwork();
        }
    }
}
