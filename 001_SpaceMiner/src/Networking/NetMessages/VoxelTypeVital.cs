namespace SpaceMiner.Networking.NetMessages
{
    /// <summary>
    /// Voxel types that a voxel message sends together with their item. Model voxels always do;
    /// Item is the one other type placed as a world item, the door frame, whose item the host keeps
    /// with its door.
    /// </summary>
    public enum VoxelTypeVital : byte
    {
        Item = (byte)ZalbeTo.VoxelType.DOOR_FRAME
    }
}
