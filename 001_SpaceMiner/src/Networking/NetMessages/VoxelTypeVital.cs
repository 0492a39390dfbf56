namespace SpaceMiner.Networking.NetMessages
{
    /// <summary>
    /// Voxel types that the messages treat on their own. Item marks an item's place, as type 139
    /// does in VLockChangeLog.ApplyLog.
    /// </summary>
    public enum VoxelTypeVital : byte
    {
        Item = 139
    }
}
