using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Prilerel.Primitive
{
    /// <summary>
    /// A light colour as three bytes (red, green, blue). Saved as X|Y|Z text and as three bytes.
    /// </summary>
    public struct Vector3b : IEquatable<Vector3b>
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
        /// Unpacks a voxel type's LightColor, a Bgr565 value: 5 bits red, 6 green, 5 blue, each
        /// scaled to 0-255, so 0xF800 gives (255, 0, 0).
        /// </summary>
        public Vector3b(ushort packedColor)
        {
            Vector3 color = new Bgr565 { PackedValue = packedColor }.ToVector3() * 255f;
            X = (byte)Math.Round(color.X);
            Y = (byte)Math.Round(color.Y);
            Z = (byte)Math.Round(color.Z);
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

        public static bool operator ==(Vector3b a, Vector3b b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector3b a, Vector3b b)
        {
            return !(a == b);
        }

        public bool Equals(Vector3b other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3b && this == (Vector3b)obj;
        }

        public override int GetHashCode()
        {
            return X | (Y << 8) | (Z << 16);
        }

        public override string ToString()
        {
            return Serialize();
        }
    }
}
