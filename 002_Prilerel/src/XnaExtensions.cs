/*
 * Extension helpers used across the game: a lowercase lookup of gamer tags against a fixed list,
 * rectangle scaling and point tests, allocation-free integer appending to a StringBuilder, and
 * Vector3 text and binary conversion in X, Y, Z order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.IO;
using Prilerel.Primitive;

namespace Prilerel
{
    /// <summary>
    /// XNA Framework extensions.
    /// </summary>
    public static class XnaExtensions
    {
        /// <summary>
        /// The list of developers
        /// </summary>
        static readonly List<String> DeveloperList = new List<string>() { "dev alpha", "dev bravo", "dev charlie", "dev delta", "dev echo"};
        
        /// <summary>
        /// Helper method to determine if a game tag is on the 'Developer List'
        /// </summary>
        /// <param name="gamerTag"></param>
        /// <returns></returns>
        public static bool IsDeveloper(this String gamerTag)
        {
            if (gamerTag == null) return false;
            // The tag is lowercased before lookup, so list entries only match when stored in
            // lowercase.
            return DeveloperList.Contains(gamerTag.ToLower());
        }

        /// <summary>
        /// Scales the rectangle bounds by the specified scale factor.
        /// </summary>
        /// <param name="rectangle"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static Rectangle Scale(this Rectangle rectangle, float scale, Boolean round = false)
        {
            float x = rectangle.X * scale;
            float y = rectangle.Y * scale;
            float width = rectangle.Width * scale;
            float height = rectangle.Height * scale;
            // Without rounding, each product is truncated toward zero; with it, Math.Round uses
            // banker's rounding. A rectangle (3, 3, 5, 5) at scale 1.5 gives (4, 4, 7, 7)
            // truncated and (4, 4, 8, 8) rounded.
            if (round)
            {
                x = (int)Math.Round(x);
                y = (int)Math.Round(y);
                width = (int)Math.Round(width);
                height = (int)Math.Round(height);
            }
            return new Rectangle((int)x, (int)y, (int)width, (int)height);
        }

        /// <summary>
        /// Checks if the rectangle's bounds contain the position vector.
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static bool Contains(this Rectangle rect, Vector2 position)
        {
            // Right and Bottom are included, so a point exactly on X + Width counts as inside.
            return position.X >= rect.X && position.X <= rect.Right &&
                position.Y >= rect.Y && position.Y <= rect.Bottom;
        }

        public static Vector2 TopLeft(this Rectangle rect)
        {
            return new Vector2(rect.X, rect.Y);
        }


        /// <summary>
        /// Eleven characters hold the ten digits of the largest int plus a minus sign; the buffer
        /// is static and shared by every call.
        /// </summary>
        static readonly char[] StringBuilderNumberBuffer = new char[11];
        //  non-allocating System.string extensions for int => string and placing string in a StringBuilder
        public static StringBuilder AppendNumber(this StringBuilder sb, int number)
        {
            bool isNegative;

            if (isNegative = number < 0)
            {
                number = -number;
            }

            int length = StringBuilderNumberBuffer.Length;
            do
            {
                // Digits are written from the end backward; for 305 the buffer ends with
                // '3','0','5' and length drops from 11 to 8. The do-while writes a single '0' for
                // zero.
                StringBuilderNumberBuffer[--length] = (char)(48 + number % 10);
                number /= 10;
            }
            while (number > 0);

            if (isNegative)
            {
                StringBuilderNumberBuffer[--length] = '-';
            }

            sb.Append(StringBuilderNumberBuffer, length, StringBuilderNumberBuffer.Length - length);

            return sb;
        }

        public static String Serialize(this Vector3 vector)
        {
            // Values are formatted with the current culture, so the decimal separator can vary.
            return String.Format("{0}|{1}|{2}", vector.X, vector.Y, vector.Z);
        }

        public static void GetBytes(this Vector3 vector, DynamicCustomBinaryBuffer buffer)
        {
            buffer.Write(vector.X);
            buffer.Write(vector.Y);
            buffer.Write(vector.Z);
        }

        public static Vector3 FromBytes(byte[] data, ref int index)
        {
            // Floats are read in the machine's byte order, and index moves 12 bytes past the
            // vector.
            float X = BitConverter.ToSingle(data, index); index += sizeof(float);
            float Y = BitConverter.ToSingle(data, index); index += sizeof(float);
            float Z = BitConverter.ToSingle(data, index); index += sizeof(float);

            return new Vector3(X, Y, Z);
        }

        public static Vector3 FromBytes(DynamicCustomBinaryBuffer buffer)
        {
            // Reads in the same X, Y, Z order that GetBytes writes.
            float x = buffer.ReadFloat();
            float y = buffer.ReadFloat();
            float z = buffer.ReadFloat();

            return new Vector3(x, y, z);
        }

        public static Vector3 Truncate(this Vector3 vector)
        {
            // Casting truncates toward zero, so -1.7 becomes -1.
            return new Vector3((int)vector.X, (int)vector.Y, (int)vector.Z);
        }
    }
}
