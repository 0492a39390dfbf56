// Stands in for Lidgren.Network's NetIncomingMessage: a received message, read in the order it was written.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Text;

namespace Lidgren.Network
{
    /// <summary>
    /// Returned by NetPeer.ReadMessage. Length and position are counted in bits, as Lidgren does;
    /// this replacement only reads whole bytes.
    /// </summary>
    public class NetIncomingMessage
    {
        private readonly byte[] _data;
        private int _readBytes;

        internal NetIncomingMessage(NetIncomingMessageType type, byte[] data, NetConnection connection, IPEndPoint endPoint)
        {
            MessageType = type;
            _data = data;
            SenderConnection = connection;
            SenderEndPoint = endPoint;
        }

        public NetIncomingMessageType MessageType { get; private set; }

        /// <summary>
        /// The connection the message came over; null for discovery messages.
        /// </summary>
        public NetConnection SenderConnection { get; private set; }

        /// <summary>
        /// Where the message came from; for a connection's messages, its RemoteEndPoint instance.
        /// </summary>
        public IPEndPoint SenderEndPoint { get; private set; }

        public int LengthBits
        {
            get { return _data.Length * 8; }
        }

        public long Position
        {
            get { return _readBytes * 8L; }
        }

        public byte ReadByte()
        {
            return Take(1)[0];
        }

        public int ReadInt32()
        {
            return BinaryPrimitives.ReadInt32LittleEndian(Take(4));
        }

        public byte[] ReadBytes(int numberOfBytes)
        {
            return Take(numberOfBytes).ToArray();
        }

        public string ReadString()
        {
            return Encoding.UTF8.GetString(Take(ReadInt32()));
        }

        private ReadOnlySpan<byte> Take(int count)
        {
            if (count < 0 || count > _data.Length - _readBytes)
            {
                throw new EndOfStreamException("Trying to read past the end of the message.");
            }
            ReadOnlySpan<byte> span = _data.AsSpan(_readBytes, count);
            _readBytes += count;
            return span;
        }
    }
}
