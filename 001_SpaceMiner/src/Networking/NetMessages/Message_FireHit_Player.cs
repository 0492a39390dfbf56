/*
 * Builds and reads the message with code 53, which reports that one player's shot hit another
 * player for a given amount of damage.
 */
using Prilerel;
using Prilerel.IO;
using Prilerel.Network;
using SpaceMiner.GameObjects.Bullets;

namespace SpaceMiner.Networking.NetMessages
{
    public class Message_FireHit_Player
    {
        public int FiringPlayerID;

        public int HitPlayerID;

        public byte Damage;

        public Bullet.BulletType BulletType;

        public static NetworkMessage PackMessage(int firingPlayerID, int hitPlayerID, Bullet.BulletType type, byte damage)
        {
            var buff = new DynamicCustomBinaryBuffer(4);
            // Payload order is the bullet type byte, the firing player id, the hit player id and
            // the damage byte. Unlike the mob message, the hit id keeps its full int here.
            buff.Write((byte)type);
            buff.Write(firingPlayerID);
            buff.Write(hitPlayerID);
            buff.Write(damage);

            var msg = new NetworkMessage();
            msg.Buffer = buff;
            msg.Code = (NetCode)53;
            msg.Gamer_To = null;

            return msg;
        }

        public static Message_FireHit_Player UnPackMessage(NetworkMessage msg)
        {
            var buff = msg.Buffer;

            var message = new Message_FireHit_Player();
            // Fields are read back in the same order they were written. Damage is a single byte,
            // so it ranges from 0 to 255.
            message.BulletType = (Bullet.BulletType)buff.ReadByte();
            message.FiringPlayerID = buff.ReadInt32();
            message.HitPlayerID = buff.ReadInt32();
            message.Damage = buff.ReadByte();

            return message;
        }
    }
}
