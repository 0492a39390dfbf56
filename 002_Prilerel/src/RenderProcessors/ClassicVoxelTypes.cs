namespace Prilerel.RenderProcessors
{
    /// <summary>
    /// Voxel types of the classic world files that need handling when they are converted. Omega
    /// marks an item's place, as type 139 does in VLockChangeLog.ApplyLog.
    /// </summary>
    public enum ClassicVoxelTypes : byte
    {
        Omega = 139
    }
}
