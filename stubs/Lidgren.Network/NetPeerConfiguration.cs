// Stands in for Lidgren.Network's NetPeerConfiguration: the settings a peer starts with.
using System.Collections.Generic;

namespace Lidgren.Network
{
    /// <summary>
    /// Settings read by NetPeer.Start. Data and StatusChanged messages are always delivered;
    /// discovery messages only once enabled.
    /// </summary>
    public class NetPeerConfiguration
    {
        private readonly HashSet<NetIncomingMessageType> _enabled = new HashSet<NetIncomingMessageType>
        {
            NetIncomingMessageType.Data,
            NetIncomingMessageType.StatusChanged
        };

        public NetPeerConfiguration(string appIdentifier)
        {
            AppIdentifier = appIdentifier;
            MaximumConnections = 32;
            SendBufferSize = 131071;
            PingInterval = 4f;
        }

        /// <summary>
        /// Peers answer discovery and connection requests only from peers with the same identifier.
        /// </summary>
        public string AppIdentifier { get; private set; }

        /// <summary>
        /// The local UDP port to bind; 0 lets the system pick one.
        /// </summary>
        public int Port { get; set; }

        public int MaximumConnections { get; set; }

        /// <summary>
        /// When false, connection requests from other peers are refused.
        /// </summary>
        public bool AcceptIncomingConnections { get; set; }

        /// <summary>
        /// Size in bytes of the socket's send buffer.
        /// </summary>
        public int SendBufferSize { get; set; }

        /// <summary>
        /// Kept for the callers; this replacement allocates each message anew.
        /// </summary>
        public bool UseMessageRecycling { get; set; }

        /// <summary>
        /// Seconds between keep-alive pings on an idle connection.
        /// </summary>
        public float PingInterval { get; set; }

        public void EnableMessageType(NetIncomingMessageType type)
        {
            _enabled.Add(type);
        }

        public bool IsMessageTypeEnabled(NetIncomingMessageType type)
        {
            return _enabled.Contains(type);
        }
    }
}
