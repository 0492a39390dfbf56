using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.PC;
using Xunit;

namespace SpaceMiner.Tests
{
    [Collection("NetworkHandler")]
    public class NetworkHandlerTests
    {
        /// <summary>
        /// The host runs on the port in Settings.XML (Settings/Server/General/Port); the client knows
        /// it as a remote connection, finds it in its session list and joins it.
        /// </summary>
        [Fact]
        public void ClientFindsAndJoinsHostSessionAndMessagesCrossBothWays()
        {
            Prilerel.GlobalHelpers.GameTitle = "SpaceMiner";
            var host = new NetworkHandler_PC();
            var client = new NetworkHandler_PC();
            host.ThisGamer = new NetworkGamer_PC(new ConnectionDescription { GamerTag = "Host" }, null, true, 0);
            host._networkGamers.AddOrReplaceGamer(host.ThisGamer);
            client.ThisGamer = new NetworkGamer_PC(new ConnectionDescription { GamerTag = "Client" }, null, true, 0);
            client._networkGamers.AddOrReplaceGamer(client.ThisGamer);
            var settings = new System.Xml.XmlDocument();
            settings.Load("Settings.XML");
            client.GetClientConnections().RemoteConnections.Add(new ConnectionDescription
            {
                GamerTag = "Host",
                IP = "127.0.0.1",
                Port = Convert.ToInt32(settings.SelectSingleNode("Settings/Server/General/Port").InnerText)
            });
            try
            {
                host.RunAsHost("SpaceMiner", String.Empty);
                Assert.Equal(NetCode.START_GAME_AS_HOST, WaitFor(host, m => true).Code);

                PrilerelNetworkHandler.NetworkHandler = client;
                NetworkSessionInfo session = client.GetSessionList().List.Single();
                Assert.Equal("Host", session.JoinTag);
                bool? joined = null;
                client.JoinGame(session, result => joined = result);
                for (int i = 0; i < 1000 && joined == null; i++)
                {
                    Thread.Sleep(10);
                }
                Assert.True(joined);
                Assert.Equal("Host", client.Host.Gamertag);
                PrilerelNetworkGamer joiner = WaitFor(host, m => m.Code == NetCode.PLAYER_JOINED).Gamer_From;
                Assert.Equal("Client", joiner.Gamertag);

                client.SendMessageR(new NetworkMessage { Code = NetCode.SYNCREQUEST, Buffer = Payload(7), Gamer_From = client.ThisGamer, Gamer_To = client.Host });
                NetworkMessage atHost = WaitFor(host, m => m.Code == NetCode.SYNCREQUEST);
                Assert.Same(joiner, atHost.Gamer_From);
                Assert.Equal(7, atHost.Buffer.ReadInt32());

                host.SendMessageR(new NetworkMessage { Code = NetCode.SYNC_UNIQUEID, Buffer = Payload(joiner.UniqueID), Gamer_From = host.ThisGamer, Gamer_To = joiner });
                NetworkMessage atClient = WaitFor(client, m => m.Code == NetCode.SYNC_UNIQUEID);
                Assert.Same(client.Host, atClient.Gamer_From);
                Assert.Equal(joiner.UniqueID, atClient.Buffer.ReadInt32());
            }
            finally
            {
                client.StopNetwork();
                host.StopNetwork();
            }
        }

        private static DynamicCustomBinaryBuffer Payload(int value)
        {
            var buffer = new DynamicCustomBinaryBuffer(4);
            buffer.Write(value);
            return buffer;
        }

        private static NetworkMessage WaitFor(PrilerelNetworkHandler handler, Func<NetworkMessage, bool> match)
        {
            var messages = new List<NetworkMessage>();
            for (int i = 0; i < 1000; i++)
            {
                handler.ReceiveMessages(messages);
                NetworkMessage found = messages.FirstOrDefault(match);
                if (found != null)
                {
                    return found;
                }
                Thread.Sleep(10);
            }
            throw new TimeoutException();
        }
    }
}
