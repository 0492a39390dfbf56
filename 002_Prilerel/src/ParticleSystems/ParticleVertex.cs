/*
 * Defines the per-vertex layout for particles and the matching vertex declaration, so each field
 * lands at a fixed byte offset that the shader reads by semantic.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Prilerel.ParticleSystems
{
    /// <summary>
    /// Custom vertex structure for drawing particles.
    /// </summary>
    public struct ParticleVertex
    {
        public Byte4 Corner;
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Acceleration;
        public Color Random;
        public Color StartColor;
        public Color EndColor;
        public float Time;

        /// <summary>
        /// Fourteen floats make 56 bytes, matching the layout: a 4-byte Byte4, three 12-byte
        /// Vector3s, three 4-byte colors and a 4-byte float starting at offset 52.
        /// </summary>
        public const int SizeInBytes = 14 * sizeof(float);

        /// <summary>
        /// Offsets follow the field order, so reordering or resizing a field means updating them.
        /// Velocity is exposed as Normal, Acceleration as Tangent, and Time as texture coordinate
        /// 0.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Byte4, VertexElementUsage.Position, 0),
            new VertexElement(4, VertexElementFormat.Vector3, VertexElementUsage.Position, 1),
            new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(28, VertexElementFormat.Vector3, VertexElementUsage.Tangent, 0),
            new VertexElement(40, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(44, VertexElementFormat.Color, VertexElementUsage.Color, 1),
            new VertexElement(48, VertexElementFormat.Color, VertexElementUsage.Color, 2),
            new VertexElement(52, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0)
        );
    }
}
