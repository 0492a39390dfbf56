/*
 * Builds and reads the network message with code 50, which carries a bullet type and a player id.
 */
using System;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Bullets;
using Prilerel.IO;
using Prilerel.Network;

namespace SpaceMiner.Networking.NetMessages
{
    public class Message_FireBegin
    {
        public Bullet.BulletType BulletType;

        public int PlayerID;

        public static NetworkMessage PackMessage(int playerID, Bullet.BulletType type, Vector3 lookVector)
        {
            // The payload is the bullet type as one byte followed by the player id. No target
            // gamer is set on the message.
            var buff = new DynamicCustomBinaryBuffer(32);
            buff.Write((byte)type);
            buff.Write(playerID);

            var msg = new NetworkMessage();
            msg.Buffer = buff;
            msg.Code = (NetCode)50;
            msg.Gamer_To = null;

            return msg;
        }

        public static Message_FireBegin UnPackMessage(NetworkMessage msg)
        {
            // Fields are read in the same order PackMessage writes them, so changing the order on
            // either side breaks the other.
            var buff = msg.Buffer;

            var shootMsg = new Message_FireBegin();
            shootMsg.BulletType = (Bullet.BulletType)buff.ReadByte();
            shootMsg.PlayerID = buff.ReadInt32();

            return shootMsg;
        }
    }
}
