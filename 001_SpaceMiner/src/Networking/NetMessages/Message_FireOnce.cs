/*
 * Builds and reads the message with code 52 for a single shot, carrying the bullet type, the
 * shooter's id and the aim direction.
 */
using System;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Bullets;
using Prilerel.IO;
using Prilerel.Network;

namespace SpaceMiner.Networking.NetMessages
{
    public class Message_FireOnce
    {
        public Bullet.BulletType BulletType;

        public int PlayerID;

        public Vector3 LookVector;

        public static NetworkMessage PackMessage(int playerID, Bullet.BulletType type, Vector3 lookVector)
        {
            var buff = new DynamicCustomBinaryBuffer(32);
            // The bullet type is cast to one byte, so only enum values up to 255 come back
            // unchanged. The look vector is written after the player id.
            buff.Write((byte)type);
            buff.Write(playerID);
            buff.Write(lookVector);

            var msg = new NetworkMessage();
            msg.Buffer = buff;
            msg.Code = (NetCode)52;
            msg.Gamer_To = null;

            return msg;
        }

        public static Message_FireOnce UnPackMessage(NetworkMessage msg)
        {
            var buff = msg.Buffer;

            var shootMsg = new Message_FireOnce();
            // Must read the byte, then the int, then the vector, matching the order PackMessage
            // writes them.
            shootMsg.BulletType = (Bullet.BulletType)buff.ReadByte();
            shootMsg.PlayerID = buff.ReadInt32();
            shootMsg.LookVector = buff.ReadVector3();
            return shootMsg;
        }
    }
}
