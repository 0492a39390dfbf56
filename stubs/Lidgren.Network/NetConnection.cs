// Stands in for Lidgren.Network's NetConnection: one connection between two peers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Lidgren.Network
{
    /// <summary>
    /// The peer's network thread keeps the state below under the peer's lock: data datagrams are
    /// numbered, resent until acknowledged, and handed on in number order.
    /// </summary>
    public class NetConnection
    {
        private readonly NetPeer _peer;

        internal NetConnection(NetPeer peer, IPEndPoint remoteEndPoint)
        {
            _peer = peer;
            RemoteEndPoint = remoteEndPoint;
            LastHeard = DateTime.UtcNow;
        }

        public IPEndPoint RemoteEndPoint { get; private set; }

        public NetConnectionStatus Status { get; internal set; }

        /// <summary>
        /// On the accepting side, the message the connecting peer passed to NetPeer.Connect.
        /// </summary>
        public NetIncomingMessage RemoteHailMessage { get; internal set; }

        /// <summary>
        /// Delivers what was already sent, then tells the remote peer, which sees a Disconnected
        /// status with this reason.
        /// </summary>
        public void Disconnect(string byeMessage)
        {
            _peer.Disconnect(this, byeMessage);
        }

        internal sealed class Datagram
        {
            public int Sequence;
            public byte[] Bytes;
            public DateTime SentAt;
        }

        internal int NextSendSequence;
        internal readonly Queue<Datagram> Waiting = new Queue<Datagram>();
        internal readonly Dictionary<int, Datagram> Unacknowledged = new Dictionary<int, Datagram>();

        internal int NextReceiveSequence;
        internal readonly Dictionary<int, byte[]> Early = new Dictionary<int, byte[]>();
        internal readonly MemoryStream Assembling = new MemoryStream();

        internal DateTime LastHeard;
        internal DateTime LastSent;
        internal byte[] ConnectRequest;
        internal int ConnectAttempts;
        internal string ByeMessage;
        internal DateTime DisconnectDeadline;
    }
}
