/*
 * Holds one chunk's GPU geometry as two double-buffered pairs of vertex and index buffers, a main
 * pair and a glass pair. The public staging fields are never filled inside this class; once
 * VNeedSwap is set, PostRenderSwap on the draw thread moves them into the render fields that Draw
 * and DrawGlass read, and disposes the buffers they replace. Chunks sort by RenderDistance2
 * through CompareTo. Init attaches a parent and position, and Flush disposes every buffer and
 * resets the flags and parent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ionic.Zlib;


namespace Prilerel.Primitive
{
    public class VChunk : IComparable<VChunk>
    {
        public Vector3 Position;

        public VLockData Parent;

        /// <summary>
        /// AirDirty and Dirty are not read in this class. Flush clears Dirty but leaves AirDirty as
        /// it is. VBuffersSet turns true on a swap and false on Flush.
        /// </summary>
        public bool AirDirty, Dirty, VNeedSwap, VBuffersSet, InViewFrustrum;

        /// <summary>
        /// Sort key for CompareTo. It starts at float.MaxValue, so in an ascending sort a chunk
        /// whose distance was never set comes after every chunk with a finite distance.
        /// </summary>
        public float RenderDistance2 = float.MaxValue;
        /// <summary>
        /// Staging pair: it waits here while the render pair is still drawn, then PostRenderSwap
        /// hands it over and nulls these fields.
        /// </summary>
        public VertexBuffer VertexFaceBuffer;
        public IndexBuffer IndexFaceBuffer;
        public int VBSize;
        /// <summary>
        /// Render pair: the only buffers Draw reads. They are replaced only inside PostRenderSwap
        /// or Flush.
        /// </summary>
        public VertexBuffer renderVertexFaceBuffer;
        public IndexBuffer renderIndexFaceBuffer;

        // GLASS BLOCK CROSS VIEW MODIFICATIONS
        public VertexBuffer VertexFaceBufferGlass;
        /// <summary>
        /// Glass counterparts of the pairs above. They are swapped and flushed alongside them and
        /// drawn separately by DrawGlass.
        /// </summary>
        public IndexBuffer IndexFaceBufferGlass;
        public VertexBuffer renderVertexFaceBufferGlass;
        public IndexBuffer renderIndexFaceBufferGlass;
        // END MODIFICATION

        public int CompareTo(VChunk b)
        {
            return RenderDistance2.CompareTo(b.RenderDistance2);
        }

        public VChunk()
        {
        }

        /// <summary>
        /// Sets only Parent and Position. Buffers, flags and RenderDistance2 keep their current
        /// values.
        /// </summary>
        public void Init(VLockData parent, Vector3 position)
        {
            Parent = parent;
            Position = position;
        }

        public void Draw(GraphicsDevice graphics)
        {
            if (renderVertexFaceBuffer != null)
            {
                graphics.SetVertexBuffer(renderVertexFaceBuffer);
                graphics.Indices = renderIndexFaceBuffer;
                // The primitive count is IndexCount / 3 for a triangle list, so 36 indices draw 12
                // triangles.
                graphics.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    0,
                    0,
                    renderVertexFaceBuffer.VertexCount,
                    0,
                    renderIndexFaceBuffer.IndexCount / 3
                    );
            }
        }

        // GLASS BLOCK CROSS VIEW MODIFICATIONS
        public void DrawGlass(GraphicsDevice graphics)
        {
            if (renderVertexFaceBufferGlass != null)
            {
                graphics.SetVertexBuffer(renderVertexFaceBufferGlass);
                graphics.Indices = renderIndexFaceBufferGlass;
                graphics.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    0,
                    0,
                    renderVertexFaceBufferGlass.VertexCount,
                    0,
                    renderIndexFaceBufferGlass.IndexCount / 3
                    );
            }
        }

        //not thread safe, must be called in draw thread
        public void PostRenderSwap()
        {
            // Does nothing until VNeedSwap is set, so it can be called every frame.
            if (VNeedSwap)
            {
                VertexBuffer oldvbuff = renderVertexFaceBuffer;
                IndexBuffer oldibuff = renderIndexFaceBuffer;

                // The staging buffers replace the render ones even when they are null. A null
                // staging pair therefore clears what is drawn and gives VBSize 0 below.
                renderVertexFaceBuffer = VertexFaceBuffer;
                renderIndexFaceBuffer = IndexFaceBuffer;

                if (oldvbuff != null)
                {
                    (oldvbuff).Dispose();
                }

                if (oldibuff != null)
                {
                    (oldibuff).Dispose();
                }
                // Cleared so a later swap cannot install these same objects a second time.
                VertexFaceBuffer = null;
                IndexFaceBuffer = null;

                //GLASS BLOCK CROSS VIEW MODIFICATIONS

                VertexBuffer oldvbuff2 = renderVertexFaceBufferGlass;
                IndexBuffer oldibuff2 = renderIndexFaceBufferGlass;

                renderVertexFaceBufferGlass = VertexFaceBufferGlass;
                renderIndexFaceBufferGlass = IndexFaceBufferGlass;

                if (oldvbuff2 != null)
                {
                    (oldvbuff2).Dispose();
                }

                if (oldibuff2 != null)
                {
                    (oldibuff2).Dispose();
                }
                VertexFaceBufferGlass = null;
                IndexFaceBufferGlass = null;

                // END MODIFICATIONS

                VNeedSwap = false;
                VBuffersSet = true;
                // Only the main render pair is counted, at 2 per index plus 12 per vertex. For
                // example, 600 indices and 400 vertices give 1200 + 4800 = 6000.
                if (renderIndexFaceBuffer != null)
                {
                    VBSize = (renderIndexFaceBuffer.IndexCount * 2)
                        + (renderVertexFaceBuffer.VertexCount * 12);
                }
                else
                {
                    VBSize = 0;
                }
            }
        }

        /// <summary>
        /// Adds VBSize to a total passed by reference, so one sum can be built across many chunks.
        /// VBSize is 0 before the first swap and after Flush.
        /// </summary>
        public void UpdateRAMUsage(ref long RAMUse)
        {
            RAMUse += VBSize;
        }

        //can't be used in other than draw thread
        public void Flush()
        {
            // Releases all eight buffers, staging and render for both pairs, and nulls each field,
            // so Draw, DrawGlass and PostRenderSwap find nothing left to use.
            if (renderVertexFaceBuffer != null)
            {
                GraphicsResourceDisposer.DisposeGraphicsResource(renderVertexFaceBuffer);
                renderVertexFaceBuffer = null;
            }
            if (renderIndexFaceBuffer != null)
            {
                GraphicsResourceDisposer.DisposeGraphicsResource(renderIndexFaceBuffer);
                renderIndexFaceBuffer = null;
            }
            if (VertexFaceBuffer != null)
            {
                GraphicsResourceDisposer.DisposeGraphicsResource(VertexFaceBuffer);
                VertexFaceBuffer = null;
            }
            if (IndexFaceBuffer != null)
            {
                GraphicsResourceDisposer.DisposeGraphicsResource(IndexFaceBuffer);
                IndexFaceBuffer = null;
            }

            // GLASS CROSS VIEW BLOCK MODIFICATIONS

            if (renderVertexFaceBufferGlass != null)
            {
                GraphicsResourceDisposer.DisposeGraphicsResource(renderVertexFaceBufferGlass);
                renderVertexFaceBufferGlass = null;
            }
            if (renderIndexFaceBufferGlass != null)
            {
                GraphicsResourceDisposer.DisposeGraphicsResource(renderIndexFaceBufferGlass);
                renderIndexFaceBufferGlass = null;
            }
            if (VertexFaceBufferGlass != null)
            {
                GraphicsResourceDisposer.DisposeGraphicsResource(VertexFaceBufferGlass);
                VertexFaceBufferGlass = null;
            }
            if (IndexFaceBufferGlass != null)
            {
                GraphicsResourceDisposer.DisposeGraphicsResource(IndexFaceBufferGlass);
                IndexFaceBufferGlass = null;
            }
            // END MODIFICATIONS

            Dirty = false;
            VNeedSwap = false;
            VBuffersSet = false;
            InViewFrustrum = false;
            VBSize = 0;
            // Position, RenderDistance2 and AirDirty stay unchanged. Init supplies a new parent
            // and position.
            Parent = null;
        }
    }
}
