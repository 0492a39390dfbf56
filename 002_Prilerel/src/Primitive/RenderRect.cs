 /*
  * Builds and draws one shared quad covering -1 to 1 in X and Y at Z = 0, with normals along +Z.
  * Init must run once with a device before Draw. Draw only binds the buffers and issues two
  * triangles, so the caller must already have set an effect.
  */
 using System;
 using Microsoft.Xna.Framework;
 using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Primitive
{
  public class RenderRect {
    #region Static Declarations
    protected static VertexBuffer VertexFaceBuffer;
    protected static IndexBuffer IndexFaceBuffer;
    /// <summary>
    /// Static CPU copies of the quad data that Init uploads to the device buffers.
    /// </summary>
    protected static VertexPositionNormalTexture[] m_vertices = new VertexPositionNormalTexture[4];
    protected static UInt16[] m_indices = new UInt16[6];
    #endregion
    public static void Init(GraphicsDevice graphics) {
      Vector3 vec0, vec1, vec2, vec3, normal;
      vec0 = new Vector3(-1f, -1f, 0);
      vec1 = new Vector3(-1f, 1f, 0);
      vec2 = new Vector3(1f, -1f, 0);
      vec3 = new Vector3(1f, 1f, 0);
      normal = Vector3.Backward;

      // Vertex order is bottom-left, top-left, top-right, bottom-right; V runs from 1 at the
      // bottom to 0 at the top, so the image appears upright.
      m_vertices[0] = new VertexPositionNormalTexture(vec0, normal, new Vector2(0, 1));
      m_vertices[1] = new VertexPositionNormalTexture(vec1, normal, new Vector2(0, 0));
      m_vertices[2] = new VertexPositionNormalTexture(vec3, normal, new Vector2(1, 0));
      m_vertices[3] = new VertexPositionNormalTexture(vec2, normal, new Vector2(1, 1));

      // Two triangles, 0-1-2 and 0-2-3, share the diagonal from bottom-left to top-right. Both
      // wind clockwise as seen from +Z.
      m_indices[0] = 0; m_indices[1] = 1; m_indices[2] = 2; m_indices[3] = 0; m_indices[4] = 2; m_indices[5] = 3;

      VertexFaceBuffer = new VertexBuffer(graphics, VertexPositionNormalTexture.VertexDeclaration, 4, BufferUsage.WriteOnly);
      VertexFaceBuffer.SetData<VertexPositionNormalTexture>(m_vertices);
      IndexFaceBuffer = new IndexBuffer(graphics, IndexElementSize.SixteenBits, 6, BufferUsage.WriteOnly);
      IndexFaceBuffer.SetData(m_indices);

    }
    public static void Draw(GraphicsDevice graphics) {
      graphics.SetVertexBuffer(VertexFaceBuffer);
      graphics.Indices = IndexFaceBuffer;
      // Two triangle-list primitives consume all six indices.
      graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, VertexFaceBuffer.VertexCount, 0, 2);
    }    
  }
}
