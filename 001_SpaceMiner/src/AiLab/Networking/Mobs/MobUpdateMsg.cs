using System;
using Microsoft.Xna.Framework;
using Prilerel.IO;
using Prilerel.Network;

namespace AiLab.Networking.Mobs
{
    /// <summary>
    /// The owner of a creature sends where it is and where it faces.
    /// </summary>
    public class MobUpdateMsg
    {
        public const int MSGPackLength = 28;

        public int mobID;
        public Vector3 position;
        public Vector3 rotation;
        /// <summary>
        /// Game time the message was unpacked; the creature moves to the new position from then.
        /// </summary>
        public TimeSpan received;

        /// <summary>
        /// The mob id, the position and the facing vector: 28 bytes.
        /// </summary>
        public static NetworkMessage PackMessage(int mobID, Vector3 position, Vector3 rotation)
        {
            DynamicCustomBinaryBuffer buff = new DynamicCustomBinaryBuffer(MSGPackLength);
            buff.Write(mobID);
            buff.Write(position);
            buff.Write(rotation);

            NetworkMessage netWorkMessage = new NetworkMessage();
            netWorkMessage.Code = NetCode.MOBUPDATE;
            netWorkMessage.Buffer = buff;
            netWorkMessage.Broadcast = true;
            return netWorkMessage;
        }

        public static MobUpdateMsg UnPack(NetworkMessage msg, GameTime gameTime)
        {
            DynamicCustomBinaryBuffer buff = msg.Buffer;

            MobUpdateMsg message = new MobUpdateMsg();
            message.mobID = buff.ReadInt32();
            message.position = buff.ReadVector3();
            message.rotation = buff.ReadVector3();
            message.received = gameTime.TotalGameTime;
            return message;
        }
    }
}
