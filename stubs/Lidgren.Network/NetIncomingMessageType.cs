// Stands in for Lidgren.Network's NetIncomingMessageType: what an incoming message carries.
namespace Lidgren.Network
{
    public enum NetIncomingMessageType
    {
        /// <summary>
        /// A connection's status changed: ReadByte gives the NetConnectionStatus, ReadString the reason.
        /// </summary>
        StatusChanged = 1 << 0,

        /// <summary>
        /// Application data sent over a connection.
        /// </summary>
        Data = 1 << 3,

        /// <summary>
        /// Another peer asks whether a session runs here; answer with NetPeer.SendDiscoveryResponse.
        /// </summary>
        DiscoveryRequest = 1 << 5,

        /// <summary>
        /// A peer answered a discovery request; SenderEndPoint is where it can be connected to.
        /// </summary>
        DiscoveryResponse = 1 << 6
    }
}
