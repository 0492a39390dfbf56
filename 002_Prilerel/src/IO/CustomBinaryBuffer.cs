using System;
using System.Buffers.Binary;
using System.IO;
using Microsoft.Xna.Framework;

namespace Prilerel.IO
{
    /// <summary>
    /// Reads and writes values at Position in a byte array, little-endian, each value taking its
    /// own size (a float 4 bytes, a Vector3 12). Whatever is written reads back the same in the
    /// same order. Position, not the array size, is the count of bytes written. This one has a
    /// fixed size and refuses a write past its end; DynamicCustomBinaryBuffer grows instead.
    /// </summary>
    public class CustomBinaryBuffer
    {
        protected byte[] _data;
        protected int _position;

        /// <summary>
        /// Wraps data, to read it from the start or to write into it.
        /// </summary>
        public CustomBinaryBuffer(byte[] data)
        {
            _data = data;
        }

        public CustomBinaryBuffer(int size)
            : this(new byte[size])
        {
        }

        public byte[] Data
        {
            get { return _data; }
        }

        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Rewinds to the start; the bytes are left as they are and overwritten by the next writes.
        /// </summary>
        public void Clear()
        {
            _position = 0;
        }

        /// <summary>
        /// Makes room for count bytes at Position.
        /// </summary>
        protected virtual void Reserve(int count)
        {
            if (_position + count > _data.Length)
                throw new EndOfStreamException("The buffer is full.");
        }

        #region Write

        public void Write(byte value)
        {
            Reserve(1);
            _data[_position++] = value;
        }

        public void Write(short value)
        {
            Reserve(2);
            BinaryPrimitives.WriteInt16LittleEndian(_data.AsSpan(_position), value);
            _position += 2;
        }

        public void Write(ushort value)
        {
            Reserve(2);
            BinaryPrimitives.WriteUInt16LittleEndian(_data.AsSpan(_position), value);
            _position += 2;
        }

        public void Write(int value)
        {
            Reserve(4);
            BinaryPrimitives.WriteInt32LittleEndian(_data.AsSpan(_position), value);
            _position += 4;
        }

        public void Write(uint value)
        {
            Reserve(4);
            BinaryPrimitives.WriteUInt32LittleEndian(_data.AsSpan(_position), value);
            _position += 4;
        }

        public void Write(long value)
        {
            Reserve(8);
            BinaryPrimitives.WriteInt64LittleEndian(_data.AsSpan(_position), value);
            _position += 8;
        }

        public void Write(float value)
        {
            Reserve(4);
            BinaryPrimitives.WriteSingleLittleEndian(_data.AsSpan(_position), value);
            _position += 4;
        }

        /// <summary>
        /// X, Y then Z, as XnaExtensions.GetBytes writes them.
        /// </summary>
        public void Write(Vector3 value)
        {
            Write(value.X);
            Write(value.Y);
            Write(value.Z);
        }

        /// <summary>
        /// The bytes as they are, with no length before them.
        /// </summary>
        public void Write(byte[] bytes)
        {
            Reserve(bytes.Length);
            Buffer.BlockCopy(bytes, 0, _data, _position, bytes.Length);
            _position += bytes.Length;
        }

        #endregion

        #region Read

        public byte ReadByte()
        {
            return _data[_position++];
        }

        public short ReadShort()
        {
            short value = BinaryPrimitives.ReadInt16LittleEndian(_data.AsSpan(_position));
            _position += 2;
            return value;
        }

        public ushort ReadUshort()
        {
            ushort value = BinaryPrimitives.ReadUInt16LittleEndian(_data.AsSpan(_position));
            _position += 2;
            return value;
        }

        /// <summary>
        /// inverBinary reads the four bytes in the other (big-endian) order.
        /// </summary>
        public int ReadInt32(bool inverBinary = false)
        {
            ReadOnlySpan<byte> span = _data.AsSpan(_position, 4);
            _position += 4;
            return inverBinary ? BinaryPrimitives.ReadInt32BigEndian(span) : BinaryPrimitives.ReadInt32LittleEndian(span);
        }

        public uint ReadUInt32(bool inverBinary = false)
        {
            ReadOnlySpan<byte> span = _data.AsSpan(_position, 4);
            _position += 4;
            return inverBinary ? BinaryPrimitives.ReadUInt32BigEndian(span) : BinaryPrimitives.ReadUInt32LittleEndian(span);
        }

        public long ReadLong()
        {
            long value = BinaryPrimitives.ReadInt64LittleEndian(_data.AsSpan(_position));
            _position += 8;
            return value;
        }

        public float ReadFloat()
        {
            float value = BinaryPrimitives.ReadSingleLittleEndian(_data.AsSpan(_position));
            _position += 4;
            return value;
        }

        public Vector3 ReadVector3()
        {
            float x = ReadFloat();
            float y = ReadFloat();
            float z = ReadFloat();
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Copies the next count bytes into the start of destination.
        /// </summary>
        public void ReadBytes(byte[] destination, int count)
        {
            Buffer.BlockCopy(_data, _position, destination, 0, count);
            _position += count;
        }

        #endregion

        #region Stream

        /// <summary>
        /// Fills count bytes at Position from the stream and leaves Position where it was, so the
        /// next reads parse the bytes just loaded.
        /// </summary>
        public void ReadFromStream(Stream stream, int count)
        {
            Reserve(count);
            stream.ReadExactly(_data, _position, count);
        }

        /// <summary>
        /// Writes the bytes from offset up to Position.
        /// </summary>
        public void WriteToStream(Stream stream, int offset)
        {
            stream.Write(_data, offset, _position - offset);
        }

        #endregion
    }
}
