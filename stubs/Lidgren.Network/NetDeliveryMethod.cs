// Stands in for Lidgren.Network's NetDeliveryMethod: how a message is to be delivered.
namespace Lidgren.Network
{
    /// <summary>
    /// This replacement carries every method reliably and in order, which meets each of them.
    /// </summary>
    public enum NetDeliveryMethod : byte
    {
        UnreliableSequenced,
        ReliableUnordered,
        ReliableOrdered
    }
}
