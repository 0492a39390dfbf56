using System;

namespace Prilerel.Primitive
{
    /// <summary>
    /// A light colour as three bytes (red, green, blue). Saved as X|Y|Z text and as three bytes.
    /// </summary>
    public struct Vector3b
    {
        public byte X;
        public byte Y;
        public byte Z;

        public Vector3b(byte x, byte y, byte z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Unpacks a voxel type's LightColor, a light value as the chunk light data holds it: four
        /// 4-bit channels, sunlight in bits 0-3, then red, green and blue. Each colour channel is
        /// scaled to 0-255 (times 17), so 0xF0F0 gives (255, 0, 255) and a byte shifted right by
        /// 4 gives the channel back.
        /// </summary>
        public Vector3b(ushort lightValue)
        {
            X = (byte)(((lightValue >> 4) & 15) * 17);
            Y = (byte)(((lightValue >> 8) & 15) * 17);
            Z = (byte)(((lightValue >> 12) & 15) * 17);
        }

        public String Serialize()
        {
            return String.Format("{0}|{1}|{2}", X, Y, Z);
        }

        /// <summary>
        /// Reads the text Serialize writes, e.g. "255|128|128".
        /// </summary>
        public static Vector3b Parse(String text)
        {
            String[] parts = text.Split('|');
            return new Vector3b(Byte.Parse(parts[0]), Byte.Parse(parts[1]), Byte.Parse(parts[2]));
        }
    }
}
