/*
 * Builds, once per voxel type, a unit cube mesh whose faces carry that type's texture coordinates.
 * It uploads the mesh to GPU vertex and index buffers and draws it on request.
 * InitializeStaticList fills a shared static table indexed by the numeric voxel type, calling the
 * constructor for each type. The constructor reads the UV table held by
 * VET_TerrainSystem._blockFaceMapper, so that mapper has to be ready before the table is built.
 * Draw only binds the two buffers and issues one indexed draw, so any effect, transform or
 * lighting comes from the caller's device state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.World;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Prilerel.TerrainSystem
{
    public class VoxelCube
    {
        /// <summary>
        /// Four vertices per face, 24 in all, so no corner is shared between faces. Each face gets
        /// its own UVs and its own value in the fourth constructor argument (0 to 5 in face order).
        /// </summary>
        VertexVOXPositionLightTexture[] vertices;
        /// <summary>
        /// 36 indices, two triangles per face; ushort matches the 16-bit index buffer created at
        /// the end of the constructor.
        /// </summary>
        ushort[] indices;

        /// <summary>
        /// Indexed by the numeric voxel type; slot 0 is never filled, so a lookup with type 0
        /// yields null.
        /// </summary>
        public static VoxelCube[] VoxelCubes;
        ZalbeTo.VoxelType voxelType;

        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        static public void InitializeStaticList(GraphicsDevice graphics )
        {
            VoxelCubes = new VoxelCube[105];


            // Starts at 1 because type 0 would give a base UV index of -24 in the constructor and
            // throw on the first UV read; types 1 to 104 each get their own cube and buffers.
            for (int i = 1; i < VoxelCubes.Length; i++)
            {
                VoxelCubes[i] = new VoxelCube(graphics,(ZalbeTo.VoxelType)i);
            }
        }


        public VoxelCube(GraphicsDevice graphics, ZalbeTo.VoxelType vType)
        {
            vertices = new VertexVOXPositionLightTexture[24];
            indices = new ushort[36];
            voxelType = vType;

            // Each type owns a block of 24 consecutive UVs, one per vertex: type 1 starts at 0,
            // type 3 at (3-1)*24 = 48. FaceUVs therefore needs at least vType*24 entries, 2496 for
            // the full static table.
            int baseTextureIndex = ((int)vType - 1) * 24;



            NormalizedShort2[] uvs = VET_TerrainSystem._blockFaceMapper.FaceUVs;

            // Top face
            vertices[0] = new VertexVOXPositionLightTexture(0, 1, 1, 0, 0, 0, 0, 255, uvs[baseTextureIndex]);
            vertices[1] = new VertexVOXPositionLightTexture(0, 1, 0, 0, 0, 0, 0, 255, uvs[baseTextureIndex + 1]);
            vertices[2] = new VertexVOXPositionLightTexture(1, 1, 0, 0, 0, 0, 0, 255, uvs[baseTextureIndex + 2]);
            vertices[3] = new VertexVOXPositionLightTexture(1, 1, 1, 0, 0, 0, 0, 255, uvs[baseTextureIndex + 3]);
            //index
            indices[0] = 0;
            indices[1] = 1;
            indices[2] = 2;
            indices[3] = 0;
            indices[4] = 2;
            indices[5] = 3;

            // Front face
            vertices[4] = new VertexVOXPositionLightTexture(0, 0, 1, 1, 0, 0, 0, 255, uvs[baseTextureIndex + 4]);
            vertices[5] = new VertexVOXPositionLightTexture(0, 1, 1, 1, 0, 0, 0, 255, uvs[baseTextureIndex + 5]);
            vertices[6] = new VertexVOXPositionLightTexture(1, 1, 1, 1, 0, 0, 0, 255, uvs[baseTextureIndex + 6]);
            vertices[7] = new VertexVOXPositionLightTexture(1, 0, 1, 1, 0, 0, 0, 255, uvs[baseTextureIndex + 7]);

            indices[6] = 4;
            indices[7] = 5;
            indices[8] = 6;
            indices[9] = 4;
            indices[10] = 6;
            indices[11] = 7;
            // Left face
            vertices[8] = new VertexVOXPositionLightTexture(1, 0, 1, 2, 0, 0, 0, 255, uvs[baseTextureIndex + 8]);
            vertices[9] = new VertexVOXPositionLightTexture(1, 1, 1, 2, 0, 0, 0, 255, uvs[baseTextureIndex + 9]);
            vertices[10] = new VertexVOXPositionLightTexture(1, 1, 0, 2, 0, 0, 0, 255, uvs[baseTextureIndex + 10]);
            vertices[11] = new VertexVOXPositionLightTexture(1, 0, 0, 2, 0, 0, 0, 255, uvs[baseTextureIndex + 11]);

            indices[12] = 8;
            indices[13] = 9;
            indices[14] = 10;
            indices[15] = 8;
            indices[16] = 10;
            indices[17] = 11;

            // Back face
            vertices[12] = new VertexVOXPositionLightTexture(0, 0, 0, 3, 0, 0, 0, 255, uvs[baseTextureIndex + 12]);
            vertices[13] = new VertexVOXPositionLightTexture(0, 0, 1, 3, 0, 0, 0, 255, uvs[baseTextureIndex + 13]);
            vertices[14] = new VertexVOXPositionLightTexture(1, 0, 1, 3, 0, 0, 0, 255, uvs[baseTextureIndex + 14]);
            vertices[15] = new VertexVOXPositionLightTexture(1, 0, 0, 3, 0, 0, 0, 255, uvs[baseTextureIndex + 15]);

            indices[18] = 12;
            indices[19] = 13;
            indices[20] = 14;
            indices[21] = 12;
            indices[22] = 14;
            indices[23] = 15;

            // Right face
            vertices[16] = new VertexVOXPositionLightTexture(1, 0, 0, 4, 0, 0, 0, 255, uvs[baseTextureIndex + 16]);
            vertices[17] = new VertexVOXPositionLightTexture(1, 1, 0, 4, 0, 0, 0, 255, uvs[baseTextureIndex + 17]);
            vertices[18] = new VertexVOXPositionLightTexture(0, 1, 0, 4, 0, 0, 0, 255, uvs[baseTextureIndex + 18]);
            vertices[19] = new VertexVOXPositionLightTexture(0, 0, 0, 4, 0, 0, 0, 255, uvs[baseTextureIndex + 19]);

            indices[24] = 16;
            indices[25] = 17;
            indices[26] = 18;
            indices[27] = 16;
            indices[28] = 18;
            indices[29] = 19;

            // Bottom face
            vertices[20] = new VertexVOXPositionLightTexture(0, 0, 0, 5, 0, 0, 0, 255, uvs[baseTextureIndex + 20]);
            vertices[21] = new VertexVOXPositionLightTexture(0, 1, 0, 5, 0, 0, 0, 255, uvs[baseTextureIndex + 21]);
            vertices[22] = new VertexVOXPositionLightTexture(0, 1, 1, 5, 0, 0, 0, 255, uvs[baseTextureIndex + 22]);
            vertices[23] = new VertexVOXPositionLightTexture(0, 0, 1, 5, 0, 0, 0, 255, uvs[baseTextureIndex + 23]);

            indices[30] = 20;
            indices[31] = 21;
            indices[32] = 22;
            indices[33] = 20;
            indices[34] = 22;
            indices[35] = 23;




            // Both buffers are filled once here and never re-uploaded, so editing the vertices or
            // indices arrays afterwards has no effect on what Draw renders.
            vertexBuffer = new VertexBuffer(graphics, VertexVOXPositionLightTexture.VertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
            vertexBuffer.SetData<VertexVOXPositionLightTexture>(vertices, 0, vertices.Length);
            indexBuffer = new IndexBuffer(graphics, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);
        }

        public void Draw(GraphicsDevice graphics)
        {
            graphics.SetVertexBuffer(vertexBuffer);

            graphics.Indices = indexBuffer;
            // Draws all 24 vertices as 36/3 = 12 triangles from index 0, always in the unit cube
            // from (0,0,0) to (1,1,1); any placement elsewhere comes from the caller's transform.
            graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexBuffer.VertexCount, 0, indexBuffer.IndexCount / 3);

        }

    }
}
