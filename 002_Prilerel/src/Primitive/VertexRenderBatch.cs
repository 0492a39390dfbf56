/*
 * A bare data holder with one public counter, SetCount, and no behavior.
 */
namespace Prilerel.Primitive
{
    using Prilerel;
    using Prilerel.Primitive;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class VertexRenderBatch
    {
        public int SetCount;
    }
}
