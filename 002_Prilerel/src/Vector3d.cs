using System;
using Microsoft.Xna.Framework;
using Prilerel.Primitive;

namespace Prilerel
{
    /// <summary>
    /// A double precision position, so that the player's position keeps its fractions far from the
    /// origin. asVector3 gives it back as floats for drawing.
    /// </summary>
    public struct Vector3d
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3d(Vector3 vector)
        {
            X = vector.X;
            Y = vector.Y;
            Z = vector.Z;
        }

        public Vector3d(Vector3i vector)
        {
            X = vector.X;
            Y = vector.Y;
            Z = vector.Z;
        }

        public Vector3 asVector3()
        {
            return new Vector3((float)X, (float)Y, (float)Z);
        }

        public double LengthSquared()
        {
            return X * X + Y * Y + Z * Z;
        }

        /// <summary>
        /// Adds a float vector to this one in place.
        /// </summary>
        public void AddVFloat(Vector3 vector)
        {
            X += vector.X;
            Y += vector.Y;
            Z += vector.Z;
        }

        public static Vector3d operator +(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3d operator -(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        /// <summary>
        /// Multiplies component by component.
        /// </summary>
        public static Vector3d operator *(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
        }

        public static Vector3d operator *(Vector3d a, double scale)
        {
            return new Vector3d(a.X * scale, a.Y * scale, a.Z * scale);
        }
    }
}
