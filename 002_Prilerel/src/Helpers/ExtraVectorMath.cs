namespace Prilerel.Helpers
{
    using System;
    using Microsoft.Xna.Framework;
    
    /// <summary>
    /// Useful extra extension/helper methods for Vector3
    /// </summary>
    public static class ExtraVectorMath
    {
        /// <summary>
        /// Rounds each component of a Vector3
        /// The built in Vector3.Round may/or may not be doing this, I'm not sure...
        /// </summary>
        /// <param name="vec">Vector3 to round components of</param>
        /// <returns>A Vector</returns>
        public static Vector3 RoundVectorComponents(Vector3 vec)
        {
            // Math.Round rounds halves to the nearest even number, so 2.5 becomes 2 and 3.5
            // becomes 4. vec is a copy, so the caller's vector is not changed.
            vec.X = (float)Math.Round(vec.X);
            vec.Y = (float)Math.Round(vec.Y);
            vec.Z = (float)Math.Round(vec.Z);
            return vec;
        }

        /// <summary>
        /// Compares vectors and compares if they are close to comparing within a threshold (if they are within 'x' of each other).
        /// </summary>
        /// <param name="source">Source to compare from</param>
        /// <param name="target">Target to compare to source with</param>
        /// <param name="threshold">Threshold for comparison</param>
        /// <returns>True if within 'x' of each other - Threshold.</returns>
        public static bool CloseCompareVectors(this Vector3 source, Vector3 target, float threshold)
        {            
            // Each axis is checked on its own, so this tests a box around source, not a sphere:
            // (0,0,0) and (0.9,0.9,0.9) match at threshold 1.
            if (CloseCompareComponents(source.X, target.X, threshold) == false)
            {
                return false;
            }

            if (CloseCompareComponents(source.Y, target.Y, threshold) == false)
            {
                return false;
            }

            if (CloseCompareComponents(source.Z, target.Z, threshold) == false)
            {
                return false;
            }

            return true;
        }

        public static bool CloseCompareComponents(float source, float target, float threshold)
        {
            // Strict less-than, so a threshold of zero or below never matches, and a NaN component
            // never matches.
            return Math.Abs(target - source) < threshold;
        }
        
        /// <summary>
        /// Given a source vector and a target vector, get the matrix needed to rotate 
        /// from source to target.
        /// </summary>
        /// <remarks>
        /// http://www.continuousphysics.com/Bullet/phpBB2/viewtopic.php?f=4&t=378
        /// </remarks>
        /// <param name="source">Source vector to get rotation matrix from</param>
        /// <param name="target">Source vector to get rotation matrix to</param>
        /// <returns>rotation matrix from source vector to target vector</returns>
        public static Matrix GetRotationMatrix(Vector3 source, Vector3 target)
        {
            // The dot product equals the cosine of the angle only when both vectors are unit
            // length.
            float cosAngle = Vector3.Dot(source, target);

            if (Single.IsNaN(cosAngle) == false)
            {
                float angle = (float)Math.Acos(cosAngle);

                // Acos gives NaN when cosAngle lies outside -1 to 1, for example 1.0000001 from
                // float rounding; that case falls through to the identity.
                if (Single.IsNaN(angle) == false)
                {
                    Vector3 axis = Vector3.Cross(source, target);
                    if (axis.LengthSquared() == 0f)
                    {
                        // Parallel vectors: any axis perpendicular to source will do.
                        axis = Vector3.Cross(source, Vector3.UnitX);
                        if (axis.LengthSquared() == 0f)
                        {
                            axis = Vector3.Cross(source, Vector3.UnitY);
                        }
                    }

                    axis.Normalize();
                    Matrix matrix = Matrix.CreateFromAxisAngle(axis, angle);
                    return matrix;
                }
            }

            return Matrix.Identity;
        }
    }
}
