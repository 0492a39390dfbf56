using Microsoft.Xna.Framework;
using Prilerel.IO;
using Prilerel.Network;

namespace AiLab.Networking.Mobs
{
    /// <summary>
    /// A client asks the host to spawn a creature; the host answers every peer with MobSpawnMsg.
    /// </summary>
    public class MobSpawnRequestMsg
    {
        public const int MSGPackLength = 17;

        public byte EntityType;
        public Vector3 Position;
        public int ClientUniqueId;

        /// <summary>
        /// The kind byte, the position and the requesting player's unique id: 17 bytes.
        /// </summary>
        public static NetworkMessage PackMessage(byte entityType, Vector3 position, int clientUniqueId)
        {
            DynamicCustomBinaryBuffer buff = new DynamicCustomBinaryBuffer(MSGPackLength);
            buff.Write(entityType);
            buff.Write(position);
            buff.Write(clientUniqueId);

            NetworkMessage netWorkMessage = new NetworkMessage();
            netWorkMessage.Code = NetCode.MOBSPAWNREQ;
            netWorkMessage.Buffer = buff;
            return netWorkMessage;
        }

        public static MobSpawnRequestMsg UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buff = msg.Buffer;

            MobSpawnRequestMsg message = new MobSpawnRequestMsg();
            message.EntityType = buff.ReadByte();
            message.Position = buff.ReadVector3();
            message.ClientUniqueId = buff.ReadInt32();
            return message;
        }
    }
}
