// Stands in for XNA 4's Microsoft.Xna.Framework.Net.PacketWriter, which MonoGame lacks: writes a packet for a session to send.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }
    }
}
