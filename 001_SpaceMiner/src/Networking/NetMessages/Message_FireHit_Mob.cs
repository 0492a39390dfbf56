/*
 * Builds and reads the message with code 54, which reports that a player's shot hit a mob for a
 * given amount of damage.
 */
using Prilerel;
using Prilerel.IO;
using Prilerel.Network;
using SpaceMiner.GameObjects.Bullets;

namespace SpaceMiner.Networking.NetMessages
{
    public class Message_FireHit_Mob
    {
        public int FiringPlayerID;

        public int HitMobID;

        public byte Damage;

        public Bullet.BulletType BulletType;

        public static NetworkMessage PackMessage(int firingPlayerID, int hitMobID, Bullet.BulletType type, byte damage)
        {
            // The payload is the bullet type byte, the four-byte firing player id, the mob id as
            // one byte and the damage byte. Because the mob id travels as a single byte, only ids
            // 0–255 come back unchanged.
            var buff = new DynamicCustomBinaryBuffer(7);
            buff.Write((byte)type);
            buff.Write(firingPlayerID);
            buff.Write((byte)hitMobID);
            buff.Write(damage);

            var msg = new NetworkMessage();
            msg.Buffer = buff;
            msg.Code = (NetCode)54;
            msg.Gamer_To = null;

            return msg;
        }

        public static Message_FireHit_Mob UnPackMessage(NetworkMessage msg)
        {
            var buff = msg.Buffer;

            var message = new Message_FireHit_Mob();
            // The read order mirrors PackMessage. HitMobID always comes back as a value from 0 to
            // 255.
            message.BulletType = (Bullet.BulletType)buff.ReadByte();
            message.FiringPlayerID = buff.ReadInt32();
            message.HitMobID = buff.ReadByte();
            message.Damage = buff.ReadByte();

            return message;
        }
    }
}
