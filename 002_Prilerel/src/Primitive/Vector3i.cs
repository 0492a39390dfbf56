using System;
using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    /// <summary>
    /// Integer position of a voxel cell. A cell at (X, Y, Z) covers X to X+1 on each axis, so a
    /// world position becomes its cell by truncating each component toward zero, as World.VoxelAt
    /// does.
    /// </summary>
    public struct Vector3i : IEquatable<Vector3i>
    {
        public int X;
        public int Y;
        public int Z;

        public Vector3i(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3i(Vector3 position)
        {
            X = (int)position.X;
            Y = (int)position.Y;
            Z = (int)position.Z;
        }

        public Vector3i(Vector3d position)
        {
            X = (int)position.X;
            Y = (int)position.Y;
            Z = (int)position.Z;
        }

        public static Vector3i Zero()
        {
            return new Vector3i(0, 0, 0);
        }

        /// <summary>
        /// Moves this cell to the one holding position, e.g. (2.7, 0.2, 5.9) gives (2, 0, 5).
        /// </summary>
        public void Set(Vector3d position)
        {
            X = (int)position.X;
            Y = (int)position.Y;
            Z = (int)position.Z;
        }

        public Vector3 asVector3()
        {
            return new Vector3(X, Y, Z);
        }

        public double Distance(Vector3i other)
        {
            return Math.Sqrt(DistanceSquared(this, other));
        }

        public static long DistanceSquared(Vector3i a, Vector3i b)
        {
            long x = a.X - b.X;
            long y = a.Y - b.Y;
            long z = a.Z - b.Z;
            return x * x + y * y + z * z;
        }

        public static Vector3i operator +(Vector3i a, Vector3i b)
        {
            return new Vector3i(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3i operator -(Vector3i a, Vector3i b)
        {
            return new Vector3i(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static bool operator ==(Vector3i a, Vector3i b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector3i a, Vector3i b)
        {
            return !(a == b);
        }

        public bool Equals(Vector3i other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3i && this == (Vector3i)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z);
        }
    }
}
