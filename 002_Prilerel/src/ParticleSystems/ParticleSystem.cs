using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.ParticleSystems
{
    /// <summary>
    /// Particles live in one circular array split into four queues by index: active
    /// [firstActiveParticle, firstNewParticle) and new [firstNewParticle, firstFreeParticle) are
    /// drawn, free [firstFreeParticle, firstRetiredParticle) may be reused, and retired
    /// [firstRetiredParticle, firstActiveParticle) waits until the GPU is done with them.
    /// </summary>
    public class ParticleSystem
    {
        public float m_lifetime;
        public int m_maxParticleCount;

        public static Random gs_random = new Random();
        
        Texture2D myTexture;
        int numImages;
        Effect myEffect;
        EffectParameter matrixParam;
        EffectParameter currentTimeParam;
        EffectParameter invViewportScaleParam;
        ParticleVertex[] particleVertexArray;
        DynamicVertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;
        /// <summary>
        /// Each index counts particles, not vertices; vertex position is index * 4, and each index
        /// wraps to 0 at m_maxParticleCount.
        /// </summary>
        int firstActiveParticle;
        int firstNewParticle;
        int firstFreeParticle;
        int firstRetiredParticle;
        float currentTime;
        int drawCounter;
        private GraphicsDevice device;
       
        /// <summary>
        /// Premultiplied alpha: the source adds at full weight and the destination is scaled by one
        /// minus source alpha, for both colour and alpha.
        /// </summary>
        public static BlendState BlendParticles = new BlendState()
        {
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.InverseSourceAlpha,
            ColorBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.One,
            AlphaDestinationBlend = Blend.InverseSourceAlpha,
            AlphaBlendFunction = BlendFunction.Add
        };
 
        public ParticleSystem(GraphicsDevice graphics)
        {
            device = graphics;
        }

        private int m_drawingParticleCount;

        public void LoadContentForInstance(Texture2D spriteSheet, Effect effect, int spriteCount, float lifetime, int maxParticleCount)
        {
            m_lifetime = lifetime;
            m_maxParticleCount = maxParticleCount;
            // If we have several particle systems, the content manager will return
            // a single shared effect instance to them all. But we want to preconfigure
            // the effect with parameters that are specific to this particular
            // particle system. By cloning the effect, we prevent one particle system
            // from stomping over the parameter settings of another.
            numImages = spriteCount;
            myTexture = spriteSheet;
            
            // Called once per instance; the clone must exist before any parameter is set, or the
            // shared effect would carry this system's settings.
            myEffect = effect.Clone();
            myEffect.CurrentTechnique = myEffect.Techniques["Particles"];
            EffectParameterCollection parameters = myEffect.Parameters;
            matrixParam = parameters["xWorldViewProjection"];
            currentTimeParam = parameters["CurrentTime"];
            invViewportScaleParam = parameters["ViewportScale"];
            parameters["Duration"].SetValue(m_lifetime);
            // Passed as twice the sprite count, so the shader sees a doubled sheet width, e.g. 4
            // sprites gives 8.
            parameters["SpritesWide2"].SetValue(spriteCount * 2);
            parameters["Texture"].SetValue(myTexture);


            // Create a dynamic vertex buffer.
            particleVertexArray = new ParticleVertex[m_maxParticleCount * 4];
            vertexBuffer = new DynamicVertexBuffer(
                device, ParticleVertex.VertexDeclaration, m_maxParticleCount * 4, BufferUsage.WriteOnly);

            // Create and populate the index buffer.
            ushort[] indices = new ushort[m_maxParticleCount * 6];

            for (int i = 0; i < m_maxParticleCount; i++)
            {
                // Two triangles per quad, (0,1,2) and (0,2,3), sharing the diagonal 0-2; particle
                // 2 uses vertices 8..11 and indices 12..17.
                indices[i * 6 + 0] = (ushort)(i * 4 + 0);
                indices[i * 6 + 1] = (ushort)(i * 4 + 1);
                indices[i * 6 + 2] = (ushort)(i * 4 + 2);

                indices[i * 6 + 3] = (ushort)(i * 4 + 0);
                indices[i * 6 + 4] = (ushort)(i * 4 + 2);
                indices[i * 6 + 5] = (ushort)(i * 4 + 3);
            }

            indexBuffer =
                new IndexBuffer(device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);

            indexBuffer.SetData(indices);
        }

        /// <summary>
        /// Unloads the effect and vertex/index buffers
        /// </summary>
        public void UnloadContent()
        {
            // Set objects that reference this to null
            myEffect = null;

            if (vertexBuffer != null)
            {
                vertexBuffer.Dispose();
                vertexBuffer = null;
            }

            if (indexBuffer != null)
            {
                indexBuffer.Dispose();
                indexBuffer = null;
            }
        }
        
        /// <summary>
        /// Updates
        /// </summary>
        void Update(float dt)
        {
            // Retiring compares ages against currentTime, so the time must advance first.
            currentTime += dt;

            // Retiring moves particles into the retired queue before freeing runs, so a particle
            // retired this frame waits at least three draw counts before it can be freed.
            RetireActiveParticles();
            FreeRetiredParticles();

            // If we let our timer go on increasing for ever, it would eventually
            // run out of floating point precision, at which point the particles
            // would render incorrectly. An easy way to prevent this is to notice
            // that the time value doesn't matter when no particles are being drawn,
            // so we can reset it back to zero any time the active queue is empty.

            if (firstActiveParticle == firstFreeParticle)
                currentTime = 0;

            // With no retired particles left, no stored draw count is still compared, so the
            // counter can restart.
            if (firstRetiredParticle == firstActiveParticle)
                drawCounter = 0;
        }        

        /// <summary>
        /// Empties all particle queues and resets the timers.
        /// </summary>
        void ResetParticles()
        {
            lock (this)
            {
                currentTime = 0;
                firstActiveParticle = 0;
                firstFreeParticle = 0;
                firstRetiredParticle = 0;
                firstNewParticle = 0;
                drawCounter = 0;
            }
        }

        /// <summary>
        /// Helper for updating the list of active particles.
        /// </summary>
        void RetireActiveParticles()
        {
            float particleDuration = m_lifetime;
            while (firstActiveParticle != firstNewParticle)
            {
                // Is this particle old enough to retire?
                // We multiply the active particle index by four, because each
                // particle consists of a quad that is made up of four vertices.
                float particleAge = currentTime - particleVertexArray[firstActiveParticle * 4].Time;

                if (particleAge < particleDuration)
                    break;

                // Remember the time at which we retired this particle.
                particleVertexArray[firstActiveParticle * 4].Time = drawCounter;

                // Move the particle from the active to the retired queue.
                firstActiveParticle++;

                if (firstActiveParticle >= m_maxParticleCount)
                    firstActiveParticle = 0;
            }
        }


        /// <summary>
        /// Helper for checking when active particles have finished drawing,
        /// and can be reused for new particles.
        /// </summary>
        void FreeRetiredParticles()
        {
            while (firstRetiredParticle != firstActiveParticle)
            {
                // Has this particle been unused long enough that
                // the GPU is sure to be finished with it?
                // We multiply the active particle index by four, because each
                // particle consists of a quad that is made up of four vertices.
                int age = drawCounter - (int)particleVertexArray[firstRetiredParticle * 4].Time;

                // The GPU is never supposed to get more than 2 frames behind the CPU.
                // We add 1 to that, just to be safe in case of buggy drivers that
                // might bend the rules and let the GPU get further behind.
                if (age < 3)
                    break;

                // Move the particle from the retired to the free queue.
                firstRetiredParticle++;

                if (firstRetiredParticle >= m_maxParticleCount)
                    firstRetiredParticle = 0;
            }
        }

        /// <summary>
        /// start and end are inclusive particle indices; start &gt; end means the range wraps past
        /// the end of the array.
        /// </summary>
        private void ClearRange(int start, int end)
        {
            int beginIndex, endIndex;
            // Byte size of one ParticleVertex; it must match the vertex declaration or the offsets
            // go wrong.
            int stride = 56;
            lock (this)
            {
                if (start > end)
                {
                    beginIndex = start * 4;
                    endIndex = (end + 1) * 4;
                    // The wrapped branch clears particles 0..end and start..last.
                    for (int i = 0; i < endIndex; i++)
                    {
                        particleVertexArray[i].StartColor = Color.Transparent;
                        particleVertexArray[i].EndColor = Color.Transparent;
                    }

                    endIndex = particleVertexArray.Length;
                    for (int i = beginIndex; i < endIndex; i++)
                    {
                        particleVertexArray[i].StartColor = Color.Transparent;
                        particleVertexArray[i].EndColor = Color.Transparent;
                    }
                    vertexBuffer.SetData(0, particleVertexArray, 0, endIndex, stride, SetDataOptions.Discard);
                    vertexBuffer.SetData(beginIndex * stride, particleVertexArray, beginIndex, endIndex - beginIndex, stride, SetDataOptions.Discard);
                  
                }
                else 
                {
                    beginIndex = start * 4;
                    endIndex = (end + 1) * 4;
                   
                    for (int i = beginIndex; i < endIndex; i++)
                    {
                        particleVertexArray[i].StartColor = Color.Transparent;
                        particleVertexArray[i].EndColor = Color.Transparent;
                    }
                    vertexBuffer.SetData(beginIndex * stride, particleVertexArray, beginIndex, endIndex - beginIndex, stride, SetDataOptions.Discard);
                   
                }
            
            }
        
        }

        /// <summary>
        /// Draws the particle system.
        /// </summary>
        public void Draw(float dt, Matrix view, Matrix projection)
        {
            if (vertexBuffer == null)
            {
                return;
            }
            matrixParam.SetValue(view * projection);

            /// Restart the effect timer if there are no particles being shown right now.
            /// Otherwise, the time offset will continue to increase and eventually lose precision.
            /// This makes sure any particle that starts getting drawn is the first one to be drawn
            /// and the precision is preserved.
            lock (this)
            {
                // Queue updates and the upload both run under the same lock as AddParticles, so a
                // batch is never half visible.
                Update(dt);
                
                //If the content is lost, re-set it
                if (vertexBuffer.IsContentLost)
                {
                    // After a device reset the buffer is emptied, so the whole array is written
                    // back.
                    vertexBuffer.SetData(particleVertexArray);
                }

                if (firstNewParticle != firstFreeParticle)
                {
                    WriteUnflushedParticlesToVertexBuffer();
                }

                if (firstActiveParticle != firstFreeParticle)
                {
                    // Set the particle vertex and index buffer.
                    device.BlendState = BlendParticles;
                    device.DepthStencilState = DepthStencilState.DepthRead;
                    // The shader scales by half the inverse aspect ratio; Y is negated, e.g. 16:9
                    // gives (0.28125, -0.5).
                    invViewportScaleParam.SetValue(new Vector2(0.5f / device.Viewport.AspectRatio, -0.5f));
                    currentTimeParam.SetValue(currentTime);
                    device.SetVertexBuffer(vertexBuffer);
                    device.Indices = indexBuffer;

                    foreach (EffectPass pass in myEffect.CurrentTechnique.Passes)
                    {
                        pass.Apply();

                        // Equal bounds mean empty, which is excluded above, so "not less than"
                        // means the live range wraps and needs two draw calls.
                        if (firstActiveParticle < firstFreeParticle)
                        {
                            m_drawingParticleCount = firstFreeParticle - firstActiveParticle;
                            device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                                         0,
                                                         firstActiveParticle * 4,
                                                         (firstFreeParticle - firstActiveParticle) * 4,
                                                         firstActiveParticle * 6,
                                                         ((firstFreeParticle - firstActiveParticle) * 2));
                        }
                        else
                        {
                            m_drawingParticleCount = (m_maxParticleCount - firstActiveParticle) + firstFreeParticle;
                            
                            device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                                         0,
                                                         firstActiveParticle * 4,
                                                         (m_maxParticleCount - firstActiveParticle) * 4,
                                                         firstActiveParticle * 6,
                                                         ((m_maxParticleCount - firstActiveParticle) * 2));
                            if (firstFreeParticle > 0)
                            {
                                device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                                             0,
                                                             0,
                                                             firstFreeParticle * 4,
                                                             0,
                                                             (firstFreeParticle * 2));
                            }
                        }
                    }
                    device.DepthStencilState = DepthStencilState.Default;
                }

                // Advance the draw counter.
                drawCounter++;

                 // Unbinding lets the buffers be reset or disposed without the device holding
                 // them.
                 device.Indices = null;
                 device.SetVertexBuffer(null);
            }
        }


        private void WriteUnflushedParticlesToVertexBuffer()
        {
            int stride = 56;
            // NoOverwrite is allowed because only slots in the free queue are written, which the
            // GPU is no longer reading.
            if (firstNewParticle < firstFreeParticle)
            {
                // If the new particles are all in one consecutive range,
                // we can upload them all in a single call.
                vertexBuffer.SetData(
                  firstNewParticle * stride * 4,
                  particleVertexArray,
                  firstNewParticle * 4,
                  (firstFreeParticle - firstNewParticle) * 4,
                  stride,
                  SetDataOptions.NoOverwrite);

            }
            else
            {
                    vertexBuffer.SetData(
                    firstNewParticle * stride * 4,
                    particleVertexArray,
                    firstNewParticle * 4,
                    (m_maxParticleCount - firstNewParticle) * 4,
                    stride,
                    SetDataOptions.NoOverwrite);

                if (firstFreeParticle > 0)
                {
                    vertexBuffer.SetData(
                                0,
                                particleVertexArray,
                                0,
                                firstFreeParticle * 4,
                                stride,
                                SetDataOptions.NoOverwrite);
                }
            }

            firstNewParticle = firstFreeParticle;
        }

        public void AddParticles(ParticleVertex[] particleSet, int setLength) 
        {
            lock (this)
            {
                int particleCountToAdd = setLength;
                int particlesAdded = 0;

                for (int i = 0; i < particleCountToAdd; ++i)
                {
                    // One slot is always kept empty so a full ring is never mistaken for an empty
                    // one, where firstFreeParticle equals firstActiveParticle.
                    int nextFreeParticle = firstFreeParticle + 1;

                    if (nextFreeParticle >= m_maxParticleCount)
                        nextFreeParticle = 0;

                    // When the ring is full, the remaining particles are dropped without notice.
                    if (nextFreeParticle == firstRetiredParticle)
                        break;

                    int index = firstFreeParticle * 4;
                    // particleSet holds four vertices per particle, so setLength counts particles
                    // and the array needs setLength * 4 entries.
                    particleVertexArray[index              ] = particleSet[particlesAdded    ];
                    particleVertexArray[index              ].Time = currentTime;
                    particleVertexArray[index + 1          ] = particleSet[particlesAdded + 1];
                    particleVertexArray[index + 1          ].Time = currentTime;
                    particleVertexArray[index + 2          ] = particleSet[particlesAdded + 2];
                    particleVertexArray[index + 2          ].Time = currentTime;
                    particleVertexArray[index + 3          ] = particleSet[particlesAdded + 3];
                    particleVertexArray[index + 3          ].Time = currentTime;

                    firstFreeParticle = nextFreeParticle;
                    particlesAdded += 4;
                }
            }
        }

        public int GetDrawingParticleCount()
        {
            return m_drawingParticleCount;
        }
    }
}
