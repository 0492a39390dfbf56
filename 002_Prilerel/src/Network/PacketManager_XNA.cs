using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;
using Prilerel.GameScreens;

namespace Prilerel.Network
{
    /// <summary>
    /// Packet manager of the XNA transport, over the handler's network session: queued messages are
    /// sent from the first local gamer with the delivery each queue stands for, and the packets each
    /// local gamer receives become Inbox messages from the sender's gamer (its Tag).
    /// </summary>
    public class PacketManager_XNA : PrilerelPacketManager
    {
        public override void Update(PrilerelNetworkHandler handler)
        {
            NetworkSession session = ((NetworkHandler_XNA)handler).Session;
            if (session == null || session.LocalGamers.Count == 0)
            {
                return;
            }

            LocalNetworkGamer sender = session.LocalGamers[0];
            Send(sender, _outboxR, SendDataOptions.Reliable);
            Send(sender, _outboxIO, SendDataOptions.InOrder);
            Send(sender, _outboxRIO, SendDataOptions.ReliableInOrder);

            foreach (LocalNetworkGamer gamer in session.LocalGamers)
            {
                while (gamer.IsDataAvailable)
                {
                    PacketReader reader = new PacketReader();
                    NetworkGamer from;
                    gamer.ReceiveData(reader, out from);
                    Inbox.Enqueue(NetworkMessage.ReadMessage(reader, from.Tag as PrilerelNetworkGamer));
                }
            }
        }

        private static void Send(LocalNetworkGamer sender, List<NetworkMessage> outbox, SendDataOptions options)
        {
            foreach (NetworkMessage message in outbox)
            {
                PacketWriter writer = new PacketWriter();
                message.WriteData(writer);
                sender.SendData(writer, options);
            }
            outbox.Clear();
        }
    }
}
