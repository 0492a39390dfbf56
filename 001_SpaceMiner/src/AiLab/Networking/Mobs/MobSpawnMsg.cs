using Microsoft.Xna.Framework;
using Prilerel.IO;
using Prilerel.Network;

namespace AiLab.Networking.Mobs
{
    /// <summary>
    /// The host tells every peer that a creature exists: its kind, position, id and the player
    /// whose game runs it.
    /// </summary>
    public class MobSpawnMsg
    {
        public const int MSGPackLength = 21;

        public byte entityType;
        public Vector3 position;
        public int mobID;
        public int ownerID;

        /// <summary>
        /// The kind byte, the position, the mob id and the owner's unique id: 21 bytes.
        /// </summary>
        public static NetworkMessage PackMessage(byte entityType, Vector3 position, int mobID, int ownerID)
        {
            DynamicCustomBinaryBuffer buff = new DynamicCustomBinaryBuffer(MSGPackLength);
            buff.Write(entityType);
            buff.Write(position);
            buff.Write(mobID);
            buff.Write(ownerID);

            NetworkMessage netWorkMessage = new NetworkMessage();
            netWorkMessage.Code = NetCode.MOBSPAWN;
            netWorkMessage.Buffer = buff;
            netWorkMessage.Broadcast = true;
            return netWorkMessage;
        }

        public static MobSpawnMsg UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buff = msg.Buffer;

            MobSpawnMsg message = new MobSpawnMsg();
            message.entityType = buff.ReadByte();
            message.position = buff.ReadVector3();
            message.mobID = buff.ReadInt32();
            message.ownerID = buff.ReadInt32();
            return message;
        }
    }
}
