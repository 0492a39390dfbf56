// Stands in for XNA 4's Microsoft.Xna.Framework.Net.SendDataOptions, which MonoGame lacks: how a packet is delivered.
namespace Microsoft.Xna.Framework.Net
{
    public enum SendDataOptions
    {
        None,
        Reliable,
        InOrder,
        ReliableInOrder
    }
}
