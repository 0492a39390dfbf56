/*
 * Builds particle vertex data on the CPU. Each emitter method turns one effect request into one or
 * more particles. Each particle is stored as four ParticleVertex entries, one per quad corner,
 * which share position, velocity, acceleration, colors and a packed Random color and differ only
 * in Corner. Emitters append at m_localBatchIndex and stop once the buffer sized by Init is full.
 * QueueAndFlush passes the filled prefix to a ParticleSystem as index / 4 particles and then
 * rewinds the index. The emitters draw from ParticleSystem.gs_random and from the noise tables
 * that Init fills, and they share the four static corner vectors as scratch.
 */
namespace Prilerel.ParticleSystems
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Graphics.PackedVector;
    using System;

    /// <summary>
    /// Keeps no reference to a ParticleSystem, so one instance can fill batches for any target
    /// passed to QueueAndFlush. The corner scratch vectors are static, so every instance writes to
    /// the same four vectors.
    /// </summary>
    public class ParticleBatch
    {
        /// <summary>
        /// Equals 255 / 127.5. It is the largest factor that the recurring "factor × 127.5" W
        /// values can carry before they reach the top of a byte.
        /// </summary>
        private const float MAX_LIFE_SCALE = 2f;
        /// <summary>
        /// Corner templates whose X and Y sit just inside 0 and 2. Byte4 clamps each component to
        /// 0..255 and rounds it, so X and Y pack to 0 or 2. Z and W are overwritten by every
        /// emission before packing.
        /// </summary>
        protected static Vector4 ulCorner = new Vector4(0.015625f, 1.984375f, 0f, 0f);
        protected static Vector4 urCorner = new Vector4(1.984375f, 1.984375f, 0f, 0f);
        protected static Vector4 lrCorner = new Vector4(1.984375f, 0.015625f, 0f, 0f);
        protected static Vector4 llCorner = new Vector4(0.015625f, 0.015625f, 0f, 0f);
        /// <summary>
        /// Four consecutive entries per particle, with length 4 × the maxBatchSize given to Init.
        /// It stays null until Init runs.
        /// </summary>
        protected ParticleVertex[] m_localBatch;
        /// <summary>
        /// Next free vertex slot. It always moves in steps of four, so it is always a multiple of
        /// four and equals four times the number of queued particles.
        /// </summary>
        protected int m_localBatchIndex;
        /// <summary>
        /// Capacity in vertices, not particles. It is zero until Init, so every capacity check
        /// fails before then.
        /// </summary>
        protected int m_localMaxBatchSize;

        private const int QUAD_ULV = 0;
        private const int QUAD_URV = 1;
        private const int QUAD_LRV = 2;
        private const int QUAD_LLV = 3;
        private const int QUAD_ULC = 4;
        private const int QUAD_URC = 5;
        private const int QUAD_LRC = 6;
        private const int QUAD_LLC = 7;
        private const int QUAD_ULE = 8;
        private const int QUAD_URE = 9;
        /// <summary>
        /// QUAD_LRE (10) is used as a particle count in EmitBeamPulse and RifleBolt and as the Z
        /// code in FlameTail.
        /// </summary>
        private const int QUAD_LRE = 10;
        /// <summary>
        /// 128 random unit vectors. Emitters index them with &amp; 0x7f, so a running counter wraps
        /// around the table instead of running past its end.
        /// </summary>
        private Vector3[] vecArrayNoise;
        /// <summary>
        /// 32 translucent gray levels that smoke and puff emitters use as start colors.
        /// </summary>
        private Color[] colorArrayNoise;
        /// <summary>
        /// End color for the second pass of RocketTale.
        /// </summary>
        private Color trailColor = Color.FromNonPremultiplied(0, 0x80, 0x80, 0);

        /// <summary>
        /// Leaves the buffer null and the capacity zero. Every emitter checks capacity before
        /// touching the array, so each one writes nothing until Init is called.
        /// </summary>
        public ParticleBatch()
        {
        }

        /// <summary>
        /// Sizes the vertex buffer and rebuilds both noise tables; it must run before any emitter
        /// can write. The array is reallocated only when there is none yet or the size changed, so
        /// repeated calls with the same size keep it. m_localBatchIndex is not rewound here. A
        /// maxBatchSize of zero gives an empty buffer on which every emitter does nothing.
        /// </summary>
        public void Init(int maxBatchSize)
        {
            // Four vertices per particle, so comparing the stored capacity with maxBatchSize × 4
            // detects a size change.
            if ((this.m_localBatch == null) || (this.m_localMaxBatchSize != (maxBatchSize * 4)))
            {
                this.m_localBatch = new ParticleVertex[maxBatchSize * 4];
                this.m_localMaxBatchSize = maxBatchSize * 4;
            }
            // Rebuilt on every call, even when the buffer is kept. Each component is 1 − 2 ×
            // NextDouble, which lies in (−1, 1]. Normalizing then makes each entry a unit
            // direction that emitters scale to set their spread radius.
            this.vecArrayNoise = new Vector3[0x80];
            for (int i = 0; i < 0x80; i++)
            {
                this.vecArrayNoise[i] = Vector3.Normalize(new Vector3(1f - ((float) (2.0 * ParticleSystem.gs_random.NextDouble())), 1f - ((float) (2.0 * ParticleSystem.gs_random.NextDouble())), 1f - ((float) (2.0 * ParticleSystem.gs_random.NextDouble()))));
            }
            // The gray level 64 + 6j runs from 64 up to 250 in steps of 6. FromNonPremultiplied
            // scales RGB by alpha 127/255, so the stored channels are roughly half those levels,
            // with alpha 127.
            this.colorArrayNoise = new Color[0x20];
            for (int j = 0; j < 0x20; j++)
            {
                this.colorArrayNoise[j] = Color.FromNonPremultiplied(0x40 + (j * 6), 0x40 + (j * 6), 0x40 + (j * 6), 0x7f);
            }
        }

        /// <summary>
        /// Rewinds the write position only. Old vertex data stays in the array and is overwritten
        /// by the next emissions.
        /// </summary>
        public void Flush()
        {
            this.m_localBatchIndex = 0;
        }

        /// <summary>
        /// Emits one particle at position with zero velocity and acceleration. StartColor is color
        /// and EndColor is the same color with a quarter of its alpha. Z is 2 and W is 12.75, that
        /// is 0.1 × 127.5.
        /// </summary>
        public void MuzzleFlash(Vector3 position, Color color, float size)
        {
            Vector3 zero = Vector3.Zero;
            Color color3 = color;
            // Shifting right by 2 keeps a quarter of the alpha, for example 200 → 50. color is a
            // struct, so only this local copy changes.
            color3.A = (byte) (color.A >> 2);
            // Index and capacity are both multiples of four, so index < capacity guarantees that
            // slots index through index + 3 exist.
            if (this.m_localBatchIndex < this.m_localMaxBatchSize)
            {
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = color3;
                // Random.R gets 4 × size and Random.G gets size. For size 2.5 these are 10 and
                // 2.5, which the byte casts below truncate to 10 and 2.
                float num = (size * 0.5f) * 8f;
                float num2 = ((size * 0.25f) * 0.5f) * 8f;
                // The static corners are scratch. Z and W are rewritten on all four before each
                // Byte4 is packed, so values set by an earlier emitter do not reach this particle.
                ulCorner.Z = 2f;
                ulCorner.W = 12.75f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = zero;
                Color color1 = new Color((int) ((byte) num), (int) ((byte) num2), 0, 0);
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 2f;
                urCorner.W = ulCorner.W;
                // The fully filled first vertex is copied into the next slot and only Corner is
                // replaced; the four vertices of a particle differ in nothing else.
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 2f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 2f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits max(1, (int)(size × 3)) particles from one point, stopping early when the buffer
        /// fills. For example, size 1.4 gives 4 particles and size 0.2 gives 1.
        /// </summary>
        public void MuzzlePuff(Vector3 position, Vector3 pointing, float size)
        {
            // A random start in 0..127 picks where in the noise table this puff begins. The
            // counter then advances once per particle, so consecutive particles take consecutive
            // directions.
            int num = ParticleSystem.gs_random.Next(0x80);
            int num2 = Math.Max(1, (int) (size * 3f));
            for (int i = 0; i < num2; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                // Velocity is pointing plus a random unit vector scaled by size / 4, so a larger
                // puff also spreads wider around the pointing direction.
                Vector3 vector = ((this.vecArrayNoise[num & 0x7f] * size) * 0.25f) + pointing;
                num++;
                // The counter was just incremented, so the gray uses the new value. Multiplying by
                // 3 before masking to 0..31 steps through the gray table three entries at a time.
                this.m_localBatch[this.m_localBatchIndex].StartColor = this.colorArrayNoise[(num * 3) & 0x1f];
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                float num3 = ((size * 0.25f) * 0.5f) * 8f;
                float num4 = ((size * 0.75f) * 0.5f) * 8f;
                // A random byte 0..255; the added and subtracted 0x1f cancel.
                int num5 = 0x1f + ((ParticleSystem.gs_random.Next() & 0xff) - 0x1f);
                // For an even counter b becomes (num & 31) + num5, for an odd one num5 − (num &
                // 31). The result can leave 0..255. In an unchecked context the byte cast keeps
                // the low eight bits, so an even num of 6 with num5 250 gives 256 → 0.
                int b = num & 0x1f;
                if ((num & 1) == 0)
                {
                    b += num5;
                }
                else
                {
                    b = num5 - b;
                }
                // Random packs size and 3 × size as R and G, then the two random bytes as B and A.
                Color color1 = new Color((int) ((byte) num3), (int) ((byte) num4), (int) ((byte) num5), (int) ((byte) b));
                // Every particle of the puff uses Z 8 and W 44.625, that is 0.35 × 127.5.
                // StartColor comes from the gray table and EndColor is transparent.
                ulCorner.Z = 8f;
                ulCorner.W = 44.625f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = vector;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 8f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 8f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 8f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits count particles at the hit point. Each moves along 1.5 × hitNormal plus half a
        /// random unit vector. A count of zero or less emits nothing.
        /// </summary>
        public void HitPuff(Vector3 position, Vector3 hitNormal, Color color, float size, int count)
        {
            // Random start into the noise table, advanced once per particle as in MuzzlePuff.
            int num = ParticleSystem.gs_random.Next(0x80);
            for (int i = 0; i < count; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                Vector3 vector = (this.vecArrayNoise[num & 0x7f] * 0.5f) + (hitNormal * 1.5f);
                num++;
                // The table gray is tinted by color: each channel becomes gray × channel >> 8, so
                // gray 100 with channel 200 gives 78. Alpha stays the table's 127.
                Color color2 = this.colorArrayNoise[(num * 3) & 0x1f];
                color2.R = (byte) ((color2.R * color.R) >> 8);
                color2.G = (byte) ((color2.G * color.G) >> 8);
                color2.B = (byte) ((color2.B * color.B) >> 8);
                this.m_localBatch[this.m_localBatchIndex].StartColor = color2;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                // Random.R is size and Random.G is 3 × size, the same sizing as MuzzlePuff.
                float num3 = ((size * 0.25f) * 0.5f) * 8f;
                float num4 = ((size * 0.75f) * 0.5f) * 8f;
                int num5 = ParticleSystem.gs_random.Next() & 0xff;
                // b = 15 − (num5 & 31) lies in −16..15, and num5 + b equals num5 rounded down to a
                // multiple of 32 plus 15. That sum lies in 15..239 and is what b takes. For
                // example, num5 200 gives b 7 and then 207.
                int b = 15 - (num5 & 0x1f);
                if ((num5 + b) >= 0 && (num5 + b) <= 255)
                {
                    b += num5;
                }
                else
                {
                    b = num5 - b;
                }
                Color color4 = new Color((int) ((byte) num3), (int) ((byte) num4), (int) ((byte) num5), (int) ((byte) (b & 0xff)));
                ulCorner.Z = 8f;
                // W 63.75 is 0.5 × 127.5. Z is 8, as in MuzzlePuff.
                ulCorner.W = 63.75f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = vector;
                this.m_localBatch[this.m_localBatchIndex].Random = color4;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 8f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 8f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 8f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Builds the same particle as MuzzleFlash: zero velocity, end alpha a quarter of the
        /// start, and Random 4 × size and size. Only Z differs, 18 here.
        /// </summary>
        public void HitFlash(Vector3 position, Color color, float size)
        {
            Vector3 zero = Vector3.Zero;
            Color color3 = color;
            color3.A = (byte) (color.A >> 2);
            if (this.m_localBatchIndex < this.m_localMaxBatchSize)
            {
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = color3;
                float num = (size * 0.5f) * 8f;
                float num2 = ((size * 0.25f) * 0.5f) * 8f;
                ulCorner.Z = 18f;
                ulCorner.W = 12.75f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = zero;
                Color color1 = new Color((int) ((byte) num), (int) ((byte) num2), 0, 0);
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 18f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 18f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 18f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits one particle carrying the caller's velocity and three quarters of its
        /// acceleration. StartColor is color and EndColor is transparent. Random.R is 4 × size and
        /// Random.G is size. Z is 4 and W is 127.5, that is 1.0 × 127.5.
        /// </summary>
        public void ConeTail(Vector3 currentPosition, Vector3 velocity, Vector3 acceleration, Color color, float size)
        {
            if (this.m_localBatchIndex < this.m_localMaxBatchSize)
            {
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                float num = (size * 1f) * 0.5f;
                num *= 8f;
                float num2 = ((size * 0.25f) * 0.5f) * 8f;
                ulCorner.Z = 4f;
                ulCorner.W = 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = acceleration * 0.75f;
                this.m_localBatch[this.m_localBatchIndex].Position = currentPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = velocity;
                Color color2 = new Color((int) ((byte) num), (int) ((byte) num2), 0, 0);
                this.m_localBatch[this.m_localBatchIndex].Random = color2;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 4f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 4f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 4f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits one particle with the caller's velocity and full acceleration, StartColor color
        /// and EndColor transparent. Random.R and Random.G both hold 4 × size, so size 3 gives 12.
        /// They are followed by a random byte and the value derived from it as in HitPuff. Z is 18
        /// and W is 63.75.
        /// </summary>
        public void CoronaTail(Vector3 currentPosition, Vector3 velocity, Vector3 acceleration, Color color, float size)
        {
            if (this.m_localBatchIndex < this.m_localMaxBatchSize)
            {
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                float num = (size * 1f) * 0.5f;
                num *= 8f;
                int num2 = ParticleSystem.gs_random.Next() & 0xff;
                int b = 15 - (num2 & 0x1f);
                if ((num2 + b) >= 0 && (num2 + b) <= 255)
                {
                    b += num2;
                }
                else
                {
                    b = num2 - b;
                }
                Color color2 = new Color((int) ((byte) num), (int) ((byte) num), (int) ((byte) num2), (int) ((byte) (b & 0xff)));
                ulCorner.Z = 18f;
                ulCorner.W = 63.75f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = acceleration;
                this.m_localBatch[this.m_localBatchIndex].Position = currentPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = velocity;
                this.m_localBatch[this.m_localBatchIndex].Random = color2;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 18f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 18f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 18f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits count particles at currentPosition. Each velocity is the unit direction of
        /// velocity plus half a random unit vector, so the particles leave along the path with some
        /// spread. A count of zero or less emits nothing.
        /// </summary>
        public void SmokeTail(Vector3 currentPosition, Vector3 velocity, Color color, float size, int count)
        {
            // Random start into the noise table; it also feeds the Z parity and the W factor
            // below.
            int num = ParticleSystem.gs_random.Next(0x80);
            // Normalizing needs a nonzero velocity; a zero vector has no length to divide by and
            // yields NaN components.
            Vector3 vector = Vector3.Normalize(velocity);
            while (count > 0)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                Vector3 vector2 = (this.vecArrayNoise[num & 0x7f] * 0.5f) + vector;
                num++;
                // The counter's parity alternates Z between 8 and 10 (4 × 2 or 5 × 2) from one
                // particle to the next.
                int num2 = 4 + (num & 1);
                // The W factor is 1 + num / 128. The counter is not masked here, so the first
                // particle gets a factor of 1.0..2.0 (num 64 → 1.5 → W 191.25). Later particles
                // can pass 2, and Byte4 then clamps W to 255.
                float num3 = 1f + (num * 0.0078125f);
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                // Random holds size and 4 × size as R and G, then a random byte and the value
                // derived from it as in HitPuff.
                float num4 = ((size * 0.25f) * 0.5f) * 8f;
                float num5 = ((size * 1f) * 0.5f) * 8f;
                int num6 = ParticleSystem.gs_random.Next() & 0xff;
                int b = 15 - (num6 & 0x1f);
                if ((num6 + b) >= 0 && (num6 + b) <= 255)
                {
                    b += num6;
                }
                else
                {
                    b = num6 - b;
                }
                Color color2 = new Color((int) ((byte) num4), (int) ((byte) num5), (int) ((byte) num6), (int) ((byte) (b & 0xff)));
                ulCorner.Z = num2 * 2;
                ulCorner.W = num3 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = currentPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = vector2;
                this.m_localBatch[this.m_localBatchIndex].Random = color2;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num2 * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num2 * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num2 * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                count--;
            }
        }

        /// <summary>
        /// Emits one particle with the caller's velocity and acceleration, StartColor color and
        /// EndColor transparent. Z is fixed at 14 (7 × 2) and W at 63.75 (0.5 × 127.5). Random.R
        /// and Random.G are both 4 × size, followed by the random byte pair derived as in HitPuff.
        /// </summary>
        public void SparkTail(Vector3 currentPosition, Vector3 velocity, Vector3 acceleration, Color color, float size)
        {
            if (this.m_localBatchIndex < this.m_localMaxBatchSize)
            {
                int num = 7;
                float num2 = 0.5f;
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                float num3 = (size * 1f) * 0.5f;
                num3 *= 8f;
                int num4 = ParticleSystem.gs_random.Next() & 0xff;
                int b = 15 - (num4 & 0x1f);
                if ((num4 + b) >= 0 && (num4 + b) <= 255)
                {
                    b += num4;
                }
                else
                {
                    b = num4 - b;
                }
                Color color2 = new Color((int) ((byte) num3), (int) ((byte) num3), (int) ((byte) num4), (int) ((byte) (b & 0xff)));
                ulCorner.Z = num * 2;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = acceleration;
                this.m_localBatch[this.m_localBatchIndex].Position = currentPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = velocity;
                this.m_localBatch[this.m_localBatchIndex].Random = color2;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits an OrangeRed core particle at currentPosition, then count flicker particles in
        /// color. All of them end transparent and share the random starting counter num. If the
        /// buffer is already full, the core is skipped and the loop returns at once.
        /// </summary>
        public void FlameTail(Vector3 currentPosition, Color color, float size, int count)
        {
            int num = ParticleSystem.gs_random.Next(0x80);
            if (this.m_localBatchIndex < this.m_localMaxBatchSize)
            {
                // The core's W factor 0.75 + num / 512 spans 0.75 to about 1.0 for num 0..127, so
                // W runs from 95.625 to about 127.3.
                float num2 = 0.75f + (num * 0.001953125f);
                this.m_localBatch[this.m_localBatchIndex].StartColor = Color.OrangeRed;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                // Random.R and Random.G are both 3 × size. The core has zero velocity and Z 2.
                float num3 = ((size * 0.75f) * 0.5f) * 8f;
                float num4 = ((size * 0.75f) * 0.5f) * 8f;
                Color color2 = new Color((int) ((byte) num3), (int) ((byte) num4), 0, 0);
                ulCorner.Z = 2f;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = currentPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Random = color2;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 2f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 2f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 2f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
            while (count > 0)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                // Flicker velocity is a tenth of a random unit vector, a slow drift around the
                // core position.
                Vector3 vector = this.vecArrayNoise[num & 0x7f] * 0.1f;
                num++;
                // QUAD_LRE (10) is reused as the code here, giving Z 20.
                int num5 = QUAD_LRE;
                // The W factor 0.5 + num / 256 uses the incremented counter, so num 64 gives 0.75
                // and W 95.625.
                float num6 = 0.5f + (num * 0.00390625f);
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                // Random gets 3 × size and 4 × size as R and G, then a random byte and its derived
                // partner as in HitPuff.
                float num7 = ((size * 0.75f) * 0.5f) * 8f;
                float num8 = ((size * 1f) * 0.5f) * 8f;
                int num9 = ParticleSystem.gs_random.Next() & 0xff;
                int b = 15 - (num9 & 0x1f);
                if ((num9 + b) >= 0 && (num9 + b) <= 255)
                {
                    b += num9;
                }
                else
                {
                    b = num9 - b;
                }
                Color color3 = new Color((int) ((byte) num7), (int) ((byte) num8), (int) ((byte) num9), (int) ((byte) (b & 0xff)));
                ulCorner.Z = num5 * 2;
                ulCorner.W = num6 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = currentPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = vector;
                this.m_localBatch[this.m_localBatchIndex].Random = color3;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num5 * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num5 * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num5 * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                count--;
            }
        }

        /// <summary>
        /// Emits count particles with zero velocity and acceleration, StartColor startColor and
        /// EndColor endColor, Z 0, and Random.R size and Random.G 4 × size.
        /// </summary>
        public void ExplosionCore(Vector3 position, Color startColor, Color endColor, float size, int count)
        {
            int num = ParticleSystem.gs_random.Next(0x80);
            // The offset grows by one random unit vector after each particle. The first particle
            // sits exactly at position and later ones follow a random walk with unit steps.
            Vector3 vector = Vector3.Zero;
            while (count > 0)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                // NextDouble is in [0, 1), so the W factor spans 0.2 up to 0.35 and W spans 25.5
                // up to about 44.6.
                float num2 = 0.2f + ((float) (ParticleSystem.gs_random.NextDouble() * 0.15));
                this.m_localBatch[this.m_localBatchIndex].StartColor = startColor;
                this.m_localBatch[this.m_localBatchIndex].EndColor = endColor;
                float num3 = ((size * 0.25f) * 0.5f) * 8f;
                float num4 = ((size * 1f) * 0.5f) * 8f;
                Color color1 = new Color((int) ((byte) num3), (int) ((byte) num4), 0, 0);
                ulCorner.Z = 0f;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position + vector;
                this.m_localBatch[this.m_localBatchIndex].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 0f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 0f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 0f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                count--;
                // The offset is advanced after the particle is written, which is why the first
                // particle gets none.
                vector += this.vecArrayNoise[num & 0x7f];
                num++;
            }
        }

        /// <summary>
        /// Emits count particles with zero velocity, scattered within size / 16 of position. Each
        /// has its own random W factor and Z 20.
        /// </summary>
        public void ExplosionFlames(Vector3 position, Color startColor, Color endColor, float size, int count)
        {
            int num = ParticleSystem.gs_random.Next(0x80);
            while (count > 0)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                // The offset is a unit noise vector times size / 16, so size 8 places particles
                // within half a unit of position.
                Vector3 vector = (this.vecArrayNoise[num & 0x7f] * size) * 0.0625f;
                num++;
                // The W factor is 0.2 plus up to 0.6, so W runs from 25.5 up to 102.
                float num2 = 0.2f + ((float) (ParticleSystem.gs_random.NextDouble() * 0.6000000238418579));
                this.m_localBatch[this.m_localBatchIndex].StartColor = startColor;
                this.m_localBatch[this.m_localBatchIndex].EndColor = endColor;
                float num3 = ((size * 0.25f) * 0.5f) * 8f;
                float num4 = ((size * 1f) * 0.5f) * 8f;
                // One random byte fills both Random.B and Random.A; R and G are size and 4 × size.
                byte num5 = (byte) (ParticleSystem.gs_random.Next() & 0xff);
                Color color1 = new Color((int) ((byte) num3), (int) ((byte) num4), num5, num5);
                ulCorner.Z = 20f;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position + vector;
                this.m_localBatch[this.m_localBatchIndex].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 20f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 20f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 20f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                count--;
            }
        }

        /// <summary>
        /// Emits count particles with zero velocity, placed within 0.175 × size of position, with
        /// StartColor color and EndColor transparent. Random holds 2 × size and 4 × size, then the
        /// random byte pair derived as in MuzzlePuff. Z is 6.
        /// </summary>
        public void ExplosionDenseSmoke(Vector3 position, Color color, float size, int count)
        {
            int num = ParticleSystem.gs_random.Next(0x80);
            while (count > 0)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                Vector3 vector = (this.vecArrayNoise[num & 0x7f] * size) * 0.175f;
                num++;
                // The W factor 1 + num / 128 grows with the counter. The first particle gets
                // 1.0..2.0, and the product with 127.5 passes 255 only after the counter passes
                // 128, where Byte4 clamps it.
                float num2 = 1f + (num * 0.0078125f);
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                float num3 = ((size * 0.5f) * 0.5f) * 8f;
                float num4 = ((size * 1f) * 0.5f) * 8f;
                int num5 = 0x1f + ((ParticleSystem.gs_random.Next() & 0xff) - 0x1f);
                int b = num & 0x1f;
                if ((num & 1) == 0)
                {
                    b += num5;
                }
                else
                {
                    b = num5 - b;
                }
                Color color1 = new Color((int) ((byte) num3), (int) ((byte) num4), (int) ((byte) num5), (int) ((byte) b));
                ulCorner.Z = 6f;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position + vector;
                this.m_localBatch[this.m_localBatchIndex].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 6f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 6f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 6f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                count--;
            }
        }

        /// <summary>
        /// Same as ExplosionDenseSmoke except that the scatter radius is halved to 0.0875 × size
        /// and Z is 8.
        /// </summary>
        public void ExplosionMediumSmoke(Vector3 position, Color color, float size, int count)
        {
            int num = ParticleSystem.gs_random.Next(0x80);
            while (count > 0)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                // The offset is a unit noise vector times 0.0875 × size, so size 4 stays within
                // 0.35 of position.
                Vector3 vector = (this.vecArrayNoise[num & 0x7f] * size) * 0.0875f;
                num++;
                float num2 = 1f + (num * 0.0078125f);
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                float num3 = ((size * 0.5f) * 0.5f) * 8f;
                float num4 = ((size * 1f) * 0.5f) * 8f;
                int num5 = 0x1f + ((ParticleSystem.gs_random.Next() & 0xff) - 0x1f);
                int b = num & 0x1f;
                if ((num & 1) == 0)
                {
                    b += num5;
                }
                else
                {
                    b = num5 - b;
                }
                Color color1 = new Color((int) ((byte) num3), (int) ((byte) num4), (int) ((byte) num5), (int) ((byte) b));
                ulCorner.Z = 8f;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position + vector;
                this.m_localBatch[this.m_localBatchIndex].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 8f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 8f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 8f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                count--;
            }
        }

        /// <summary>
        /// Same scatter (0.175 × size), sizing and W rule as ExplosionDenseSmoke; only Z differs,
        /// 10 here.
        /// </summary>
        public void ExplosionAccentSmoke(Vector3 position, Color color, float size, int count)
        {
            int num = ParticleSystem.gs_random.Next(0x80);
            while (count > 0)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                Vector3 vector = (this.vecArrayNoise[num & 0x7f] * size) * 0.175f;
                num++;
                float num2 = 1f + (num * 0.0078125f);
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                float num3 = ((size * 0.5f) * 0.5f) * 8f;
                float num4 = ((size * 1f) * 0.5f) * 8f;
                int num5 = 0x1f + ((ParticleSystem.gs_random.Next() & 0xff) - 0x1f);
                int b = num & 0x1f;
                if ((num & 1) == 0)
                {
                    b += num5;
                }
                else
                {
                    b = num5 - b;
                }
                Color color1 = new Color((int) ((byte) num3), (int) ((byte) num4), (int) ((byte) num5), (int) ((byte) b));
                ulCorner.Z = 10f;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position + vector;
                this.m_localBatch[this.m_localBatchIndex].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 10f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 10f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 10f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                count--;
            }
        }

        /// <summary>
        /// Emits one particle at tipPosition with zero velocity, StartColor coreColor and EndColor
        /// transparent. Random.R and Random.G are both 4 × size. Z is 2 (num 1 × 2) and W is
        /// 19.125, that is 0.15 × 127.5.
        /// </summary>
        public void EmitMine_Tip(Vector3 tipPosition, Color plasmaColor, Color coreColor, float size)
        {
            int num = 1;
            if (this.m_localBatchIndex < this.m_localMaxBatchSize)
            {
                this.m_localBatch[this.m_localBatchIndex].StartColor = coreColor;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                float num2 = (size * 0.5f) * 8f;
                float num3 = (size * 0.5f) * 8f;
                Color color1 = new Color((int) ((byte) num2), (int) ((byte) num3), 0, 0);
                ulCorner.Z = num * 2;
                ulCorner.W = 19.125f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = tipPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits count particles at emitPoint whose StartColor and EndColor are both endColor.
        /// Random is 8, 2 and two random bytes, and Z is 18.
        /// </summary>
        public void EmitBeamContactPoint(int count, Vector3 emitPoint, Vector3 emitNormal, Color startColor, Color endColor)
        {
            // Random index into the noise table, used for the acceleration term below.
            int num = ParticleSystem.gs_random.Next(0x80);
            while (count > 0)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                Vector3 position = emitPoint;
                // Speed along the normal is a random fraction of half its length, so for a unit
                // normal it lies in 0..0.5.
                Vector3 velocity = emitNormal * 0.5f * ((float) ParticleSystem.gs_random.NextDouble());
                // Acceleration is half the normal plus 0.8 of a noise vector, which bends each
                // particle away from a straight climb.
                Vector3 acceleration = emitNormal * 0.5f;
                acceleration += this.vecArrayNoise[num & 0x7f] * 0.8f;
                // The W factor is 0.5 plus up to 0.25, so W runs from 63.75 up to about 95.6.
                float num2 = 0.5f + (0.25f * ((float) ParticleSystem.gs_random.NextDouble()));
                float num3 = (float) (255.0 * ParticleSystem.gs_random.NextDouble());
                float num4 = (float) (255.0 * ParticleSystem.gs_random.NextDouble());
                Color color1 = new Color(8, 2, (int) ((byte) num3), (int) ((byte) num4));
                ulCorner.Z = 18f;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = acceleration;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = velocity;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].StartColor = endColor;
                this.m_localBatch[this.m_localBatchIndex].EndColor = endColor;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 18f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 18f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 18f;
                llCorner.W = ulCorner.W;
                // The fourth vertex copies the third instead of the first. The third is a copy of
                // the first with only Corner changed, and Corner is overwritten next, so the
                // result is the same.
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex + 2];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                count--;
            }
        }

        /// <summary>
        /// Emits count particles from emitPoint that, under constant acceleration, reach target at
        /// time T. T starts at 0.15 and grows by 0.015 per particle, while size shrinks by 2.5% per
        /// particle.
        /// </summary>
        public void EmitArcingBolt(int count, Vector3 emitPoint, Vector3 target, Vector3 pathMidPoint, Color startColor, Color endColor, float size)
        {
            float num = 0.15f;
            while (count > 0)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                // With p(t) = emitPoint + v t + a t² / 2, this acceleration and the velocity below
                // make p(T) equal target. At t = T / 2 the path is at ((emitPoint + target) / 2 +
                // pathMidPoint) / 2, halfway between the straight-line midpoint and pathMidPoint.
                // If pathMidPoint is the straight-line midpoint, the acceleration is zero.
                Vector3 vector = (2f / (num * num)) * ((emitPoint + target) - (2f * pathMidPoint));
                // a × T² and v × T do not depend on T, so every particle traces the same curve; a
                // larger T only makes it slower.
                Vector3 velocity = ((target - emitPoint) - (((vector * num) * num) / 2f)) / num;
                // Random holds 4 × size and 2 × size, computed before size shrinks for the next
                // particle.
                float num2 = (size * 0.5f) * 8f;
                float num3 = ((size * 0.5f) * 0.5f) * 8f;
                Color color1 = new Color((int) ((byte) num2), (int) ((byte) num3), 0, 0);
                ulCorner.Z = 2f;
                // W is set from the same T, so the first particle gets 0.15 × 127.5 = 19.125.
                ulCorner.W = num * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = vector;
                this.m_localBatch[this.m_localBatchIndex].Position = emitPoint;
                this.m_localBatch[this.m_localBatchIndex].Velocity = velocity;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].StartColor = startColor;
                this.m_localBatch[this.m_localBatchIndex].EndColor = endColor;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = 2f;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = 2f;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = 2f;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex + 2];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                count--;
                // For example, the third particle uses T 0.18 and 0.975² ≈ 0.95 of the starting
                // size.
                num += 0.015f;
                size *= 0.975f;
            }
        }

        /// <summary>
        /// Emits count stretched quads. The first two vertices sit at beamStart and the last two at
        /// beamEnd, so each particle spans the whole beam. Each gets StartColor startColor and
        /// EndColor endColor, Z 0, Random 2, 2, 0, 0 and zero velocity.
        /// </summary>
        public void EmitBeam(int count, Vector3 beamStart, Vector3 beamEnd, Color startColor, Color endColor)
        {
            int num = 0;
            while (count > 0)
            {
                Vector3 currentPosition = beamStart;
                Vector3 lastPosition = beamEnd;
                // The W factor is 0.05 plus up to 0.25, so W runs from about 6.4 up to 38.25. It
                // is drawn before the capacity check, so a full buffer still consumes one random
                // value.
                float num2 = 0.05f + (((float) ParticleSystem.gs_random.NextDouble()) * 0.25f);
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                Color color = new Color(2, 2, 0, 0);
                ulCorner.Z = num * 2;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = currentPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Random = color;
                this.m_localBatch[this.m_localBatchIndex].StartColor = startColor;
                this.m_localBatch[this.m_localBatchIndex].EndColor = endColor;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                // Vertex 2 is filled field by field instead of copied, because its Position
                // differs. Vertex 3 then copies vertex 2, so both end vertices lie at beamEnd.
                this.m_localBatch[this.m_localBatchIndex + 2].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex + 2].Position = lastPosition;
                this.m_localBatch[this.m_localBatchIndex + 2].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex + 2].Random = color;
                this.m_localBatch[this.m_localBatchIndex + 2].StartColor = startColor;
                this.m_localBatch[this.m_localBatchIndex + 2].EndColor = endColor;
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex + 2];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                count--;
            }
        }

        /// <summary>
        /// Emits ten particles (QUAD_LRE used as a count) spaced 0.05 apart along the beam. They
        /// start at the point dt / 0.25 of the way from beamStart, so dt 0.125 starts halfway.
        /// </summary>
        public void EmitBeamPulse(float dt, Vector3 beamStart, Vector3 beamEnd, Color startColor, Color endColor)
        {
            // num is the code that sets Z, 1 or 2 per particle below.
            int num = 1;
            // 0.25 is both the time span used for the velocities and the W factor, giving W
            // 31.875.
            float num2 = 0.25f;
            Vector3 vector2 = beamEnd - beamStart;
            // The step between particles is 0.05 along the beam direction. Normalizing needs
            // beamEnd to differ from beamStart.
            Vector3 vector = (Vector3.Normalize(vector2) * 0.05f) * 1f;
            Vector3 lastPosition = beamStart + ((dt / num2) * vector2);
            for (int i = 0; i < QUAD_LRE; i++)
            {
                // num5 = 1.05 − |5 − i| / 5 peaks at 1.05 for i = 5 and falls to 0.05 at i = 0 and
                // 0.25 at i = 9. Random.R and Random.G are 4 × num5 truncated, so 4 at the centre
                // and 0 at i = 0.
                float num5 = 1.05f - (Math.Abs(5 - i) / 5f);
                // Particles 4 and 8 get code 2 (Z 4) and endColor. The rest get code 1 (Z 2) and
                // startColor, with StartColor and EndColor equal in both cases.
                if ((i != 4) && (i != 8))
                {
                    num = 1;
                }
                else
                {
                    num = 2;
                }
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                float num6 = (num5 * 0.5f) * 8f;
                float num7 = (num5 * 0.5f) * 8f;
                float num8 = (float) (255.0 * ParticleSystem.gs_random.NextDouble());
                float num9 = (float) (255.0 * ParticleSystem.gs_random.NextDouble());
                Color color = new Color((int) ((byte) num6), (int) ((byte) num7), (int) ((byte) num8), (int) ((byte) num9));
                ulCorner.Z = num * 2;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = lastPosition;
                // Velocity is the remaining distance to beamEnd divided by 0.25, so at constant
                // velocity each particle arrives at beamEnd at t = 0.25 wherever it starts.
                this.m_localBatch[this.m_localBatchIndex].Velocity = (beamEnd - lastPosition) / num2;
                this.m_localBatch[this.m_localBatchIndex].Random = color;
                if (num == 2)
                {
                    this.m_localBatch[this.m_localBatchIndex].StartColor = endColor;
                    this.m_localBatch[this.m_localBatchIndex].EndColor = endColor;
                }
                else
                {
                    this.m_localBatch[this.m_localBatchIndex].StartColor = startColor;
                    this.m_localBatch[this.m_localBatchIndex].EndColor = startColor;
                }
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                // Each following particle starts one step further along, after the current one is
                // written.
                lastPosition += vector;
            }
        }

        /// <summary>
        /// Emits sixteen particles from burstPosition with random velocities of at most 0.5 per
        /// axis. The particles are grouped by i &amp; 3 into four kinds. All have EndColor alpha 0,
        /// zero acceleration, Z 6 and W 82.875 (0.65 × 127.5).
        /// </summary>
        public void EmitMineBurst(Vector3 burstPosition, Color startColor)
        {
            int num = 3;
            float num2 = 0.65f;
            for (int i = 0; i < 0x10; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                // num4 in 0.5..1.5 becomes Random.R (× 4, so 2..5 after truncation). num5 is num4
                // plus up to 2.5 and becomes Random.G (× 4). Before the switch num5 is never below
                // num4.
                float num4 = 0.5f + ((float) ParticleSystem.gs_random.NextDouble());
                float num5 = num4 + (2.5f * ((float) ParticleSystem.gs_random.NextDouble()));
                float num6 = ((float) ParticleSystem.gs_random.NextDouble()) - 0.5f;
                float num7 = ((float) ParticleSystem.gs_random.NextDouble()) - 0.5f;
                float num8 = ((float) ParticleSystem.gs_random.NextDouble()) - 0.5f;
                Vector3 vector2 = burstPosition;
                vector2.X += num6 * 0.5f;
                vector2.Y += num7 * 0.5f;
                vector2.Z += num8 * 0.5f;
                // Kind 0: faint white, half velocity and half num5. Kinds 1 and 2: startColor with
                // values unchanged. Kind 3: dark gray, double velocity and double num5. Each run
                // of four particles therefore holds one of kind 0, two plain and one of kind 3.
                switch ((i & 3))
                {
                    case 0:
                        this.m_localBatch[this.m_localBatchIndex].StartColor = Color.FromNonPremultiplied(0xff, 0xff, 0xff, 0x40);
                        num6 *= 0.5f;
                        num7 *= 0.5f;
                        num8 *= 0.5f;
                        num5 *= 0.5f;
                        break;

                    case 1:
                    case 2:
                        this.m_localBatch[this.m_localBatchIndex].StartColor = startColor;
                        break;

                    case 3:
                        num6 *= 2f;
                        num7 *= 2f;
                        num8 *= 2f;
                        num5 *= 2f;
                        this.m_localBatch[this.m_localBatchIndex].StartColor = Color.FromNonPremultiplied(0x40, 0x40, 0x40, 0x40);
                        break;
                }
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.FromNonPremultiplied(0x80, 0x80, 0x80, 0);
                float num9 = (num4 * 0.5f) * 8f;
                float num10 = (num5 * 0.5f) * 8f;
                float num11 = (float) (255.0 * ParticleSystem.gs_random.NextDouble());
                float num12 = (float) (255.0 * ParticleSystem.gs_random.NextDouble());
                // Random.B and Random.A are independent random bytes.
                Color color1 = new Color((int) ((byte) num9), (int) ((byte) num10), (int) ((byte) num11), (int) ((byte) num12));
                ulCorner.Z = num * 2;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = burstPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = new Vector3(num6, num7, num8);
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits one particle at burstPosition moving with velocity and accelerating at −0.1 ×
        /// velocity. StartColor is pale yellow and EndColor is translucent red. Z is 6.
        /// </summary>
        public void ShootingStar(Vector3 burstPosition, Vector3 velocity)
        {
            int num = 3;
            // W is 2.65 × 127.5 = 337.875, which Byte4 clamps to 255.
            float num2 = 2.65f;
            for (int i = 0; i < 1; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                // Random.R is 4 × (2.5..3.5), which truncates to 10..13 and reaches 14 only on a
                // draw of exactly 1. Random.G is 4 × (1..2.5), which truncates to 4..9 and reaches
                // 10 only on a draw of exactly 1.
                float num4 = 2.5f + ((float) ParticleSystem.gs_random.NextDouble());
                float num5 = 1f + (1.5f * ((float) ParticleSystem.gs_random.NextDouble()));
                float x = velocity.X;
                float y = velocity.Y;
                float z = velocity.Z;
                this.m_localBatch[this.m_localBatchIndex].StartColor = Color.FromNonPremultiplied(0xff, 0xff, 0x80, 0xff);
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.FromNonPremultiplied(0xff, 0, 0, 0xb2);
                float num9 = (num4 * 0.5f) * 8f;
                float num10 = (num5 * 0.5f) * 8f;
                float num11 = (float) (255.0 * ParticleSystem.gs_random.NextDouble());
                float num12 = (float) (255.0 * ParticleSystem.gs_random.NextDouble());
                Color color = new Color((int) ((byte) num9), (int) ((byte) num10), (int) ((byte) num11), (int) ((byte) num12));
                ulCorner.Z = num * 2;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = velocity * -0.1f;
                this.m_localBatch[this.m_localBatchIndex].Position = burstPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = new Vector3(x, y, z);
                this.m_localBatch[this.m_localBatchIndex].Random = color;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits five particles sharing vel, each placed vel × 0.005 further behind the previous
        /// one and at 0.7 times its scale, forming a tapering streak. StartColor and EndColor are
        /// both color. Random.B and Random.A are 1, Z is 2, and W is life × 127.5, so a life of 2
        /// fills the byte.
        /// </summary>
        public void PistolBolt(Vector3 startPosition, Vector3 vel, Color color, float life)
        {
            int num = 1;
            float num2 = life;
            float num3 = 1f;
            Vector3 position = startPosition;
            for (int i = 0; i < 5; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = color;
                // Random.R and Random.G are 4 × scale truncated, which across the five particles
                // gives 4, 2, 1, 1 and 0.
                float num5 = (num3 * 0.5f) * 8f;
                float num6 = (num3 * 0.5f) * 8f;
                Color color1 = new Color((int) ((byte) num5), (int) ((byte) num6), 1, 1);
                ulCorner.Z = num * 2;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = vel;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                // Scale and position advance after the four vertices are written, so the first
                // particle is at full scale at startPosition.
                num3 *= 0.7f;
                position -= vel * 0.005f;
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits two particles at hitPosition with zero velocity and EndColor transparent. The
        /// first has alpha 128 and Random R and G 4. The second has alpha 64 and twice the scale,
        /// with R and G 8. W is 1.5 × 127.5 = 191.25 and Z is 2.
        /// </summary>
        public void BoltHit(Vector3 hitPosition, Color color)
        {
            // color is a struct parameter, so setting its alpha here and below changes only this
            // local copy.
            color.A = 0x80;
            int num = 1;
            float num2 = 1f;
            float num3 = 1.5f;
            for (int i = 0; i < 2; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                float num5 = (num2 * 0.5f) * 8f;
                float num6 = (num2 * 0.5f) * 8f;
                Color color1 = new Color((int) ((byte) num5), (int) ((byte) num6), 1, 1);
                ulCorner.Z = num * 2;
                ulCorner.W = num3 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = hitPosition;
                this.m_localBatch[this.m_localBatchIndex].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                // Doubles the scale and drops the alpha for the second particle only; the loop
                // runs twice.
                num2 *= 2f;
                color.A = 0x40;
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits ten particles (QUAD_LRE used as a count) trailing back from startPosition in steps
        /// of vel / 320. All move with vel and keep color as both StartColor and EndColor. W is
        /// life × 127.5.
        /// </summary>
        public void RifleBolt(Vector3 startPosition, Vector3 vel, Color color, float life)
        {
            int num = 0;
            float num2 = life;
            float num3 = 1f;
            Vector3 position = startPosition;
            for (int i = 0; i < QUAD_LRE; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = color;
                float num5 = (num3 * 0.5f) * 8f;
                float num6 = (num3 * 0.5f) * 8f;
                float num7 = 1f;
                float num8 = 1f;
                // The head particle differs. Its green channel is forced to 0x7d in both colors, Z
                // is 0, and Random is 5, 5, 0 and a random 200..254.
                if (i == 0)
                {
                    this.m_localBatch[this.m_localBatchIndex].StartColor.G = 0x7d;
                    this.m_localBatch[this.m_localBatchIndex].EndColor.G = 0x7d;
                    num = 0;
                    num5 = 5f;
                    num6 = 5f;
                    num7 = 0f;
                    num8 = 200f + (55f * ((float) ParticleSystem.gs_random.NextDouble()));
                }
                else
                {
                    // Tail particles use Z 2 and Random B and A 1. R and G are 4 × 0.95^i
                    // truncated: 3 for i 1 through 5 and 2 for i 6 through 9.
                    num = 1;
                }
                Color color1 = new Color((int) ((byte) num5), (int) ((byte) num6), (int) ((byte) num7), (int) ((byte) num8));
                ulCorner.Z = num * 2;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = vel;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                num3 *= 0.95f;
                // Each following particle sits vel / 320 further back along the direction of
                // travel.
                position -= vel * 0.003125f;
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Emits a single particle at startPosition moving with vel and holding color as both
        /// StartColor and EndColor. Random.R and Random.G are 4 × 0.75 = 3, B and A are 1, Z is 2,
        /// and W is life × 127.5.
        /// </summary>
        public void MachineGunBolt(Vector3 startPosition, Vector3 vel, Color color, float life)
        {
            int num = 1;
            float num2 = life;
            float num3 = 0.75f;
            Vector3 position = startPosition;
            for (int i = 0; i < 1; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = color;
                float num5 = (num3 * 0.5f) * 8f;
                float num6 = (num3 * 0.5f) * 8f;
                Color color1 = new Color((int) ((byte) num5), (int) ((byte) num6), 1, 1);
                ulCorner.Z = num * 2;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = vel;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Builds the same five-particle streak as PistolBolt but with a starting scale of 3.
        /// Random.R and Random.G run 12, 8, 5, 4 and 2 across the five particles.
        /// </summary>
        public void RocketBolt(Vector3 startPosition, Vector3 vel, Color color, float life)
        {
            int num = 1;
            float num2 = life;
            float num3 = 3f;
            Vector3 position = startPosition;
            for (int i = 0; i < 5; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = color;
                float num5 = (num3 * 0.5f) * 8f;
                float num6 = (num3 * 0.5f) * 8f;
                Color color1 = new Color((int) ((byte) num5), (int) ((byte) num6), 1, 1);
                ulCorner.Z = num * 2;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = vel;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                num3 *= 0.7f;
                position -= vel * 0.005f;
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Lays two passes of particles along the segment from lastPos to currentPos, one per 1/180
        /// step of dt. For example, dt 0.02 steps through 0.02, 0.0144, 0.0089 and 0.0033, giving
        /// four particles per pass. If the buffer fills during the first pass, the method returns
        /// before the second pass.
        /// </summary>
        public void RocketTale(Vector3 currentPos, Vector3 lastPos, float dt)
        {
            int num = 3;
            // Guards the dt / num2 division below and keeps both loops from running when dt is not
            // positive.
            if (dt <= 0f)
            {
                return;
            }
            float num2 = dt;
            // Unit direction from currentPos back toward lastPos; the two positions must differ
            // for the normalize.
            Vector3 velocity = Vector3.Normalize(lastPos - currentPos);
            while (dt > 0f)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                // dt / num2 falls from 1 toward 0, so the first particle sits at lastPos and later
                // ones move toward currentPos.
                Vector3 position = Vector3.Lerp(currentPos, lastPos, dt / num2);
                // Velocity is a quarter of the backward direction plus a random unit vector from
                // the first 64 table entries. The acceleration of −0.5 × velocity opposes it.
                Vector3 vector = (velocity + this.vecArrayNoise[ParticleSystem.gs_random.Next(0x40) & 0x3f]) * 0.25f;
                Vector3 acceleration = -vector * 0.5f;
                this.m_localBatch[this.m_localBatchIndex].StartColor = this.colorArrayNoise[ParticleSystem.gs_random.Next() & 0x1f];
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.Transparent;
                // Random.R is 2 and Random.G is 4 × (1..2), which truncates to 4..7.
                float num4 = (float) ((1.0 + ParticleSystem.gs_random.NextDouble()) * 0.5) * 8f;
                float num5 = (float) ParticleSystem.gs_random.NextDouble();
                float num6 = (float) ParticleSystem.gs_random.NextDouble();
                Color color = new Color(2, (int) ((byte) num4), (int) ((byte) num5), (int) ((byte) num6));
                ulCorner.Z = num * 2;
                // The W factor is 1 plus up to 1, so W runs from 127.5 up to 255. Z is 6.
                ulCorner.W = (1f + ((float) ParticleSystem.gs_random.NextDouble())) * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = acceleration;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = vector;
                this.m_localBatch[this.m_localBatchIndex].Random = color;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                dt -= 0.0055555557f;
            }
            // The second pass restarts from the saved dt and covers the same positions. It uses
            // raw unit noise velocities with the same −0.5 opposing acceleration, Random.R 4 and
            // Random.G 4..11, and trailColor as EndColor.
            dt = num2;
            while (dt > 0f)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                Vector3 vector5 = Vector3.Lerp(currentPos, lastPos, dt / num2);
                Vector3 vector6 = this.vecArrayNoise[ParticleSystem.gs_random.Next(0x40) & 0x3f];
                Vector3 vector7 = -vector6 * 0.5f;
                this.m_localBatch[this.m_localBatchIndex].StartColor = this.colorArrayNoise[ParticleSystem.gs_random.Next() & 0x1f];
                this.m_localBatch[this.m_localBatchIndex].EndColor = this.trailColor;
                float num7 = (float) ((1.0 + (2.0 * ParticleSystem.gs_random.NextDouble())) * 0.5) * 8f;
                float num8 = (float) ParticleSystem.gs_random.NextDouble();
                float num9 = (float) ParticleSystem.gs_random.NextDouble();
                Color color2 = new Color(4, (int) ((byte) num7), (int) ((byte) num8), (int) ((byte) num9));
                ulCorner.Z = num * 2;
                ulCorner.W = (1f + ((float) ParticleSystem.gs_random.NextDouble())) * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = vector7;
                this.m_localBatch[this.m_localBatchIndex].Position = vector5;
                this.m_localBatch[this.m_localBatchIndex].Velocity = vector6;
                this.m_localBatch[this.m_localBatchIndex].Random = color2;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
                dt -= 0.0055555557f;
            }
        }

        public void BulletHit(Vector3 position, Vector3 normal, Color color, float size)
        {
            // num serves as both the loop count and the Z code: 1 for the flash (Z 2) and, later,
            // 4 for the sparks (Z 8).
            int num = 1;
            // Every particle in this method uses W 63.75, that is 0.5 × 127.5.
            float num2 = 63.75f;
            Vector3 zero = normal;
            Vector3 velocity = Vector3.Zero;
            Color transparent = color;
            // The flash's EndColor keeps a quarter of the input alpha, as in MuzzleFlash. Its
            // Random is 4 × size and size.
            transparent.A = (byte) (color.A >> 2);
            for (int i = 0; i < num; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = transparent;
                float num4 = (size * 0.5f) * 8f;
                float num5 = ((size * 0.25f) * 0.5f) * 8f;
                Color color1 = new Color((int) ((byte) num4), (int) ((byte) num5), 0, 0);
                ulCorner.Z = num * 2;
                ulCorner.W = num2;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
            // Four sparks follow, each with StartColor color, EndColor transparent and Random 4,
            // 1, 1, 1.
            num = 4;
            transparent = Color.Transparent;
            for (int j = 0; j < num; j++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    return;
                }
                float num7 = ((float) ParticleSystem.gs_random.NextDouble()) - 0.5f;
                float num8 = ((float) ParticleSystem.gs_random.NextDouble()) - 0.5f;
                float num9 = ((float) ParticleSystem.gs_random.NextDouble()) - 0.5f;
                // Spark velocity is normal plus a random offset of at most 0.25 per axis. The
                // acceleration of −0.25 × the raw offsets (in −0.5..0.5) points against that
                // offset.
                velocity.X = zero.X + (num7 * 0.5f);
                velocity.Y = zero.Y + (num8 * 0.5f);
                velocity.Z = zero.Z + (num9 * 0.5f);
                this.m_localBatch[this.m_localBatchIndex].StartColor = color;
                this.m_localBatch[this.m_localBatchIndex].EndColor = transparent;
                Color color2 = new Color(4, 1, 1, 1);
                ulCorner.Z = num * 2;
                ulCorner.W = num2;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = new Vector3(num7, num8, num9) * -0.25f;
                this.m_localBatch[this.m_localBatchIndex].Position = position;
                this.m_localBatch[this.m_localBatchIndex].Velocity = velocity;
                this.m_localBatch[this.m_localBatchIndex].Random = color2;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
            // Reached only when the flash and all four sparks fit; the puff is then launched along
            // normal.
            this.EmitPuff(position, normal);
        }

        /// <summary>
        /// Emits eight particles from burstPosition with random velocities of at most 0.5 per axis
        /// plus half of velocity. Each has EndColor alpha 0 and W 82.875. The particles are grouped
        /// by i &amp; 3 like EmitMineBurst, but here each kind also sets its own Z.
        /// </summary>
        public void EmitPuff(Vector3 burstPosition, Vector3 velocity)
        {
            int num = 3;
            float num2 = 0.65f;
            for (int i = 0; i < 8; i++)
            {
                if (this.m_localBatchIndex >= this.m_localMaxBatchSize)
                {
                    break;
                }
                // num4 in 0.25..1.25 sets Random.R (× 4, so 1..4 after truncation). num5 is num4
                // plus up to 1.25, sets Random.G, and is then scaled by the kind.
                float num4 = 0.25f + ((float) ParticleSystem.gs_random.NextDouble());
                float num5 = num4 + (1.25f * ((float) ParticleSystem.gs_random.NextDouble()));
                float num6 = ((float) ParticleSystem.gs_random.NextDouble()) - 0.5f;
                float num7 = ((float) ParticleSystem.gs_random.NextDouble()) - 0.5f;
                float num8 = ((float) ParticleSystem.gs_random.NextDouble()) - 0.5f;
                Vector3 vector2 = burstPosition;
                vector2.X += num6 * 0.5f;
                vector2.Y += num7 * 0.5f;
                vector2.Z += num8 * 0.5f;
                // Kind 0: light gray, half velocity and half num5, Z 10. Kinds 1 and 2: mid gray,
                // Z 6. Kind 3: dark gray, double velocity and double num5, Z 10.
                switch ((i & 3))
                {
                    case 0:
                        this.m_localBatch[this.m_localBatchIndex].StartColor = Color.FromNonPremultiplied(0xf5, 0xf5, 0xf5, 0x80);
                        num6 *= 0.5f;
                        num7 *= 0.5f;
                        num8 *= 0.5f;
                        num5 *= 0.5f;
                        num = 5;
                        break;

                    case 1:
                    case 2:
                        this.m_localBatch[this.m_localBatchIndex].StartColor = Color.FromNonPremultiplied(150, 150, 150, 0x80);
                        num = 3;
                        break;

                    case 3:
                        num6 *= 2f;
                        num7 *= 2f;
                        num8 *= 2f;
                        num5 *= 2f;
                        this.m_localBatch[this.m_localBatchIndex].StartColor = Color.FromNonPremultiplied(0x40, 0x40, 0x40, 0x80);
                        num = 5;
                        break;
                }
                this.m_localBatch[this.m_localBatchIndex].EndColor = Color.FromNonPremultiplied(0x80, 0x80, 0x80, 0);
                float num9 = (num4 * 0.5f) * 8f;
                float num10 = (num5 * 0.5f) * 8f;
                float num11 = (float) (255.0 * ParticleSystem.gs_random.NextDouble());
                float num12 = (float) (255.0 * ParticleSystem.gs_random.NextDouble());
                Color color1 = new Color((int) ((byte) num9), (int) ((byte) num10), (int) ((byte) num11), (int) ((byte) num12));
                ulCorner.Z = num * 2;
                ulCorner.W = num2 * 127.5f;
                this.m_localBatch[this.m_localBatchIndex].Acceleration = Vector3.Zero;
                this.m_localBatch[this.m_localBatchIndex].Position = burstPosition;
                // The caller's velocity is halved before it is added, so a unit normal from
                // BulletHit contributes 0.5 along itself.
                this.m_localBatch[this.m_localBatchIndex].Velocity = new Vector3(num6, num7, num8) + (velocity * 0.5f);
                this.m_localBatch[this.m_localBatchIndex].Random = color1;
                this.m_localBatch[this.m_localBatchIndex].Corner = new Byte4(ulCorner);
                urCorner.Z = num * 2;
                urCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 1] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 1].Corner = new Byte4(urCorner);
                lrCorner.Z = num * 2;
                lrCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 2] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 2].Corner = new Byte4(lrCorner);
                llCorner.Z = num * 2;
                llCorner.W = ulCorner.W;
                this.m_localBatch[this.m_localBatchIndex + 3] = this.m_localBatch[this.m_localBatchIndex];
                this.m_localBatch[this.m_localBatchIndex + 3].Corner = new Byte4(llCorner);
                this.m_localBatchIndex += 4;
            }
        }

        /// <summary>
        /// Hands the buffer and the particle count, index / 4, to target.AddParticles and then
        /// rewinds. With nothing queued, it neither calls target nor resets. The same array
        /// instance is passed on every call and Flush does not clear it, so later emissions
        /// overwrite the entries that were passed.
        /// </summary>
        public void QueueAndFlush(ParticleSystem target)
        {
            if (this.m_localBatchIndex > 0)
            {
                target.AddParticles(this.m_localBatch, this.m_localBatchIndex / 4);
                this.Flush();
            }
        }
    }
}
