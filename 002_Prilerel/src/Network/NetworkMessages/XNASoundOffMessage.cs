/*
 * Packs a single player id into a network message with code XNA_SOUND_OFF and unpacks it again.
 * The reader takes one Int32 from the buffer, which must match the single int the packer writes.
 */
using System;
using Prilerel.IO;

namespace Prilerel.Network.NetworkMessages
{
    public class XNASoundOffMessage
    {
        public int PlayerUniqueId { get; set; }

        public static NetworkMessage PackMessage(int uniqueID)
        {
            var buffer = new DynamicCustomBinaryBuffer(4);
            buffer.Write(uniqueID);
            return new NetworkMessage()
            {
                Code = NetCode.XNA_SOUND_OFF,
                Buffer = buffer,
            };
        }

        public static XNASoundOffMessage UnPackMessage(NetworkMessage msg)
        {
            var buffer = msg.Buffer;
            var uniqueId = buffer.ReadInt32();

            return new XNASoundOffMessage()
            {
                PlayerUniqueId = uniqueId,
            };
        }
    }
}
