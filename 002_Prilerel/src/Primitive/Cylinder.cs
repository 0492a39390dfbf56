/*
 * Builds one shared open tube mesh, draws it, and computes a matrix that stretches it from one
 * point toward another. Init fills the static vertex and index buffers that Draw binds, so Init
 * must run on a graphics device before any Draw call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Helpers;

namespace Prilerel.Primitive
{
    public class Cylinder
    {
		/// <summary>
		/// Number of side segments around the circle. It gives 17 vertex pairs, because the last
		/// pair repeats the first at U = 1 for the texture seam.
		/// </summary>
		const int Steps = 16;

		protected static VertexBuffer VertexFaceBuffer;
        protected static IndexBuffer IndexFaceBuffer;

		/// <summary>
		/// Sized for Steps + 1 vertex pairs (34 vertices) and two triangles per segment (96
		/// indices). Init fills both arrays completely.
		/// </summary>
		protected static VertexPositionNormalTexture[] m_vertices = new VertexPositionNormalTexture[(Steps + 1) * 2];
		protected static ushort[] m_indices = new ushort[Steps * 6];

		public static void Init(GraphicsDevice graphics)
        {
			int vertexCount = 0;
			int indexCount = 0;
			for(int i = 0; i <= Steps; ++i)
			{
				var p = new Vector3(0f, 1f, 0f);
				var p2 = new Vector3(0f, 1f, -1f);
				// Rotating about Z by i/Steps of a full turn puts each pair on the unit circle in
				// the XY plane, with one vertex at z 0 and its partner at z -1.
				var m = Matrix.CreateRotationZ((float)(i * Math.PI * 2.0) / Steps);
				p = Vector3.Transform(p, m);
				p2 = Vector3.Transform(p2, m);

				// The normal points outward from the axis; p already has z 0, so the side is
				// smooth-shaded and there are no cap faces.
				var normal = p;
				normal.Z = 0;
				// U runs from 0 to 1 around the tube; V is 1 on the z 0 ring and 0 on the z -1
				// ring.
				m_vertices[vertexCount] = new VertexPositionNormalTexture(p, normal, new Vector2((float)i / Steps, 1));
				m_vertices[vertexCount + 1] = new VertexPositionNormalTexture(p2, normal, new Vector2((float)i / Steps, 0));
				// Each segment joins the previous pair (vertexCount - 2 and - 1) to the current
				// pair; for example, i = 1 gives triangles 0,1,3 and 0,3,2.
				if(i > 0)
				{
					m_indices[indexCount] = (ushort)(vertexCount - 2);
					m_indices[indexCount + 1] = (ushort)(vertexCount - 1);
					m_indices[indexCount + 2] = (ushort)(vertexCount + 1);

					m_indices[indexCount + 3] = (ushort)(vertexCount - 2);
					m_indices[indexCount + 4] = (ushort)(vertexCount + 1);
					m_indices[indexCount + 5] = (ushort)(vertexCount + 0);
					indexCount += 6;
				}
				vertexCount += 2;
			}

			VertexFaceBuffer = new VertexBuffer(graphics, VertexPositionNormalTexture.VertexDeclaration, vertexCount, BufferUsage.WriteOnly);
			VertexFaceBuffer.SetData(m_vertices, 0, vertexCount);

			IndexFaceBuffer = new IndexBuffer(graphics, IndexElementSize.SixteenBits, indexCount, BufferUsage.WriteOnly);
			IndexFaceBuffer.SetData(m_indices, 0, indexCount);
		}

        public static void Draw(GraphicsDevice graphics)
        {
            graphics.SetVertexBuffer(VertexFaceBuffer);
            graphics.Indices = IndexFaceBuffer;
            graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, VertexFaceBuffer.VertexCount, 0, IndexFaceBuffer.IndexCount / 3);
        }

		public static Matrix PointCylinder(Vector3 target, Vector3 source, float radius)
		{
			var d = target - source;
			var length = d.Length();
			d.Normalize();

			// The mesh extends along Vector3.Forward (z -1), so scaling z by length makes it
			// length units long. With XNA row vectors the scale applies first, then the rotation
			// turns Forward onto d. No translation is included.
			var rotation = ExtraVectorMath.GetRotationMatrix(Vector3.Forward, d);
			var scale = Matrix.CreateScale(radius, radius, length);
			return scale * rotation;
		}
    }
}
