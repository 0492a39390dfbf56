/*
 * Pairs a voxel grid position with a one-byte type value.
 */
namespace Prilerel.Primitive
{
    public struct ChangeQueueEntry
    {
        public Vector3i position;
        public byte type;
    }
}
