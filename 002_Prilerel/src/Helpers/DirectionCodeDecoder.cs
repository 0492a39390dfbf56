using System;
using Microsoft.Xna.Framework;
using Prilerel.Primitive;

namespace Prilerel.Helpers
{
    /// <summary>
    /// Turns a DirectionCode into the unit vector of its cube face and back, so a direction can be
    /// sent or saved as one byte.
    /// </summary>
    public static class DirectionCodeDecoder
    {
        /// <summary>
        /// Indexed by DirectionCode: FORWARD, BACKWARD, LEFT, RIGHT, UP, DOWN.
        /// </summary>
        public static readonly Vector3[] Direction_Vector3 = new Vector3[]
        {
            Vector3.Forward, Vector3.Backward, Vector3.Left, Vector3.Right, Vector3.Up, Vector3.Down
        };

        public static Vector3i getVector3iForCode(DirectionCode code)
        {
            return new Vector3i(Direction_Vector3[(byte)code]);
        }

        /// <summary>
        /// The face whose axis the vector leans along most, so a down vector still turning between
        /// two faces gives the nearer one; e.g. (0.2, -0.9, 0) gives DOWN.
        /// </summary>
        public static DirectionCode GetDirForVector3(Vector3 direction)
        {
            float x = Math.Abs(direction.X);
            float y = Math.Abs(direction.Y);
            float z = Math.Abs(direction.Z);

            if (x > y && x > z)
                return direction.X > 0 ? DirectionCode.RIGHT : DirectionCode.LEFT;
            if (y >= z)
                return direction.Y > 0 ? DirectionCode.UP : DirectionCode.DOWN;
            return direction.Z > 0 ? DirectionCode.BACKWARD : DirectionCode.FORWARD;
        }

        /// <summary>
        /// Rotation that turns a model facing -Z with +Y up to face lookVector, its up kept on the
        /// side away from personalDown.
        /// </summary>
        public static Matrix GetRenderRotMatrix(Vector3 lookVector, Vector3 personalDown)
        {
            return Matrix.CreateWorld(Vector3.Zero, lookVector, -personalDown);
        }
    }
}
