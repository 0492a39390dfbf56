/*
 * Wraps the data from VLockChangeLog.SerializeLog in a NetworkMessage tagged
 * NetCode.VLockChangeLog, and on receipt passes the message buffer back to
 * VLockChangeLog.DeserializeLog.
 */
using System;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Primitive;

namespace SpaceMiner.Networking.NetMessages
{
    public class VLockChangeLogMsg
    {
        public static NetworkMessage PackMessage()
        {
            DynamicCustomBinaryBuffer buffer = VLockChangeLog.SerializeLog();

            NetworkMessage m = new NetworkMessage();
            m.Code = NetCode.VLockChangeLog;
            m.Buffer = buffer;
            return m;
        }

        public static void UnPack(NetworkMessage msg)
        {
            VLockChangeLog.DeserializeLog(msg.Buffer);
        }
    }
}
