using Prilerel.IO;
using Prilerel.Network;

namespace AiLab.Networking.Mobs
{
    /// <summary>
    /// A creature run by one game struck a player of another; that player's game applies the
    /// damage.
    /// </summary>
    public class MobHitPlayer
    {
        public const int MSGPackLength = 8;

        public int playerUID;
        public float damage;

        public static NetworkMessage PackMessage(int playerUID, float damage)
        {
            DynamicCustomBinaryBuffer buff = new DynamicCustomBinaryBuffer(MSGPackLength);
            buff.Write(playerUID);
            buff.Write(damage);

            NetworkMessage netWorkMessage = new NetworkMessage();
            netWorkMessage.Code = NetCode.MOB_HITPLAYER;
            netWorkMessage.Buffer = buff;
            return netWorkMessage;
        }

        public static MobHitPlayer UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buff = msg.Buffer;

            MobHitPlayer message = new MobHitPlayer();
            message.playerUID = buff.ReadInt32();
            message.damage = buff.ReadFloat();
            return message;
        }
    }
}
