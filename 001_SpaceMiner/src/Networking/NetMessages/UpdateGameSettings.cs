/*
 * Carries the peaceful-mode setting as one byte in a message marked for broadcast: 1 for peaceful,
 * 0 otherwise.
 */
using Prilerel.IO;
using Prilerel.Network;

namespace SpaceMiner.Networking.NetMessages
{
    public class UpdateGameSettings
    {
        public const int MSGPackLength = 1;

        public static NetworkMessage PackMessage(bool life_isPeaceful)
        {
            DynamicCustomBinaryBuffer buff = new DynamicCustomBinaryBuffer(MSGPackLength);

            //Add
            int b = life_isPeaceful ? 1 : 0;
            buff.Write((byte)b);

            NetworkMessage netWorkMessage = new NetworkMessage(); //write message
            netWorkMessage.Code = NetCode.NetCode_Settings;//set code
            netWorkMessage.Buffer = buff;//set data
            netWorkMessage.Broadcast = true;
            return netWorkMessage;
        }

        public static bool UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buff = msg.Buffer;


            byte val = buff.ReadByte();

            // Only a byte of exactly 1 means peaceful; any other value, such as 2, reads as false.
            return val == 1;
        }
    }
}
