using Microsoft.Xna.Framework;

namespace Prilerel.RenderProcessors
{
    /// <summary>
    /// The camera's view volume, refreshed from the view-projection matrix each frame. XNA's
    /// BoundingFrustum does the geometry.
    /// </summary>
    public class Frustrum
    {
        /// <summary>
        /// Outside and OUTSIDE are other spellings the callers use for ENTIRELY_OUTSIDE.
        /// </summary>
        public enum CullResult
        {
            ENTIRELY_INSIDE,
            PARTIALLY_INSIDE,
            ENTIRELY_OUTSIDE,
            Outside = ENTIRELY_OUTSIDE,
            OUTSIDE = ENTIRELY_OUTSIDE
        }

        private BoundingFrustum _frustum = new BoundingFrustum(Matrix.Identity);

        public void Update(ref Matrix viewProjection)
        {
            _frustum.Matrix = viewProjection;
        }

        public CullResult CullTest(BoundingBox box)
        {
            return ToCullResult(_frustum.Contains(box));
        }

        public CullResult CullTest(Vector3 center, float radius)
        {
            return ToCullResult(_frustum.Contains(new BoundingSphere(center, radius)));
        }

        private static CullResult ToCullResult(ContainmentType containment)
        {
            switch (containment)
            {
                case ContainmentType.Contains:
                    return CullResult.ENTIRELY_INSIDE;
                case ContainmentType.Intersects:
                    return CullResult.PARTIALLY_INSIDE;
                default:
                    return CullResult.ENTIRELY_OUTSIDE;
            }
        }
    }
}
