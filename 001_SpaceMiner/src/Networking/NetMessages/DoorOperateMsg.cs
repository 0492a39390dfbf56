/*
 * Turns a door state change at a block position into a fixed-layout binary network message
 * addressed to the host, and reads such a message back. Unpacking must read the fields in exactly
 * the order packing wrote them.
 */
using System;
using static SpaceMiner.GameObjects.Items.DoorFrame;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Primitive;
using static Prilerel.Network.PrilerelNetworkHandler;

namespace SpaceMiner.Networking.NetMessages
{
    public class DoorOperateMsg
    {
        /// <summary>
        /// Size of the layout: 1 byte of state, 4 bytes of X, 1 byte of Y and 4 bytes of Z, giving
        /// 1+4+1+4 = 10.
        /// </summary>
        public const int MSGPackLength = 10;
        #region variables
        private DoorState doorState;
        private Vector3i position;

        public DoorState State { get { return this.doorState; } private set { this.doorState = value; } }

        public Vector3i Position { get { return this.position; } private set { this.position = value; } }
        #endregion

        #region static methods
        public static NetworkMessage PackMessage(DoorState state, Vector3i position)
        {
            DynamicCustomBinaryBuffer dynamicCustomBinaryBuffer = new DynamicCustomBinaryBuffer(DoorOperateMsg.MSGPackLength);
            dynamicCustomBinaryBuffer.Write((byte)state);
            dynamicCustomBinaryBuffer.Write(position.X);
            // Only the low 8 bits of Y are sent. For example, Y = 300 arrives as 44, so heights
            // must stay within 0 to 255.
            dynamicCustomBinaryBuffer.Write((byte)position.Y);
            dynamicCustomBinaryBuffer.Write(position.Z);
            return new NetworkMessage
            {
                Code = NetCode.DoorStateChanged,
                Gamer_To = NetworkHandler.Host,
                Buffer = dynamicCustomBinaryBuffer
            };
        }
        /// <summary>
        /// Reads state, X, Y and Z back in write order. Any change to PackMessage's layout must be
        /// mirrored here, or every following field is misread.
        /// </summary>
        public static DoorOperateMsg UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            Vector3i position = default(Vector3i);
            DoorState state = (DoorState)buffer.ReadByte();
            position.X = buffer.ReadInt32();
            position.Y = buffer.ReadByte();
            position.Z = buffer.ReadInt32();
            return new DoorOperateMsg
            {
                State = state,
                Position = position
            };
        }
        #endregion
    }
}
