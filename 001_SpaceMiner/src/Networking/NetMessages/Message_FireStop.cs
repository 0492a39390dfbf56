/*
 * Builds and reads the message with code 51, whose only payload is the id of the player who
 * stopped firing.
 */
using System;
using Prilerel.IO;
using Prilerel.Network;

namespace SpaceMiner.Networking.NetMessages
{
    public class Message_FireStop
    {
        public int PlayerID;

        public static NetworkMessage PackMessage(int playerID)
        {
            var buff = new DynamicCustomBinaryBuffer(4);
            buff.Write(playerID);

            var msg = new NetworkMessage();
            msg.Buffer = buff;
            msg.Code = (NetCode)51;
            msg.Gamer_To = null;

            return msg;
        }

        public static Message_FireStop UnPackMessage(NetworkMessage msg)
        {
            var buff = msg.Buffer;

            var stopShootMsg = new Message_FireStop();
            // Reads back the single int that PackMessage wrote.
            stopShootMsg.PlayerID = buff.ReadInt32();

            return stopShootMsg;
        }
    }
}
