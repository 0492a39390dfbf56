/*
 * Turns one 16-block-tall section of a voxel chunk into GPU vertex and index buffers, with one
 * pass for opaque blocks and one for translucent non-model blocks. Both public build methods call
 * GenerateFaces. It has the data manager refill neighbor-column lookup tables, then walks every
 * block in the section. For each exposed face it writes a four-vertex quad into reusable scratch
 * arrays, lighting each corner by averaging nearby cells. The build method then swaps the chunk's
 * old buffers for new ones holding only the filled part of those arrays, and adds their byte size
 * to VBSize.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using Prilerel.TerrainSystem;
using Prilerel.World;

internal class ChunkFaceBuilder
{
	private VertexVOXPositionLightTexture[] _vertices;

	private ushort[] _indices;

	private VLockData[] _lockData;

	/// <summary>
	/// Lookup tables are indexed by (z&gt;&gt;4)*4 + (x&gt;&gt;4). For the lookup coordinates
	/// 15..32 used here, only slots 0–2, 4–6 and 8–10 are touched, and the section's own column is
	/// slot 5.
	/// </summary>
	private byte[][] _blockTypes = new byte[16][];

	/// <summary>
	/// Each ushort holds four 4-bit light channels, which AverageLight blends.
	/// </summary>
	private ushort[][] _lightValues = new ushort[16][];

	private byte[][] _blockMetadata = new byte[16][];

	public ChunkFaceBuilder()
	{
		// 49152 vertices is 12288 quads of four, and 73728 indices is the same 12288 quads of six;
		// the vertex count fits the ushort counter and 16-bit indices.
		_vertices = new VertexVOXPositionLightTexture[49152];
		_indices = new ushort[73728];
	}

	public bool BuildSolidFaces(GraphicsDevice graphicsDevice, VDataManager dataManager, VChunk chunk)
	{
		ushort vertexCount;
		int indexCount;
		GenerateFaces(dataManager, chunk, false, out vertexCount, out indexCount);
		// Old buffers are disposed before regenerating, so a section that now has no faces ends up
		// with no solid buffers at all.
		if (chunk.VertexFaceBuffer != null)
		{
			chunk.VertexFaceBuffer.Dispose();
			chunk.VertexFaceBuffer = null;
		}
		if (chunk.IndexFaceBuffer != null)
		{
			chunk.IndexFaceBuffer.Dispose();
			chunk.IndexFaceBuffer = null;
		}
		// VBSize is reset only here and BuildGlassFaces adds to it, so it totals both passes only
		// when the solid pass runs first.
		chunk.VBSize = 0;
		if (indexCount != 0)
		{
			chunk.VertexFaceBuffer = new VertexBuffer(graphicsDevice, VertexVOXPositionLightTexture.VertexDeclaration, (int)vertexCount, BufferUsage.WriteOnly);
			chunk.VertexFaceBuffer.SetData<VertexVOXPositionLightTexture>(_vertices, 0, (int)vertexCount);
			// Each vertex is 12 bytes: the packed position word, the packed light word and a
			// NormalizedShort2 texture coordinate.
			chunk.VBSize += vertexCount * 12;
			chunk.IndexFaceBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indexCount, BufferUsage.WriteOnly);
			chunk.IndexFaceBuffer.SetData<ushort>(_indices, 0, indexCount);
			chunk.VBSize += indexCount * 2;
			return true;
		}
		// With no faces the new buffers stay null, and the result then depends only on the
		// separate renderVertexFaceBuffer field.
		return chunk.renderVertexFaceBuffer != null;
	}

	public bool BuildGlassFaces(GraphicsDevice graphicsDevice, VDataManager dataManager, VChunk chunk)
	{
		ushort vertexCount;
		int indexCount;
		GenerateFaces(dataManager, chunk, true, out vertexCount, out indexCount);
		if (chunk.VertexFaceBufferGlass != null)
		{
			chunk.VertexFaceBufferGlass.Dispose();
			chunk.VertexFaceBufferGlass = null;
		}
		if (chunk.IndexFaceBufferGlass != null)
		{
			chunk.IndexFaceBufferGlass.Dispose();
			chunk.IndexFaceBufferGlass = null;
		}
		if (indexCount != 0)
		{
			chunk.VertexFaceBufferGlass = new VertexBuffer(graphicsDevice, VertexVOXPositionLightTexture.VertexDeclaration, (int)vertexCount, BufferUsage.WriteOnly);
			chunk.VertexFaceBufferGlass.SetData<VertexVOXPositionLightTexture>(_vertices, 0, (int)vertexCount);
			// Glass sizes add onto whatever the solid pass left in VBSize.
			chunk.VBSize += vertexCount * 12;
			chunk.IndexFaceBufferGlass = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indexCount, BufferUsage.WriteOnly);
			chunk.IndexFaceBufferGlass.SetData<ushort>(_indices, 0, indexCount);
			chunk.VBSize += indexCount * 2;
			return true;
		}
		// As in the solid pass, an empty result falls back to whether renderVertexFaceBufferGlass
		// is set.
		return chunk.renderVertexFaceBufferGlass != null;
	}

	private void GenerateFaces(VDataManager dataManager, VChunk chunk, bool glass, out ushort vertexCount, out int indexCount)
	{
		// The lookups are refilled from chunk.Parent on every call, so both passes read current
		// block and light data.
		dataManager.FillVBufferLookups(ref _blockTypes, ref _lightValues, ref _blockMetadata, ref _lockData, chunk.Parent);
		ushort vertices = 0;
		int indices = 0;
		NormalizedShort2[] faceUVs = VET_TerrainSystem._blockFaceMapper.FaceUVs;
		int baseY = (int)chunk.Position.Y;
		for (int topY = baseY + 16, y = baseY; y < topY; y++)
		{
			// A layer spans 256 entries (16×16), with z*16+x inside it.
			int layer = y << 8;
			// At y=127 and y=0 the neighbor layer collapses onto the block's own layer. The top or
			// bottom face then compares the block with itself and is hidden in both passes.
			int aboveLayer = layer + (y < 127 ? 256 : 0);
			int belowLayer = layer + (y > 0 ? -256 : 0);
			int y0 = y - baseY;
			int y1 = y0 + 1;
			// x and z run 16..31 in lookup space so their ±1 neighbors (15 and 32) land in
			// adjacent columns; x0/z0 are local 0..15 and x1/z1 are the far edges.
			for (int z = 16; z < 32; z++)
			{
				int z0 = z - 16;
				int z1 = z0 + 1;
				for (int x = 16; x < 32; x++)
				{
					byte block = BlockAt(z, x, layer);
					if (!IsBlockIncluded(block, glass))
					{
						continue;
					}
					// There are 24 UV entries per block type, four per face in the order top,
					// front, right, bottom, back, left. Type 1 starts at 0 and type 3 at 48.
					int textureBase = (block - 1) * 24;
					int x0 = x - 16;
					int x1 = x0 + 1;

					// Twenty-six light samples are read: a 3×3 grid below, the eight around the
					// block in its layer, and a 3×3 grid above. Each face corner averages the four
					// samples meeting at that corner on the face's outer side.
					uint belowBackLeft = LightAt(z - 1, x - 1, belowLayer);
					uint belowBack = LightAt(z - 1, x, belowLayer);
					uint belowBackRight = LightAt(z - 1, x + 1, belowLayer);
					uint belowLeft = LightAt(z, x - 1, belowLayer);
					uint belowCenter = LightAt(z, x, belowLayer);
					uint belowRight = LightAt(z, x + 1, belowLayer);
					uint belowFrontLeft = LightAt(z + 1, x - 1, belowLayer);
					uint belowFront = LightAt(z + 1, x, belowLayer);
					uint belowFrontRight = LightAt(z + 1, x + 1, belowLayer);

					uint backLeft = LightAt(z - 1, x - 1, layer);
					uint back = LightAt(z - 1, x, layer);
					uint backRight = LightAt(z - 1, x + 1, layer);
					uint left = LightAt(z, x - 1, layer);
					uint right = LightAt(z, x + 1, layer);
					uint frontLeft = LightAt(z + 1, x - 1, layer);
					uint front = LightAt(z + 1, x, layer);
					uint frontRight = LightAt(z + 1, x + 1, layer);

					uint aboveBackLeft = LightAt(z - 1, x - 1, aboveLayer);
					uint aboveBack = LightAt(z - 1, x, aboveLayer);
					uint aboveBackRight = LightAt(z - 1, x + 1, aboveLayer);
					uint aboveLeft = LightAt(z, x - 1, aboveLayer);
					uint aboveCenter = LightAt(z, x, aboveLayer);
					uint aboveRight = LightAt(z, x + 1, aboveLayer);
					uint aboveFrontLeft = LightAt(z + 1, x - 1, aboveLayer);
					uint aboveFront = LightAt(z + 1, x, aboveLayer);
					uint aboveFrontRight = LightAt(z + 1, x + 1, aboveLayer);

					// Top
					if (IsFaceVisible(block, BlockAt(z, x, aboveLayer), glass))
					{
						// Top face (id 0): corner (x0, z1) averages the above-layer cells to the
						// left, center, front-left and front.
						SetVertex(vertices, x0, y1, z1, 0, AverageLight(aboveLeft, aboveCenter, aboveFrontLeft, aboveFront), faceUVs[textureBase]);
						SetVertex(vertices + 1, x0, y1, z0, 0, AverageLight(aboveBackLeft, aboveBack, aboveLeft, aboveCenter), faceUVs[textureBase + 1]);
						SetVertex(vertices + 2, x1, y1, z0, 0, AverageLight(aboveBack, aboveBackRight, aboveCenter, aboveRight), faceUVs[textureBase + 2]);
						SetVertex(vertices + 3, x1, y1, z1, 0, AverageLight(aboveCenter, aboveRight, aboveFront, aboveFrontRight), faceUVs[textureBase + 3]);
						AddQuadIndices(ref vertices, ref indices);
					}
					// Front
					if (IsFaceVisible(block, BlockAt(z + 1, x, layer), glass))
					{
						// Front is +z, so this face sits at z1 and samples the front row across
						// the three layers.
						SetVertex(vertices, x0, y0, z1, 1, AverageLight(frontLeft, front, belowFrontLeft, belowFront), faceUVs[textureBase + 4]);
						SetVertex(vertices + 1, x0, y1, z1, 1, AverageLight(aboveFrontLeft, aboveFront, frontLeft, front), faceUVs[textureBase + 5]);
						SetVertex(vertices + 2, x1, y1, z1, 1, AverageLight(aboveFront, aboveFrontRight, front, frontRight), faceUVs[textureBase + 6]);
						SetVertex(vertices + 3, x1, y0, z1, 1, AverageLight(front, frontRight, belowFront, belowFrontRight), faceUVs[textureBase + 7]);
						AddQuadIndices(ref vertices, ref indices);
					}
					// Right
					if (IsFaceVisible(block, BlockAt(z, x + 1, layer), glass))
					{
						// Right is +x, at x1.
						SetVertex(vertices, x1, y0, z1, 2, AverageLight(frontRight, right, belowFrontRight, belowRight), faceUVs[textureBase + 8]);
						SetVertex(vertices + 1, x1, y1, z1, 2, AverageLight(aboveFrontRight, aboveRight, frontRight, right), faceUVs[textureBase + 9]);
						SetVertex(vertices + 2, x1, y1, z0, 2, AverageLight(aboveRight, aboveBackRight, right, backRight), faceUVs[textureBase + 10]);
						SetVertex(vertices + 3, x1, y0, z0, 2, AverageLight(right, backRight, belowRight, belowBackRight), faceUVs[textureBase + 11]);
						AddQuadIndices(ref vertices, ref indices);
					}
					// Bottom
					if (IsFaceVisible(block, BlockAt(z, x, belowLayer), glass))
					{
						// Bottom (id 3) uses only below-layer samples.
						SetVertex(vertices, x0, y0, z0, 3, AverageLight(belowLeft, belowCenter, belowBackLeft, belowBack), faceUVs[textureBase + 12]);
						SetVertex(vertices + 1, x0, y0, z1, 3, AverageLight(belowFrontLeft, belowFront, belowLeft, belowCenter), faceUVs[textureBase + 13]);
						SetVertex(vertices + 2, x1, y0, z1, 3, AverageLight(belowFront, belowFrontRight, belowCenter, belowRight), faceUVs[textureBase + 14]);
						SetVertex(vertices + 3, x1, y0, z0, 3, AverageLight(belowCenter, belowRight, belowBack, belowBackRight), faceUVs[textureBase + 15]);
						AddQuadIndices(ref vertices, ref indices);
					}
					// Back
					if (IsFaceVisible(block, BlockAt(z - 1, x, layer), glass))
					{
						// Back is −z at z0; its corners run from x1 to x0 so the face keeps the
						// same turn order seen from outside.
						SetVertex(vertices, x1, y0, z0, 4, AverageLight(backRight, back, belowBackRight, belowBack), faceUVs[textureBase + 16]);
						SetVertex(vertices + 1, x1, y1, z0, 4, AverageLight(aboveBackRight, aboveBack, backRight, back), faceUVs[textureBase + 17]);
						SetVertex(vertices + 2, x0, y1, z0, 4, AverageLight(aboveBack, aboveBackLeft, back, backLeft), faceUVs[textureBase + 18]);
						SetVertex(vertices + 3, x0, y0, z0, 4, AverageLight(back, backLeft, belowBack, belowBackLeft), faceUVs[textureBase + 19]);
						AddQuadIndices(ref vertices, ref indices);
					}
					// Left
					if (IsFaceVisible(block, BlockAt(z, x - 1, layer), glass))
					{
						// Left is −x at x0.
						SetVertex(vertices, x0, y0, z0, 5, AverageLight(backLeft, left, belowBackLeft, belowLeft), faceUVs[textureBase + 20]);
						SetVertex(vertices + 1, x0, y1, z0, 5, AverageLight(aboveBackLeft, aboveLeft, backLeft, left), faceUVs[textureBase + 21]);
						SetVertex(vertices + 2, x0, y1, z1, 5, AverageLight(aboveLeft, aboveFrontLeft, left, frontLeft), faceUVs[textureBase + 22]);
						SetVertex(vertices + 3, x0, y0, z1, 5, AverageLight(left, frontLeft, belowLeft, belowFrontLeft), faceUVs[textureBase + 23]);
						AddQuadIndices(ref vertices, ref indices);
					}
				}
			}
		}
		vertexCount = vertices;
		indexCount = indices;
	}

	private static bool IsBlockIncluded(byte block, bool glass)
	{
		if (glass)
		{
			// The glass pass takes translucent blocks that are neither empty (0) nor model types.
			return VertexLightProcessor._translucentTypes[(int)block] && block != 0 && !VertexLightProcessor._isModel[(int)block];
		}
		// The solid pass takes every non-translucent type.
		return !VertexLightProcessor._translucentTypes[(int)block];
	}

	private static bool IsFaceVisible(byte block, byte neighbor, bool glass)
	{
		if (glass)
		{
			// A glass face shows against models, empty cells or any different type, so two
			// touching blocks of the same glass type hide their shared faces.
			return VertexLightProcessor._isModel[(int)neighbor] || neighbor == 0 || neighbor != block;
		}
		// A solid face shows whenever the neighbor is translucent.
		return VertexLightProcessor._translucentTypes[(int)neighbor];
	}

	private byte BlockAt(int z, int x, int layerOffset)
	{
		// Example: z=15, x=20 gives slot (0<<2)+1 = 1 and offset (15<<4)+4 = 244 plus the layer
		// offset.
		return _blockTypes[(z >> 4 << 2) + (x >> 4)][((z & 15) << 4) + (x & 15) + layerOffset];
	}

	private ushort LightAt(int z, int x, int layerOffset)
	{
		return _lightValues[(z >> 4 << 2) + (x >> 4)][((z & 15) << 4) + (x & 15) + layerOffset];
	}

	private static uint AverageLight(uint a, uint b, uint c, uint d)
	{
		// Each channel sums the four masked nibbles and shifts right two extra bits, giving their
		// floored average. Each average lands in the high nibble of its own output byte: input
		// bits 12–15 go to 20–23, 8–11 to 12–15, 4–7 to 4–7, and 0–3 to 28–31. Example: four
		// values of 0x1234 give 0x40102030. Low nibbles 15, 0, 0, 0 average to 3.
		return ((a & 61440u) + (b & 61440u) + (c & 61440u) + (d & 61440u) >> 14 << 20)
			+ ((a & 3840u) + (b & 3840u) + (c & 3840u) + (d & 3840u) >> 10 << 12)
			+ ((a & 240u) + (b & 240u) + (c & 240u) + (d & 240u) >> 6 << 4)
			+ ((a & 15u) + (b & 15u) + (c & 15u) + (d & 15u) >> 2 << 28);
	}

	private void SetVertex(int index, int x, int y, int z, int face, uint light, NormalizedShort2 texture)
	{
		// Local x, y and z (each 0..16) take one byte each in that order, with the face id (0–5)
		// in the top byte.
		_vertices[index].Pos_w.PackedValue = (uint)(x + (y << 8) + (z << 16) + (face << 24));
		_vertices[index].Light.PackedValue = light;
		_vertices[index].Texture = texture;
	}

	private void AddQuadIndices(ref ushort vertexCount, ref int indexCount)
	{
		// Two triangles, (v0, v1, v2) and (v0, v2, v3), share the diagonal v0–v2. The counters
		// then advance by one quad.
		_indices[indexCount] = vertexCount;
		_indices[indexCount + 1] = (ushort)(vertexCount + 1);
		_indices[indexCount + 2] = (ushort)(vertexCount + 2);
		_indices[indexCount + 3] = vertexCount;
		_indices[indexCount + 4] = (ushort)(vertexCount + 2);
		_indices[indexCount + 5] = (ushort)(vertexCount + 3);
		vertexCount += 4;
		indexCount += 6;
	}
}
