/*
 * Builds a unit cube spanning 0 to 1 on each axis, with one corner at the origin, and uploads it
 * once to GPU vertex and index buffers. The constructor fills the public vertex and index arrays
 * face by face, then copies them into write-only buffers. Draw only binds those buffers and issues
 * one indexed draw call, so whatever effect pass the caller has already applied decides how the
 * cube is shaded.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    public class GlowCube
    {
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;

        public Vector3 Position;
        /// <summary>
        /// Twenty-four vertices, four per face, because each face needs its own normal and texture
        /// coordinates; the eight shared corners alone could not carry six different normals.
        /// </summary>
        public VertexPositionNormalTexture[] m_vertices = new VertexPositionNormalTexture[24];
        /// <summary>
        /// Thirty-six indices: six faces times two triangles times three corners. The UInt16
        /// element type must stay in step with IndexElementSize.SixteenBits used below.
        /// </summary>
        public UInt16[] m_indices = new UInt16[36];

        public GlowCube(GraphicsDevice graphics)
        {
            // Top face at y = 1 with normal +Y. Every face lists its corners with UVs (0,1),
            // (0,0), (1,0), (1,1), so the whole texture is mapped once onto each face. The corners
            // run clockwise when seen from outside the cube, the side that XNA's default
            // CullCounterClockwise state keeps visible.
            m_vertices[0] = new VertexPositionNormalTexture(new Vector3(0.0f, 1.0f, 1.0f), Vector3.UnitY, new Vector2(0.0f, 1.0f));
            m_vertices[1] = new VertexPositionNormalTexture(new Vector3(0.0f, 1.0f, 0.0f), Vector3.UnitY, new Vector2(0.0f, 0.0f));
            m_vertices[2] = new VertexPositionNormalTexture(new Vector3(1.0f, 1.0f, 0.0f), Vector3.UnitY, new Vector2(1.0f, 0.0f));
            m_vertices[3] = new VertexPositionNormalTexture(new Vector3(1.0f, 1.0f, 1.0f), Vector3.UnitY, new Vector2(1.0f, 1.0f));

            // Every face uses the pattern base, base+1, base+2 and base, base+2, base+3, splitting
            // its quad into two triangles along the diagonal from its first to its third corner;
            // for the top face base is 0.
            m_indices[0] = 0;
            m_indices[1] = 1;
            m_indices[2] = 2;
            m_indices[3] = 0;
            m_indices[4] = 2;
            m_indices[5] = 3;

            // Front face at z = 1 with normal +Z, vertices 4 to 7.
            m_vertices[4] = new VertexPositionNormalTexture(new Vector3(0.0f, 0.0f, 1.0f), Vector3.UnitZ, new Vector2(0.0f, 1.0f));
            m_vertices[5] = new VertexPositionNormalTexture(new Vector3(0.0f, 1.0f, 1.0f), Vector3.UnitZ, new Vector2(0.0f, 0.0f));
            m_vertices[6] = new VertexPositionNormalTexture(new Vector3(1.0f, 1.0f, 1.0f), Vector3.UnitZ, new Vector2(1.0f, 0.0f));
            m_vertices[7] = new VertexPositionNormalTexture(new Vector3(1.0f, 0.0f, 1.0f), Vector3.UnitZ, new Vector2(1.0f, 1.0f));

            m_indices[6] = 4;
            m_indices[7] = 5;
            m_indices[8] = 6;
            m_indices[9] = 4;
            m_indices[10] = 6;
            m_indices[11] = 7;

            // Left face at x = 0 with normal -X.
            m_vertices[8] = new VertexPositionNormalTexture(new Vector3(0.0f, 0.0f, 0.0f), -Vector3.UnitX, new Vector2(0.0f, 1.0f));
            m_vertices[9] = new VertexPositionNormalTexture(new Vector3(0.0f, 1.0f, 0.0f), -Vector3.UnitX, new Vector2(0.0f, 0.0f));
            m_vertices[10] = new VertexPositionNormalTexture(new Vector3(0.0f, 1.0f, 1.0f), -Vector3.UnitX, new Vector2(1.0f, 0.0f));
            m_vertices[11] = new VertexPositionNormalTexture(new Vector3(0.0f, 0.0f, 1.0f), -Vector3.UnitX, new Vector2(1.0f, 1.0f));

            m_indices[12] = 8;
            m_indices[13] = 9;
            m_indices[14] = 10;
            m_indices[15] = 8;
            m_indices[16] = 10;
            m_indices[17] = 11;

            // Right face at x = 1 with normal +X.
            m_vertices[12] = new VertexPositionNormalTexture(new Vector3(1.0f, 0.0f, 1.0f), Vector3.UnitX, new Vector2(0.0f, 1.0f));
            m_vertices[13] = new VertexPositionNormalTexture(new Vector3(1.0f, 1.0f, 1.0f), Vector3.UnitX, new Vector2(0.0f, 0.0f));
            m_vertices[14] = new VertexPositionNormalTexture(new Vector3(1.0f, 1.0f, 0.0f), Vector3.UnitX, new Vector2(1.0f, 0.0f));
            m_vertices[15] = new VertexPositionNormalTexture(new Vector3(1.0f, 0.0f, 0.0f), Vector3.UnitX, new Vector2(1.0f, 1.0f));

            m_indices[18] = 12;
            m_indices[19] = 13;
            m_indices[20] = 14;
            m_indices[21] = 12;
            m_indices[22] = 14;
            m_indices[23] = 15;

            // Back face at z = 0 with normal -Z.
            m_vertices[16] = new VertexPositionNormalTexture(new Vector3(1.0f, 0.0f, 0.0f), -Vector3.UnitZ, new Vector2(0.0f, 1.0f));
            m_vertices[17] = new VertexPositionNormalTexture(new Vector3(1.0f, 1.0f, 0.0f), -Vector3.UnitZ, new Vector2(0.0f, 0.0f));
            m_vertices[18] = new VertexPositionNormalTexture(new Vector3(0.0f, 1.0f, 0.0f), -Vector3.UnitZ, new Vector2(1.0f, 0.0f));
            m_vertices[19] = new VertexPositionNormalTexture(new Vector3(0.0f, 0.0f, 0.0f), -Vector3.UnitZ, new Vector2(1.0f, 1.0f));

            m_indices[24] = 16;
            m_indices[25] = 17;
            m_indices[26] = 18;
            m_indices[27] = 16;
            m_indices[28] = 18;
            m_indices[29] = 19;

            // Bottom face at y = 0 with normal -Y, the last block, ending at vertex 23 and index
            // 35.
            m_vertices[20] = new VertexPositionNormalTexture(new Vector3(0.0f, 0.0f, 0.0f), -Vector3.UnitY, new Vector2(0.0f, 1.0f));
            m_vertices[21] = new VertexPositionNormalTexture(new Vector3(0.0f, 0.0f, 1.0f), -Vector3.UnitY, new Vector2(0.0f, 0.0f));
            m_vertices[22] = new VertexPositionNormalTexture(new Vector3(1.0f, 0.0f, 1.0f), -Vector3.UnitY, new Vector2(1.0f, 0.0f));
            m_vertices[23] = new VertexPositionNormalTexture(new Vector3(1.0f, 0.0f, 0.0f), -Vector3.UnitY, new Vector2(1.0f, 1.0f));

            m_indices[30] = 20;
            m_indices[31] = 21;
            m_indices[32] = 22;
            m_indices[33] = 20;
            m_indices[34] = 22;
            m_indices[35] = 23;

            vertexBuffer = new VertexBuffer(graphics, VertexPositionNormalTexture.VertexDeclaration, 24, BufferUsage.WriteOnly);
            // SetData copies the array into the buffer, so later changes to m_vertices or
            // m_indices do not reach what Draw renders unless the data is set again.
            vertexBuffer.SetData<VertexPositionNormalTexture>(m_vertices, 0, 24);

            indexBuffer = new IndexBuffer(graphics, IndexElementSize.SixteenBits, 36, BufferUsage.WriteOnly);
            indexBuffer.SetData(m_indices, 0, 36);
        }

        public void Draw(GraphicsDevice graphics)
        {
            graphics.SetVertexBuffer(vertexBuffer);
            graphics.Indices = indexBuffer;

            // Draws the whole buffer as a triangle list: vertices 0 to 23 and 36 / 3 = 12
            // triangles, two per face.
            graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0,  0, vertexBuffer.VertexCount, 0, indexBuffer.IndexCount/3);
        }
    }
}
