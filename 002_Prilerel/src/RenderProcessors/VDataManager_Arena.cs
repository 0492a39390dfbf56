namespace Prilerel.RenderProcessors
{
    /// <summary>
    /// The bounded world: the VLocks 0 to 15 on each axis, all held at once and never released.
    /// Everything outside reads as ERROR.
    /// </summary>
    public class VDataManager_Arena : VDataManager_Infinite
    {
        protected override int SlotCoordinate(int slot, int center)
        {
            return slot;
        }

        protected override bool Wanted(int vlockX, int vlockZ)
        {
            return vlockX >= 0 && vlockX < RING_SIZE && vlockZ >= 0 && vlockZ < RING_SIZE;
        }
    }
}
