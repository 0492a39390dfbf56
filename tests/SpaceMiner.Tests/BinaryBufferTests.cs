using System.IO;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.IO;
using Xunit;

namespace SpaceMiner.Tests
{
    public class BinaryBufferTests
    {
        [Fact]
        public void VectorsWrittenByGetBytesReadBackFromBufferAndFromBytes()
        {
            // Smaller than one vector, so the buffer has to grow on the way.
            var buffer = new DynamicCustomBinaryBuffer(4);
            var first = new Vector3(1.5f, -2.25f, 1000f);
            var second = new Vector3(-0.125f, 3f, 7.75f);

            first.GetBytes(buffer);
            second.GetBytes(buffer);
            Assert.Equal(24, buffer.Position);

            int index = 0;
            Assert.Equal(first, XnaExtensions.FromBytes(buffer.Data, ref index));
            Assert.Equal(12, index);

            buffer.Position = 0;
            Assert.Equal(first, XnaExtensions.FromBytes(buffer));
            Assert.Equal(second, buffer.ReadVector3());
        }

        [Fact]
        public void SavedFileReadsBackInWriteOrderWithPatchedSize()
        {
            var save = new DynamicCustomBinaryBuffer(2);
            save.Write(7 << 16 | 3);
            // A size placeholder patched after the payload, as WorldIOManager.SaveData does.
            save.Write(0);
            save.Write((byte)200);
            save.Write((short)-5);
            save.Write((ushort)60000);
            save.Write(123456789012345L);
            save.Write(4000000000u);
            save.Write(0.5f);
            save.Write(new byte[] { 9, 8, 7 });
            int end = save.Position;
            save.Position = 4;
            save.Write(end - 8);
            save.Position = end;

            var file = new MemoryStream();
            save.WriteToStream(file, 0);
            file.Position = 0;

            // As the loaders do: fill a buffer of the file's length, then read from the start.
            var load = new DynamicCustomBinaryBuffer(new byte[file.Length]);
            load.ReadFromStream(file, (int)file.Length);
            Assert.Equal(0, load.Position);
            Assert.Equal(7 << 16 | 3, load.ReadInt32());
            Assert.Equal(end - 8, load.ReadInt32());
            Assert.Equal(200, load.ReadByte());
            Assert.Equal(-5, load.ReadShort());
            Assert.Equal(60000, load.ReadUshort());
            Assert.Equal(123456789012345L, load.ReadLong());
            Assert.Equal(4000000000u, load.ReadUInt32());
            Assert.Equal(0.5f, load.ReadFloat());
            var bytes = new byte[3];
            load.ReadBytes(bytes, 3);
            Assert.Equal(new byte[] { 9, 8, 7 }, bytes);
            Assert.Equal(end, load.Position);

            // inverBinary reads the same four bytes in the other order.
            load.Position = 0;
            Assert.Equal(0x03000700, load.ReadInt32(true));
        }

        [Fact]
        public void FixedBufferRefusesWritePastItsEnd()
        {
            var buffer = new CustomBinaryBuffer(4);
            buffer.Write(1);
            Assert.Throws<EndOfStreamException>(() => buffer.Write((byte)1));
        }
    }
}
