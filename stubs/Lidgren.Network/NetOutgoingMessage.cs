// Stands in for Lidgren.Network's NetOutgoingMessage: a message being written for sending.
using System;
using System.Buffers.Binary;
using System.Text;

namespace Lidgren.Network
{
    /// <summary>
    /// A growing byte buffer; values are written little-endian, strings as a length and UTF-8 bytes.
    /// Made by NetPeer.CreateMessage.
    /// </summary>
    public class NetOutgoingMessage
    {
        private byte[] _data = new byte[32];
        private int _length;

        internal NetOutgoingMessage()
        {
        }

        internal int LengthBytes
        {
            get { return _length; }
        }

        internal byte[] Data
        {
            get { return _data; }
        }

        public void Write(byte source)
        {
            Reserve(1)[0] = source;
        }

        public void Write(int source)
        {
            BinaryPrimitives.WriteInt32LittleEndian(Reserve(4), source);
        }

        public void Write(byte[] source, int offsetInBytes, int numberOfBytes)
        {
            source.AsSpan(offsetInBytes, numberOfBytes).CopyTo(Reserve(numberOfBytes));
        }

        public void Write(string source)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(source ?? String.Empty);
            Write(bytes.Length);
            Write(bytes, 0, bytes.Length);
        }

        private Span<byte> Reserve(int count)
        {
            if (_length + count > _data.Length)
            {
                Array.Resize(ref _data, Math.Max(_data.Length * 2, _length + count));
            }
            Span<byte> span = _data.AsSpan(_length, count);
            _length += count;
            return span;
        }
    }
}
