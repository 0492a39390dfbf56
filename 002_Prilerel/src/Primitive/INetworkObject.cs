/*
 * Contract for objects carrying a settable integer NetworkId.
 */
using ZalbeTo;

namespace Prilerel.Primitive
{
    public interface INetworkObject
    {
        int NetworkId {get; set;}
    }
}
