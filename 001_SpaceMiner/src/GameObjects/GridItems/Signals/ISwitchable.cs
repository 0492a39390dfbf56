using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.GridItems.Signals
{
    /// <summary>
    /// Signal gear that a switch signal reaches at a voxel position.
    /// </summary>
    public interface ISwitchable
    {
        void ActivateSwitch(Vector3i v3i);
    }
}
