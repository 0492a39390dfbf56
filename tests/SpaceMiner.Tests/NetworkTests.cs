using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lidgren.Network;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.PC;
using PublicIPService;
using Xunit;

namespace SpaceMiner.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void NetworkMessageCrossesALoopbackConnectionWithItsCodeAndPayload()
        {
            NetServer host = StartPeer(), client = StartPeer();
            try
            {
                NetConnection toHost = Connect(client, host);
                var payload = new DynamicCustomBinaryBuffer(8);
                payload.Write(4242);
                NetOutgoingMessage outgoing = client.CreateMessage();
                new NetworkMessage { Code = NetCode.SYNCREQUEST, Buffer = payload }.WriteData(outgoing);
                client.SendMessage(outgoing, toHost, NetDeliveryMethod.ReliableOrdered);

                NetworkMessage received = NetworkMessage.ReadMessage(WaitFor(host, NetIncomingMessageType.Data), null);
                Assert.Equal(NetCode.SYNCREQUEST, received.Code);
                Assert.Equal(4242, received.Buffer.ReadInt32());
            }
            finally
            {
                client.Shutdown("");
                host.Shutdown("");
            }
        }

        [Fact]
        public void MessageWhoseLengthExceedsThePacketIsRefused()
        {
            NetServer host = StartPeer(), client = StartPeer();
            try
            {
                NetConnection toHost = Connect(client, host);
                NetOutgoingMessage outgoing = client.CreateMessage();
                outgoing.Write((byte)NetCode.SYNCREQUEST);
                outgoing.Write(8);
                outgoing.Write(new byte[7], 0, 7);
                client.SendMessage(outgoing, toHost, NetDeliveryMethod.ReliableOrdered);

                NetIncomingMessage incoming = WaitFor(host, NetIncomingMessageType.Data);
                Assert.Throws<InvalidDataException>(() => NetworkMessage.ReadMessage(incoming, null));
            }
            finally
            {
                client.Shutdown("");
                host.Shutdown("");
            }
        }

        [Fact]
        public void PublicIPAddressIsWhatTheConfiguredServiceAnswers()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var answerer = new PublicIPAnswerer(String.Format("http://127.0.0.1:{0}/", port));
            try
            {
                NetworkHelper.PublicIPAddressUrl = String.Format("http://127.0.0.1:{0}/ipaddress/", port);
                Assert.Equal("127.0.0.1", NetworkHelper.GetPublicIPAddress());
            }
            finally
            {
                NetworkHelper.PublicIPAddressUrl = null;
                answerer.Stop();
            }
        }

        private static NetServer StartPeer()
        {
            var config = new NetPeerConfiguration("NetworkTests") { AcceptIncomingConnections = true };
            var peer = new NetServer(config);
            peer.Start();
            return peer;
        }

        private static NetConnection Connect(NetServer client, NetServer host)
        {
            NetConnection connection = client.Connect(new IPEndPoint(IPAddress.Loopback, host.Port), null);
            while (connection.Status != NetConnectionStatus.Connected)
            {
                WaitFor(client, NetIncomingMessageType.StatusChanged);
            }
            return connection;
        }

        private static NetIncomingMessage WaitFor(NetServer peer, NetIncomingMessageType type)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < deadline)
            {
                NetIncomingMessage message = peer.ReadMessage();
                if (message != null && message.MessageType == type)
                {
                    return message;
                }
                Thread.Sleep(message == null ? 5 : 0);
            }
            throw new TimeoutException(type.ToString());
        }
    }
}
