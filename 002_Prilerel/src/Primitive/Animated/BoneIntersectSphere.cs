using Microsoft.Xna.Framework;

namespace Prilerel.Primitive.Animated
{
    /// <summary>
    /// boneIndex1 is used only by LERPED, where it is the second bone of the interpolated pair.
    /// </summary>
    public struct BoneIntersectSphere
    {
        public BISType type; // type 0 - global point obj in model, type 1 - signed var is lerp between indices, type 2 - signed var is an index for bone local point
        public int boneIndex0; // single point
        public int boneIndex1;
        public float radius;
        public string Name; // is the name of the bone (retreived on intialization)
        public Vector3 translation;
        /// <summary>
        /// The values are 0, 1 and 2, matching the type codes in the comment on the type field.
        /// </summary>
        public enum BISType
        {
            POINT, LERPED, CUSTOM
        }
        
    }
}
