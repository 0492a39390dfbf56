using System;

using Prilerel.IO;
using Prilerel.Network;

namespace SpaceMiner
{
    /// <summary>
    /// Carries the unique id that the host gives a joining player.
    /// </summary>
    public class SyncUniqueID
    {
        /// <summary>
        /// The body is a single Int32.
        /// </summary>
        public static NetworkMessage PackMessage(int uniqueID)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(4);
            buffer.Write(uniqueID);
            return new NetworkMessage { Code = NetCode.SyncUniqueID, Buffer = buffer };
        }

        public static int UnPackMessage(NetworkMessage msg)
        {
            return msg.Buffer.ReadInt32();
        }
    }
}
