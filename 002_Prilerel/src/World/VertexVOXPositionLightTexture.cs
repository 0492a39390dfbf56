/*
 * Defines a packed 12-byte vertex: a position with an extra w component in four bytes, four light
 * channels (r, g, b, s) in four bytes, and a texture coordinate as two normalized shorts. The
 * static constructor builds the matching vertex declaration at offsets 0, 4 and 8.
 */
namespace Prilerel.World
{
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Graphics.PackedVector;

    public struct VertexVOXPositionLightTexture
    {
        /// <summary>
        /// Three 4-byte members make 12 bytes, which must match the last element offset of 8 plus
        /// the 4-byte NormalizedShort2.
        /// </summary>
        public const int SizeInBytes = 12;
        public Byte4 Pos_w;
        public Byte4 Light;
        public NormalizedShort2 Texture;
        private static Byte4 emptyByte4;
        public static readonly VertexDeclaration VertexDeclaration;

        public VertexVOXPositionLightTexture(int x, int y, int z, int w, int r, int g, int b, int s, NormalizedShort2 texture)
        {
            // Byte4 packs each component as one unsigned byte, so x, y, z and w must each fall in
            // 0 to 255 to be stored as given.
            this.Pos_w = new Byte4((float) x, (float) y, (float) z, (float) w);
            this.Light = new Byte4((float) r, (float) g, (float) b, (float) s);
            this.Texture = texture;
        }

        static VertexVOXPositionLightTexture()
        {
            Byte4 empty = new Byte4(0f, 0f, 0f, 0f);
            emptyByte4 = empty;
            // The light bytes are declared with Color usage, so a shader reads them as colour
            // channel 0 rather than as a second position.
            VertexElement[] elements = new VertexElement[] { new VertexElement(0, VertexElementFormat.Byte4, VertexElementUsage.Position, 0), new VertexElement(4, VertexElementFormat.Byte4, VertexElementUsage.Color, 0), new VertexElement(8, VertexElementFormat.NormalizedShort2, VertexElementUsage.TextureCoordinate, 0) };
            VertexDeclaration = new VertexDeclaration(elements);
        }
    }
}
