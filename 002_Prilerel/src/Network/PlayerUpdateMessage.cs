/*
 * Converts a player's state to and from a broadcast network message. PackMessage writes the
 * position, the camera look vector and a one-byte direction code for the camera's down vector, and
 * tags the message PLAYER_POSITION_BROADCAST from the player's gamer. UnPackMessage reads the same
 * three fields in the same order and stamps the result with the receiver's total game time in
 * milliseconds, so the read order must match the write order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Prilerel.Helpers;
using Prilerel.IO;
using Prilerel.Primitive;

namespace Prilerel.Network
{
    public class PlayerUpdateMessage
    {
        private Vector3 position;
        private Vector3 lookVector;
        private DirectionCode down;
        private float elaspedGameTimeMilliseconds;
        private PrilerelNetworkGamer gamer;

        /// <summary>
        /// Read through Gamer_From, so it throws if the message carried no gamer.
        /// </summary>
        public int PlayerUniqueId { get { return Gamer_From.UniqueID; } }
        public Vector3 Position { get { return position; } private set { position = value; } }
        public Vector3 LookVector { get { return lookVector; } private set { lookVector = value; } }
        public DirectionCode Down { get { return down; } private set { down = value; } }
        public float ElaspedGameTime { get { return elaspedGameTimeMilliseconds; } private set { elaspedGameTimeMilliseconds = value; } }
        public PrilerelNetworkGamer Gamer_From { get { return gamer; } private set { gamer = value; } }

        public static NetworkMessage PackMessage(GameObjects.PlayerBase player)
        {
            // 25 bytes covers two Vector3 values of three 4-byte floats each plus the direction
            // byte.
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(25);
            buffer.Write(player.Position);
            buffer.Write(player.Camera.LookVector);
            buffer.Write((byte)DirectionCodeDecoder.GetDirForVector3(player.Camera.PlayerDown));

            NetworkMessage msg = new NetworkMessage();
            msg.Code = NetCode.PLAYER_POSITION_BROADCAST;
            msg.Buffer = buffer;
            msg.Broadcast = true;
            msg.Gamer_From = player.Gamer;
            return msg;
        }

        public static PlayerUpdateMessage UnPackMessage(NetworkMessage msg, GameTime gameTime)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            PlayerUpdateMessage playerUpdateMessage = new PlayerUpdateMessage();
            playerUpdateMessage.Position = buffer.ReadVector3();
            playerUpdateMessage.LookVector = buffer.ReadVector3();
            playerUpdateMessage.Down = (DirectionCode)buffer.ReadByte();
            playerUpdateMessage.Gamer_From = msg.Gamer_From;
            // Records when the update was unpacked on this machine, not when it was sent.
            playerUpdateMessage.ElaspedGameTime = (float)gameTime.TotalGameTime.TotalMilliseconds;
            return playerUpdateMessage;
        }
    }
}
