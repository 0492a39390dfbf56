using System;
using System.Collections.Generic;
using Lidgren.Network;
using Prilerel.GameScreens;
using Prilerel.Network.IO;

namespace Prilerel.Network.PC
{
    /// <summary>
    /// Packet manager of the PC transport, over the handler's Lidgren peer. The host answers
    /// discovery requests with its gamertag; a joining client then connects with its own gamertag as
    /// the hail. Each connected peer becomes a NetworkGamer_PC: on the host a new player with the
    /// unique id HostIO gives it, on the client the host with id 0, which completes the join.
    /// </summary>
    public class PacketManager_PC : PrilerelPacketManager
    {
        /// <summary>
        /// The host that answered discovery, while the client is connecting to it.
        /// </summary>
        private ConnectionDescription _joiningHost;

        public override void Update(PrilerelNetworkHandler handler)
        {
            NetworkHandler_PC pcHandler = (NetworkHandler_PC)handler;
            NetServer peer = pcHandler._server ?? pcHandler._client;
            if (peer == null)
            {
                return;
            }

            Send(peer, _outboxR, NetDeliveryMethod.ReliableUnordered);
            Send(peer, _outboxIO, NetDeliveryMethod.UnreliableSequenced);
            Send(peer, _outboxRIO, NetDeliveryMethod.ReliableOrdered);

            NetIncomingMessage incoming;
            while ((incoming = peer.ReadMessage()) != null)
            {
                switch (incoming.MessageType)
                {
                    case NetIncomingMessageType.DiscoveryRequest:
                        if (pcHandler.IsHost)
                        {
                            NetOutgoingMessage response = peer.CreateMessage();
                            response.Write(pcHandler.ThisGamer.Gamertag);
                            peer.SendDiscoveryResponse(response, incoming.SenderEndPoint);
                        }
                        break;
                    case NetIncomingMessageType.DiscoveryResponse:
                        if (!pcHandler.IsHost && _joiningHost == null && peer.Connections.Count == 0)
                        {
                            _joiningHost = new ConnectionDescription
                            {
                                GamerTag = incoming.ReadString(),
                                IP = incoming.SenderEndPoint.Address.ToString(),
                                Port = incoming.SenderEndPoint.Port
                            };
                            NetOutgoingMessage hail = peer.CreateMessage();
                            hail.Write(pcHandler.ThisGamer.Gamertag);
                            peer.Connect(incoming.SenderEndPoint, hail);
                        }
                        break;
                    case NetIncomingMessageType.StatusChanged:
                        StatusChanged(pcHandler, incoming);
                        break;
                    case NetIncomingMessageType.Data:
                        Receive(pcHandler, incoming);
                        break;
                }
            }
        }

        /// <summary>
        /// A broadcast, or a message to nobody in particular, goes to every connection; otherwise
        /// to the connection of the gamer it is addressed to.
        /// </summary>
        private void Send(NetServer peer, List<NetworkMessage> outbox, NetDeliveryMethod method)
        {
            foreach (NetworkMessage message in outbox)
            {
                List<NetConnection> recipients;
                NetworkGamer_PC to = message.Gamer_To as NetworkGamer_PC;
                if (message.Broadcast || message.Gamer_To == null)
                {
                    recipients = peer.Connections;
                }
                else if (to != null && to.PCGamerConnection != null)
                {
                    recipients = new List<NetConnection> { to.PCGamerConnection };
                }
                else
                {
                    continue;
                }
                if (recipients.Count == 0)
                {
                    continue;
                }
                try
                {
                    NetOutgoingMessage outgoing = peer.CreateMessage();
                    message.WriteData(outgoing);
                    peer.SendMessage(outgoing, recipients, method, 0);
                }
                catch (Exception e)
                {
                    Logger.Log(e);
                    Inbox.Enqueue(new NetworkMessage { Code = NetCode.PACKETREADER_WRITE_ERROR, Gamer_From = message.Gamer_From });
                }
            }
            outbox.Clear();
        }

        private void StatusChanged(NetworkHandler_PC handler, NetIncomingMessage incoming)
        {
            NetConnectionStatus status = (NetConnectionStatus)incoming.ReadByte();
            string reason = incoming.ReadString();
            NetworkGamers_PC gamers = (NetworkGamers_PC)handler._networkGamers;
            NetConnection connection = incoming.SenderConnection;

            if (status == NetConnectionStatus.Connected)
            {
                if (handler.IsHost)
                {
                    string gamerTag = connection.RemoteHailMessage.ReadString();
                    if (handler.CheckBanned(gamerTag))
                    {
                        connection.Disconnect("Banned");
                        return;
                    }
                    ConnectionDescription description = new ConnectionDescription
                    {
                        GamerTag = gamerTag,
                        IP = connection.RemoteEndPoint.Address.ToString(),
                        Port = connection.RemoteEndPoint.Port
                    };
                    NetworkGamer_PC gamer = new NetworkGamer_PC(description, connection, false, HostIO.HostInfo.GetUniqueId(gamerTag));
                    gamers.AddOrReplaceGamer(gamer);
                    Inbox.Enqueue(new NetworkMessage { Code = NetCode.PLAYER_JOINED, Gamer_From = gamer });
                }
                else if (_joiningHost != null)
                {
                    NetworkGamer_PC host = new NetworkGamer_PC(_joiningHost, connection, true, 0);
                    _joiningHost = null;
                    gamers.AddOrReplaceGamer(host);
                    handler.Host = host;
                    handler.NotifyFirstJoin(true);
                }
            }
            else if (status == NetConnectionStatus.Disconnected)
            {
                NetworkGamer_PC gamer = gamers.FindGamerByIP(connection.RemoteEndPoint);
                if (gamer != null)
                {
                    gamers.RemoveGamer(gamer);
                    Inbox.Enqueue(new NetworkMessage
                    {
                        Code = gamer.IsHost ? NetCode.HOST_DISCONNECT : NetCode.PLAYER_DISCONNECT,
                        Gamer_From = gamer,
                        Object = reason
                    });
                }
                else if (!handler.IsHost && _joiningHost != null)
                {
                    // The host answered discovery but the connection failed.
                    _joiningHost = null;
                    handler.NotifyFirstJoin(false);
                }
            }
        }

        private void Receive(NetworkHandler_PC handler, NetIncomingMessage incoming)
        {
            NetworkGamer_PC gamer = ((NetworkGamers_PC)handler._networkGamers).FindGamerByIP(incoming.SenderEndPoint);
            if (gamer == null)
            {
                return;
            }
            try
            {
                Inbox.Enqueue(NetworkMessage.ReadMessage(incoming, gamer));
            }
            catch (Exception e)
            {
                Logger.Log(e);
                Inbox.Enqueue(new NetworkMessage { Code = NetCode.PACKETREADER_READ_ERROR, Gamer_From = gamer });
            }
        }
    }
}
