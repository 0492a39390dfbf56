// Stands in for XNA 4's Microsoft.Xna.Framework.Net.PacketReader, which MonoGame lacks: reads a packet a session received.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        public int Length
        {
            get { return (int)BaseStream.Length; }
        }

        public int Position
        {
            get { return (int)BaseStream.Position; }
        }
    }
}
