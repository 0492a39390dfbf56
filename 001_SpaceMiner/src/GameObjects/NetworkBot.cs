using System;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.Screens;

namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// Bots that exist on the network
    /// </summary>
    public class NetworkBot : Bot
    {
        /// <summary>
        /// The number of bytes required to be allocated in a message pack before writing a position
        /// </summary>
        public const int MSGPackPositionLength = 14;

        /// <summary>
        /// The number of bytes required to be allocated in a message pack before writing a rotation
        /// </summary>
        public const int MSGPackRotationLength = 9;

        /// <summary>
        /// The team this bot is on
        /// </summary>
        public override byte TeamId
        {
            get { return _teamID; }
            set { _teamID = value; }
        }
        private byte _teamID;

        /// <summary>
        /// The bot sits at the origin with zero rotation until position and rotation messages
        /// arrive. Update does nothing, so these messages are its only source of state.
        /// </summary>
        public NetworkBot(PrilerelNetworkGamer owner)
        {
            this.Gamer = new BotGamer(owner);
            this.Position = Vector3.Zero;
            this.rotation = 0f;
        }

        /// <summary>
        /// Updates this bot
        /// </summary>
        /// <param name="gameTime">The current game time</param>
        public override void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Give this bot some damage to handle
        /// </summary>
        public override bool DoDamage(float amount)
        {
            return true; //Can't hurt network bots
        }

        /// <summary>
        /// Pack a message that will update the remote with this bots position
        /// </summary>
        /// <param name="pos">The new position</param>
        /// <returns>A packed message</returns>
        public static NetworkMessage PackPositionMessage(Vector3 pos)
        {
            // Only the bytes below are written, in this order: Int32 X, Byte Y, Int32 Z.
            // UnPackPositionMessage must read them in the same order.
            DynamicCustomBinaryBuffer msgPack = new DynamicCustomBinaryBuffer(NetworkBot.MSGPackPositionLength);

            // X and Z are cast to Int32, so the fraction is dropped toward zero. Y goes into one
            // byte, so only 0–255 arrives intact.
            msgPack.Write((Int32)pos.X);
            msgPack.Write((Byte)pos.Y);
            msgPack.Write((Int32)pos.Z);

            NetworkMessage ackMsg = new NetworkMessage() { Buffer = msgPack, Code = NetCode.UpdateBotPos, Gamer_To = null /* send to all */ };
            return ackMsg;
        }

        /// <summary>
        /// Convert a message that uses the position packing code into a Position vector
        /// </summary>
        /// <param name="msg">The message to unpack</param>
        /// <returns>The Position vector contained the the message</returns>
        public static Vector3 UnPackPositionMessage(NetworkMessage msg)
        {
			// Reads Int32, Byte, Int32 to mirror PackPositionMessage. The Y byte widens back to a
			// float with no fraction.
			var msgBuf = msg.Buffer;
            return new Vector3()
            {
                X = msgBuf.ReadInt32(),
                Y = msgBuf.ReadByte(),
                Z = msgBuf.ReadInt32()
            };
        }

        public static NetworkMessage PackRotationMessage(float rot)
        {
            DynamicCustomBinaryBuffer msgPack = new DynamicCustomBinaryBuffer(NetworkBot.MSGPackRotationLength);

            // The payload is the single float. UnPackRotationMessage reads exactly one float back.
            msgPack.Write(rot);

            NetworkMessage ackMsg = new NetworkMessage() { Buffer = msgPack, Code = NetCode.UpdateBotRot, Gamer_To = null /* send to all */ };
            return ackMsg;
        }

        public static float UnPackRotationMessage(NetworkMessage msg)
        {
			var msgBuf = msg.Buffer;
            return msgBuf.ReadFloat();
        }

        public override BoundingBox AvatarBounds(bool tight)
        {
            var voxel = new Vector3i(Position);
            // This is the bot's fractional offset inside its voxel. The box is built around this
            // offset and moved by the voxel position at the end.
            var offset = new Vector3(Position.X - voxel.X, Position.Y - voxel.Y, Position.Z - voxel.Z);
            var pos = voxel.asVector3();
            var min = offset - new Vector3(0.5f, 0.5f, 0.5f);
            var max = offset + new Vector3(0.5f, 0.5f, 0.5f);

            // The loose box is snapped to whole units and widened by one on each side. With an
            // offset of 0.2, min is (int)(-0.3+0.5)-1 = -1 and max is (int)(0.7+0.5)+1 = 2.
            if (!tight)
            {
                min.X = (int)(min.X + 0.5f) - 1;
                min.Y = (int)(min.Y + 0.5f) - 1;
                min.Z = (int)(min.Z + 0.5f) - 1;
                max.X = (int)(max.X + 0.5f) + 1;
                max.Y = (int)(max.Y + 0.5f) + 1;
                max.Z = (int)(max.Z + 0.5f) + 1;
            }

            return new BoundingBox(min + pos, max + pos);
        }
    }
}
