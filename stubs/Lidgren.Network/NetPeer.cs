// Stands in for Lidgren.Network's NetPeer: one UDP socket (System.Net.Sockets) with its own network
// thread, carrying discovery, connections and their data messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Lidgren.Network
{
    /// <summary>
    /// Start binds the port and starts the network thread; the application reads what arrived with
    /// ReadMessage. Data is split into datagrams of at most ChunkSize bytes, a connection keeps at most
    /// Window of them unacknowledged and resends each until it is acknowledged, and the receiver puts
    /// them back together in order, so every message arrives once, whole and in the order sent.
    /// </summary>
    public class NetPeer
    {
        private const byte DiscoveryRequestKind = 1;
        private const byte DiscoveryResponseKind = 2;
        private const byte ConnectKind = 3;
        private const byte ConnectAcceptKind = 4;
        private const byte DataKind = 5;
        private const byte AckKind = 6;
        private const byte DisconnectKind = 7;
        private const byte PingKind = 8;

        private const int ChunkSize = 1200;
        private const int Window = 64;
        private static readonly TimeSpan ResendDelay = TimeSpan.FromMilliseconds(200);
        private static readonly TimeSpan ConnectRetryDelay = TimeSpan.FromMilliseconds(500);
        private const int ConnectAttempts = 10;
        private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(25);
        private static readonly TimeSpan DisconnectFlushTime = TimeSpan.FromSeconds(1);

        private readonly object _sync = new object();
        private readonly Queue<NetIncomingMessage> _incoming = new Queue<NetIncomingMessage>();
        private readonly List<NetConnection> _connections = new List<NetConnection>();
        private Socket _socket;
        private Thread _thread;
        private volatile bool _running;

        public NetPeer(NetPeerConfiguration config)
        {
            Configuration = config;
        }

        public NetPeerConfiguration Configuration { get; private set; }

        /// <summary>
        /// The UDP port bound by Start.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// A copy of the connections that are connected now.
        /// </summary>
        public List<NetConnection> Connections
        {
            get
            {
                lock (_sync)
                {
                    return _connections.Where(c => c.Status == NetConnectionStatus.Connected).ToList();
                }
            }
        }

        public void Start()
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _socket.SendBufferSize = Configuration.SendBufferSize;
            _socket.Bind(new IPEndPoint(IPAddress.Any, Configuration.Port));
            Port = ((IPEndPoint)_socket.LocalEndPoint).Port;
            _running = true;
            _thread = new Thread(Run) { IsBackground = true, Name = "Lidgren.Network " + Configuration.AppIdentifier };
            _thread.Start();
        }

        /// <summary>
        /// Disconnects every connection with the given reason, waits up to a second for them to
        /// finish, then closes the socket.
        /// </summary>
        public void Shutdown(string bye)
        {
            foreach (NetConnection connection in Connections)
            {
                connection.Disconnect(bye);
            }
            DateTime deadline = DateTime.UtcNow + DisconnectFlushTime + DisconnectFlushTime;
            while (DateTime.UtcNow < deadline)
            {
                lock (_sync)
                {
                    if (_connections.Count == 0)
                    {
                        break;
                    }
                }
                Thread.Sleep(10);
            }
            _running = false;
            if (_thread != null && _thread != Thread.CurrentThread)
            {
                _thread.Join();
            }
            lock (_sync)
            {
                foreach (NetConnection connection in _connections)
                {
                    connection.Status = NetConnectionStatus.Disconnected;
                }
                _connections.Clear();
                if (_socket != null)
                {
                    _socket.Close();
                    _socket = null;
                }
            }
        }

        public NetOutgoingMessage CreateMessage()
        {
            return new NetOutgoingMessage();
        }

        /// <summary>
        /// The next message that arrived, or null when there is none.
        /// </summary>
        public NetIncomingMessage ReadMessage()
        {
            lock (_sync)
            {
                return _incoming.Count > 0 ? _incoming.Dequeue() : null;
            }
        }

        /// <summary>
        /// Asks the peer at the given address whether it runs a session; its answer arrives as a
        /// DiscoveryResponse.
        /// </summary>
        public void DiscoverKnownPeer(IPEndPoint endPoint)
        {
            NetOutgoingMessage datagram = new NetOutgoingMessage();
            datagram.Write(DiscoveryRequestKind);
            datagram.Write(Configuration.AppIdentifier);
            lock (_sync)
            {
                SendTo(datagram, endPoint);
            }
        }

        public void SendDiscoveryResponse(NetOutgoingMessage message, IPEndPoint recipient)
        {
            NetOutgoingMessage datagram = new NetOutgoingMessage();
            datagram.Write(DiscoveryResponseKind);
            datagram.Write(Configuration.AppIdentifier);
            datagram.Write(message.Data, 0, message.LengthBytes);
            lock (_sync)
            {
                SendTo(datagram, recipient);
            }
        }

        /// <summary>
        /// Starts connecting; the hail message reaches the other side as RemoteHailMessage. The
        /// outcome arrives as a StatusChanged message, Connected or Disconnected.
        /// </summary>
        public NetConnection Connect(IPEndPoint remoteEndPoint, NetOutgoingMessage hailMessage)
        {
            NetOutgoingMessage request = new NetOutgoingMessage();
            request.Write(ConnectKind);
            request.Write(Configuration.AppIdentifier);
            if (hailMessage != null)
            {
                request.Write(hailMessage.Data, 0, hailMessage.LengthBytes);
            }
            lock (_sync)
            {
                NetConnection connection = Find(remoteEndPoint);
                if (connection != null)
                {
                    return connection;
                }
                connection = new NetConnection(this, remoteEndPoint);
                connection.ConnectRequest = request.Data.Take(request.LengthBytes).ToArray();
                _connections.Add(connection);
                SetStatus(connection, NetConnectionStatus.InitiatedConnect, "Locally requested connect");
                return connection;
            }
        }

        public void SendMessage(NetOutgoingMessage message, NetConnection recipient, NetDeliveryMethod method)
        {
            lock (_sync)
            {
                if (recipient.Status != NetConnectionStatus.Connected)
                {
                    return;
                }
                int offset = 0;
                do
                {
                    int count = Math.Min(ChunkSize, message.LengthBytes - offset);
                    NetOutgoingMessage datagram = new NetOutgoingMessage();
                    datagram.Write(DataKind);
                    datagram.Write(recipient.NextSendSequence);
                    datagram.Write((byte)(offset + count == message.LengthBytes ? 1 : 0));
                    datagram.Write(message.Data, offset, count);
                    recipient.Waiting.Enqueue(new NetConnection.Datagram
                    {
                        Sequence = recipient.NextSendSequence++,
                        Bytes = datagram.Data.Take(datagram.LengthBytes).ToArray()
                    });
                    offset += count;
                }
                while (offset < message.LengthBytes);
                Pump(recipient, DateTime.UtcNow);
            }
        }

        public void SendMessage(NetOutgoingMessage message, IList<NetConnection> recipients, NetDeliveryMethod method, int sequenceChannel)
        {
            foreach (NetConnection recipient in recipients)
            {
                SendMessage(message, recipient, method);
            }
        }

        internal void Disconnect(NetConnection connection, string byeMessage)
        {
            lock (_sync)
            {
                if (connection.Status == NetConnectionStatus.InitiatedConnect)
                {
                    SendDisconnect(connection, byeMessage);
                }
                else if (connection.Status == NetConnectionStatus.Connected)
                {
                    connection.Status = NetConnectionStatus.Disconnecting;
                    connection.ByeMessage = byeMessage;
                    connection.DisconnectDeadline = DateTime.UtcNow + DisconnectFlushTime;
                }
            }
        }

        private void Run()
        {
            byte[] buffer = new byte[65536];
            while (_running)
            {
                try
                {
                    if (_socket.Poll(10000, SelectMode.SelectRead))
                    {
                        while (_socket.Available > 0)
                        {
                            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                            int length = _socket.ReceiveFrom(buffer, ref from);
                            lock (_sync)
                            {
                                Receive((IPEndPoint)from, buffer.AsSpan(0, length).ToArray());
                            }
                        }
                    }
                }
                catch (SocketException)
                {
                    // An unreachable port reported by the system; the resend or timeout deals with it.
                }
                lock (_sync)
                {
                    DateTime now = DateTime.UtcNow;
                    foreach (NetConnection connection in _connections.ToArray())
                    {
                        Heartbeat(connection, now);
                    }
                }
            }
        }

        private void Receive(IPEndPoint from, byte[] bytes)
        {
            NetIncomingMessage datagram = new NetIncomingMessage(NetIncomingMessageType.Data, bytes, null, from);
            NetConnection connection = Find(from);
            if (connection != null)
            {
                connection.LastHeard = DateTime.UtcNow;
            }
            try
            {
                switch (datagram.ReadByte())
                {
                    case DiscoveryRequestKind:
                        if (datagram.ReadString() == Configuration.AppIdentifier)
                        {
                            Deliver(new NetIncomingMessage(NetIncomingMessageType.DiscoveryRequest, new byte[0], null, from));
                        }
                        break;
                    case DiscoveryResponseKind:
                        if (datagram.ReadString() == Configuration.AppIdentifier)
                        {
                            Deliver(new NetIncomingMessage(NetIncomingMessageType.DiscoveryResponse, Rest(datagram), null, from));
                        }
                        break;
                    case ConnectKind:
                        if (datagram.ReadString() != Configuration.AppIdentifier)
                        {
                            break;
                        }
                        if (connection == null)
                        {
                            if (!Configuration.AcceptIncomingConnections || _connections.Count >= Configuration.MaximumConnections)
                            {
                                NetOutgoingMessage refusal = new NetOutgoingMessage();
                                refusal.Write(DisconnectKind);
                                refusal.Write("Connection refused");
                                SendTo(refusal, from);
                                break;
                            }
                            connection = new NetConnection(this, from);
                            connection.RemoteHailMessage = new NetIncomingMessage(NetIncomingMessageType.Data, Rest(datagram), connection, from);
                            _connections.Add(connection);
                            SetStatus(connection, NetConnectionStatus.Connected, String.Empty);
                        }
                        if (connection.Status == NetConnectionStatus.Connected)
                        {
                            NetOutgoingMessage accept = new NetOutgoingMessage();
                            accept.Write(ConnectAcceptKind);
                            Send(connection, accept);
                        }
                        break;
                    case ConnectAcceptKind:
                        if (connection != null && connection.Status == NetConnectionStatus.InitiatedConnect)
                        {
                            SetStatus(connection, NetConnectionStatus.Connected, String.Empty);
                        }
                        break;
                    case DataKind:
                        if (connection == null)
                        {
                            break;
                        }
                        if (connection.Status == NetConnectionStatus.InitiatedConnect)
                        {
                            // The accept was lost, but data only comes over an accepted connection.
                            SetStatus(connection, NetConnectionStatus.Connected, String.Empty);
                        }
                        ReceiveData(connection, datagram.ReadInt32(), Rest(datagram));
                        break;
                    case AckKind:
                        if (connection != null)
                        {
                            connection.Unacknowledged.Remove(datagram.ReadInt32());
                            Pump(connection, DateTime.UtcNow);
                        }
                        break;
                    case DisconnectKind:
                        if (connection != null)
                        {
                            Close(connection, datagram.ReadString());
                        }
                        break;
                }
            }
            catch (System.IO.EndOfStreamException)
            {
                // Not a datagram of this protocol.
            }
        }

        private void ReceiveData(NetConnection connection, int sequence, byte[] chunk)
        {
            NetOutgoingMessage ack = new NetOutgoingMessage();
            ack.Write(AckKind);
            ack.Write(sequence);
            Send(connection, ack);

            if (sequence < connection.NextReceiveSequence || connection.Status == NetConnectionStatus.Disconnected)
            {
                return;
            }
            connection.Early[sequence] = chunk;
            byte[] next;
            while (connection.Early.TryGetValue(connection.NextReceiveSequence, out next))
            {
                connection.Early.Remove(connection.NextReceiveSequence++);
                connection.Assembling.Write(next, 1, next.Length - 1);
                if (next[0] == 1)
                {
                    Deliver(new NetIncomingMessage(NetIncomingMessageType.Data, connection.Assembling.ToArray(), connection, connection.RemoteEndPoint));
                    connection.Assembling.SetLength(0);
                }
            }
        }

        private void Heartbeat(NetConnection connection, DateTime now)
        {
            if (connection.Status == NetConnectionStatus.InitiatedConnect)
            {
                if (now - connection.LastSent >= ConnectRetryDelay)
                {
                    if (connection.ConnectAttempts++ == ConnectAttempts)
                    {
                        Close(connection, "Failed to establish connection - no response from remote host");
                        return;
                    }
                    Send(connection, connection.ConnectRequest);
                }
                return;
            }
            if (now - connection.LastHeard > ConnectionTimeout)
            {
                Close(connection, "Connection timed out");
                return;
            }
            foreach (NetConnection.Datagram datagram in connection.Unacknowledged.Values)
            {
                if (now - datagram.SentAt >= ResendDelay)
                {
                    datagram.SentAt = now;
                    Send(connection, datagram.Bytes);
                }
            }
            Pump(connection, now);
            if (connection.Status == NetConnectionStatus.Disconnecting &&
                ((connection.Waiting.Count == 0 && connection.Unacknowledged.Count == 0) || now > connection.DisconnectDeadline))
            {
                SendDisconnect(connection, connection.ByeMessage);
                return;
            }
            if (now - connection.LastSent >= TimeSpan.FromSeconds(Configuration.PingInterval))
            {
                NetOutgoingMessage ping = new NetOutgoingMessage();
                ping.Write(PingKind);
                Send(connection, ping);
            }
        }

        /// <summary>
        /// Sends waiting datagrams while fewer than Window are unacknowledged.
        /// </summary>
        private void Pump(NetConnection connection, DateTime now)
        {
            while (connection.Waiting.Count > 0 && connection.Unacknowledged.Count < Window)
            {
                NetConnection.Datagram datagram = connection.Waiting.Dequeue();
                datagram.SentAt = now;
                connection.Unacknowledged[datagram.Sequence] = datagram;
                Send(connection, datagram.Bytes);
            }
        }

        private void SendDisconnect(NetConnection connection, string byeMessage)
        {
            NetOutgoingMessage bye = new NetOutgoingMessage();
            bye.Write(DisconnectKind);
            bye.Write(byeMessage);
            Send(connection, bye);
            Close(connection, byeMessage);
        }

        private void Close(NetConnection connection, string reason)
        {
            _connections.Remove(connection);
            SetStatus(connection, NetConnectionStatus.Disconnected, reason);
        }

        private void SetStatus(NetConnection connection, NetConnectionStatus status, string reason)
        {
            connection.Status = status;
            NetOutgoingMessage content = new NetOutgoingMessage();
            content.Write((byte)status);
            content.Write(reason);
            Deliver(new NetIncomingMessage(NetIncomingMessageType.StatusChanged, content.Data.Take(content.LengthBytes).ToArray(), connection, connection.RemoteEndPoint));
        }

        private void Deliver(NetIncomingMessage message)
        {
            if (Configuration.IsMessageTypeEnabled(message.MessageType))
            {
                _incoming.Enqueue(message);
            }
        }

        private NetConnection Find(IPEndPoint endPoint)
        {
            return _connections.FirstOrDefault(c => c.RemoteEndPoint.Equals(endPoint));
        }

        private static byte[] Rest(NetIncomingMessage datagram)
        {
            return datagram.ReadBytes((int)((datagram.LengthBits - datagram.Position) / 8));
        }

        private void Send(NetConnection connection, NetOutgoingMessage datagram)
        {
            Send(connection, datagram.Data.Take(datagram.LengthBytes).ToArray());
        }

        private void Send(NetConnection connection, byte[] bytes)
        {
            connection.LastSent = DateTime.UtcNow;
            if (_socket != null)
            {
                _socket.SendTo(bytes, connection.RemoteEndPoint);
            }
        }

        private void SendTo(NetOutgoingMessage datagram, IPEndPoint endPoint)
        {
            if (_socket != null)
            {
                _socket.SendTo(datagram.Data, 0, datagram.LengthBytes, SocketFlags.None, endPoint);
            }
        }
    }
}
