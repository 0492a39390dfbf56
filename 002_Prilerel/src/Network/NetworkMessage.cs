/*
 * Wraps a network message and frames it identically for the XNA and the Lidgren transports: one
 * code byte, a 32-bit payload length, then that many payload bytes. The writers send only the used
 * part of the buffer. The readers check the length against the bytes left, copy the payload into a
 * new buffer and tag the message with its sender. NetworkByteLength reports the same size that the
 * writers produce.
 */
using System;
using Microsoft.Xna.Framework.Net;

using Lidgren.Network; // be carefull hope this doesnt coflict with the Xna namespace.

using Prilerel.IO;

namespace Prilerel.Network
{
    /// <summary>
    /// An object that wraps the data within an incoming or outgoing message.
    /// </summary>
    public sealed class NetworkMessage
    {
        public PrilerelNetworkGamer Gamer_From { get; set; }
        public PrilerelNetworkGamer Gamer_To { get; set; }
        public bool Broadcast { get; set; }
        public bool IgnoreIfUnhandled { get; set; }

        #region Network Send/Receive Data Definition.
        /// <summary>
        /// Position marks how many bytes of Data are payload; only that prefix is sent.
        /// </summary>
        public DynamicCustomBinaryBuffer Buffer { get; set; }
        public NetCode Code { get; set; }
        public object Object { get; set; }

        #region XNA
        public void WriteData(PacketWriter writer)
        {
            // A null buffer goes out as length zero with no payload bytes.
            int length = Buffer != null ? Buffer.Position : 0;

            writer.Write((byte)Code);
            writer.Write(length);


            if (Buffer != null)
                writer.Write(Buffer.Data, 0, length);
        }
        public static NetworkMessage ReadMessage(PacketReader reader, PrilerelNetworkGamer gamer)
        {
            NetCode code = (NetCode)reader.ReadByte();
            int length = reader.ReadInt32();
            // Rejects a negative length or one longer than the bytes left, before reading; with a
            // 20-byte packet and the position at 5, at most 15 bytes are allowed.
            if (length < 0 || length > reader.Length - reader.Position)
                throw new System.IO.InvalidDataException("Message length is outside the received packet.");
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(reader.ReadBytes(length));
            // Incoming messages record only their sender; they carry no recipient and are not
            // marked as broadcast.
            return new NetworkMessage()
            {
                Code = code,
                Buffer = buffer,
                Gamer_To = null,
                Gamer_From = gamer,
                Broadcast = false
            };
        }
        #endregion

        #region Lidgren
        public void WriteData(NetOutgoingMessage writer)
        {
            int length = Buffer != null ? Buffer.Position : 0;

            // Same byte layout as the XNA writer, so both transports share one framing.
            writer.Write((byte)Code);
            writer.Write(length);

            if (Buffer != null)
                writer.Write(Buffer.Data, 0, length);
        }
        public static NetworkMessage ReadMessage(NetIncomingMessage msg, PrilerelNetworkGamer gamer)
        {
            NetCode code = (NetCode)msg.ReadByte();
            int length = msg.ReadInt32();
            // Lidgren counts in bits, so the bits left are divided by 8 to get bytes; with
            // LengthBits 160 and Position 40, at most 15 bytes are allowed, and a partial byte is
            // dropped.
            if (length < 0 || length > (msg.LengthBits - msg.Position) / 8)
                throw new System.IO.InvalidDataException("Message length is outside the received packet.");
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(msg.ReadBytes(length));
            return new NetworkMessage()
            {
                Code = code,
                Buffer = buffer,
                Gamer_To = null,
                Gamer_From = gamer,
                Broadcast = false
            };
        }
        #endregion

        /// <summary>
        /// Returns the amount of data that is being sent across the network
        /// </summary>
        /// <returns>The amount of data that is to be sent across the network</returns>
        public int NetworkByteLength()
        {
            int res = 1; // the netcode
            res += 4;  // The length of the buffer

            // Matches what WriteData sends: a 10-byte payload gives 1 + 4 + 10 = 15 bytes.
            if (Buffer != null)
                res += Buffer.Position;
            return res;
        }
        #endregion
    }
}
