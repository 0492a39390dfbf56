/*
 * Wraps a shader effect and its cached parameters to draw the voxel world: terrain chunks, glass,
 * single and animated voxel cubes, glow cubes, the weapon beam cylinder and a minimap view.
 * SetVoxEffect picks a subclass by texture sheet style; the subclass constructor loads the effect
 * and samplers, then Init loads textures and caches parameter handles, so Init must run before any
 * render call. Subclasses choose techniques and textures through four virtual hooks that most
 * render methods call first. Chunk, glow cube and beam world matrices translate by position minus
 * camera position, so that geometry is drawn relative to the camera.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.RenderProcessors;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;

namespace SpaceMiner
{
    public class EffectVoxMap
    {
        /// <summary>
        /// Null until SetVoxEffect builds and initializes a helper.
        /// </summary>
        public static EffectVoxMap EffectsHelper = null;

        protected GraphicsDevice _graphicsDevice;

        /// <summary>
        /// Loaded by each subclass constructor; Init reads its parameter collection, so it has to
        /// be set before Init runs.
        /// </summary>
        protected Effect _Effect;

        //Paraters
        protected EffectParameter xViewProjection_Parameter;
        protected EffectParameter xWorld_Parameter;
        protected EffectParameter xTexture;
        protected EffectParameter xTextureCylinder;
        protected EffectParameter xGlowRetical_Parameter, xGlowFace_Parameter;
        protected EffectParameter xCornerInColor_Parameter, xCenterOutColor_Parameter, xCrackColor_Parameter;
        protected EffectParameter xBeamColor_Parameter;
        protected EffectParameter xBeamPulseColor_Parameter;
        protected EffectParameter xBeamPointing_Parameter;
        protected EffectParameter xBeamPulseInnerColor_Parameter, xBeamPulsePosition_Parameter;
        protected EffectParameter xBeamPulseLength_Parameter;

        protected EffectParameter xSunLight_Parameter;// Terrain lighting.
        protected EffectParameter xSunPos_Parameter;// Terrain lighting.
        protected EffectParameter xLightPos_Parameter;// Personal light (center of first person camera).
        protected EffectParameter xLightDir_Parameter;// Direction of the personal light.
        protected EffectParameter xLightColor_Parameter;
        protected EffectParameter xLightRadius_Parameter;
        protected EffectParameter xBrightness_Parameter;

        /// <summary>
        /// _samp is installed in sampler slot 0 while chunks draw, and _sampReset replaces it
        /// afterwards so later draws do not inherit its anisotropy and mip bias.
        /// </summary>
        protected SamplerState _samp;
        protected SamplerState _sampReset;

        /// <summary>
        /// Loaded by subclass Init and bound through xTexture or xTextureCylinder by the hooks and
        /// render methods.
        /// </summary>
        protected Texture2D _blockTextures;
        protected Texture2D _glowCubeTexture;
        protected Texture2D _plasmaBeamTexture;

        /// <summary>
        /// Builds the helper matching the sheet style and runs Init at once, so the static instance
        /// is ready to render as soon as it is assigned.
        /// </summary>
        public static void SetVoxEffect(Game xnaGame, VETTextureSheetDef def)
        {
            switch (def.Style)
            {
                case VETTextureSheetDef.SheetStyle.PackedNormal_Aligned:
                    EffectsHelper = new EffectVoxMap_Normal_Aligned(xnaGame);
                    EffectsHelper.Init(xnaGame);
                    break;

                case VETTextureSheetDef.SheetStyle.Color_6x2: //Color62
                    EffectsHelper = new EffectVoxMap_Color62(xnaGame);
                    EffectsHelper.Init(xnaGame);
                    break;

                case VETTextureSheetDef.SheetStyle.PackedNormal:
                    break;
                case VETTextureSheetDef.SheetStyle.PackedBasic:
                    EffectsHelper = new EffectVoxMap_Normal(xnaGame);
                    EffectsHelper.Init(xnaGame);
                    break;
                
            }
        }

        /// <summary>
        /// Only stores the device; the effect, samplers and textures come from the subclass
        /// constructor and Init.
        /// </summary>
        public EffectVoxMap(Game xnaGame)
        {
            _graphicsDevice = xnaGame.GraphicsDevice;
        }

        /// <summary>
        /// Looks up each parameter by name once, so render calls set values without string lookups;
        /// subclasses load their textures before calling this.
        /// </summary>
        public virtual void Init(Game xnaGame)
        {
            EffectParameterCollection p = _Effect.Parameters;
            xViewProjection_Parameter = p["xViewProjection"];
            xWorld_Parameter = p["xWorld"];
            xTexture = p["xTexture"];
            xTextureCylinder = p["xTextureCylinder"];
            xSunLight_Parameter = p["xSunLight"];
            xSunPos_Parameter = p["xSunPos"];
            xLightPos_Parameter = p["xLightPos"];
            xLightDir_Parameter = p["xLightDir"];
            xLightColor_Parameter = p["xLightColor"];
            xLightRadius_Parameter = p["xLightRadius"];
            xBrightness_Parameter = p["xBrightness"];
            xGlowRetical_Parameter = p["xGlowRetical"];
            xGlowFace_Parameter = p["xGlowFace"];
            xCornerInColor_Parameter = p["xCornerInColor"];
            xCenterOutColor_Parameter = p["xCenterOutColor"];
            xCrackColor_Parameter = p["xCrackColor"];
            xBeamColor_Parameter = p["xBeamColor"];
            xBeamPulseColor_Parameter = p["xBeamPulseColor"];
            xBeamPulseInnerColor_Parameter = p["xBeamPulseInnerColor"];
            xBeamPointing_Parameter = p["xBeamPointing"];
            xBeamPulsePosition_Parameter = p["xBeamPulsePosition"];
            xBeamPulseLength_Parameter = p["xBeamPulseLength"];
        }

        /// <summary>
        /// SetTechnique and SetTextures select the opaque technique and bind its textures, and the
        /// two glass hooks do the same for transparent blocks; the base versions do nothing.
        /// </summary>
        protected virtual void SetTechnique()
        {
        }
        protected virtual void SetTextures()
        {
        }
        protected virtual void SetGlassTechnique()
        {
        }
        protected virtual void SetGlassTextures()
        {
        }


        /// <summary>
        /// Normalized (0, 0.5, 1), about (0, 0.447, 0.894); the sun direction for standalone voxel
        /// cubes.
        /// </summary>
        Vector3 VOXEL_SUN_VECTOR = Vector3.Normalize(new Vector3(0, .5f, 1));// Sun vector when rotation = 0.
        /// <summary>
        /// Source color is added at full strength over the destination scaled by one minus source
        /// alpha, the premultiplied-alpha form of blending.
        /// </summary>
        public static BlendState BlendGlowCube = new BlendState
        {
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.InverseSourceAlpha,
            ColorBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.One,
            AlphaDestinationBlend = Blend.InverseSourceAlpha,
            AlphaBlendFunction = BlendFunction.Add
        }; 
 
        /// <summary>
        /// Draws the opaque faces of the first _position entries in the list, skipping chunks with
        /// no face buffer or whose box lies wholly outside the frustum.
        /// </summary>
        public void RenderVChunks(Camera camera, RenderList chunks, Vector3 personalDown,
            float sunLight, float brightness, Vector4 lightColor, float lightRadius, Vector3 lightDir, Frustrum drawFrustrum)
        {
            SetTechnique();
            SetTextures();

            // Bound before the loop and reset after it, so this sampler applies only to the chunk
            // draws.
            _graphicsDevice.SamplerStates[0] = _samp;
            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.Default;

            xSunLight_Parameter.SetValue(sunLight);
            xViewProjection_Parameter.SetValue(camera.viewMatrix * camera.projectionMatrix);

            // The light sits 0.1 above the eye, rotated with the camera, matching the
            // camera-relative world matrices.
            xLightPos_Parameter.SetValue(Vector3.Transform(new Vector3(0.0f, 0.1f, 0.0f), camera.cameraRotation));
            // Tilts the look direction slightly toward personalDown: looking along (0,0,-1) with
            // down (0,-1,0) gives (0,-0.2,-1), normalized to about (0,-0.196,-0.981).
            xLightDir_Parameter.SetValue(Vector3.Normalize(camera.LookVector + personalDown * 0.2f));

            // lightDir is a copy, so forcing Y non-negative changes only the shader value: a
            // direction of (0.3,-0.8,0.5) is sent as (0.3,0.8,0.5).
            lightDir.Y = Math.Abs(lightDir.Y);
            xSunPos_Parameter.SetValue(lightDir);
            xLightColor_Parameter.SetValue(lightColor);
            xLightRadius_Parameter.SetValue(lightRadius);

            xBrightness_Parameter.SetValue(brightness);

            BoundingBox bBox = new BoundingBox();
            // Each chunk's bounds are a 16 by 16 by 16 cube starting at its Position.
            Vector3 boundsSize = new Vector3(16f, 16f, 16f);
            for (int i = 0; i < chunks._position; i++)
            {
                if (chunks._renderList[i].renderIndexFaceBuffer == null)
                    continue;

                // The box is camera-relative to match the world matrix; a chunk at (32,0,48) seen
                // from (30,5,40) gets Min (2,-5,8) and Max (18,11,24).
                bBox.Min = chunks._renderList[i].Position - camera.position;
                bBox.Max = bBox.Min + boundsSize;

                if (drawFrustrum.CullTest(bBox) == Frustrum.CullResult.ENTIRELY_OUTSIDE)
                    continue;

                xWorld_Parameter.SetValue(Matrix.CreateTranslation(chunks._renderList[i].Position - camera.position));

                // Every pass of the current technique is applied and the chunk is drawn once per
                // pass.
                foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    chunks._renderList[i].Draw(_graphicsDevice);
                }
            }

            _graphicsDevice.SamplerStates[0] = _sampReset;
        }

        /// <summary>
        /// Same setup as RenderVChunks but for the glass buffers, using the glass hooks and
        /// DepthRead so transparent faces test against depth without writing it; chunks are visited
        /// from last to first, the reverse of the opaque pass.
        /// </summary>
        public void RenderGlassVChunks(Camera camera, RenderList chunks, Vector3 personalDown,
            float sunLight, float brightness, Vector4 lightColor, float lightRadius, Vector3 lightDir, Frustrum drawFrustrum)
        {
            SetGlassTechnique();
            SetGlassTextures();

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            xSunLight_Parameter.SetValue(sunLight);
            xViewProjection_Parameter.SetValue(camera.viewMatrix * camera.projectionMatrix);

            xLightPos_Parameter.SetValue(Vector3.Transform(new Vector3(0.0f, 0.1f, 0.0f), camera.cameraRotation));
            xLightDir_Parameter.SetValue(Vector3.Normalize(camera.LookVector + personalDown * 0.2f));

            lightDir.Y = Math.Abs(lightDir.Y);
            xSunPos_Parameter.SetValue(lightDir);
            xLightColor_Parameter.SetValue(lightColor);
            xLightRadius_Parameter.SetValue(lightRadius);

            xBrightness_Parameter.SetValue(brightness);

            BoundingBox bBox = new BoundingBox();
            Vector3 boundsSize = new Vector3(16f, 16f, 16f);

            for (int i = chunks._position - 1; i >= 0; i--)
            {
                if (chunks._renderList[i].renderIndexFaceBufferGlass == null)
                    continue;

                bBox.Min = chunks._renderList[i].Position - camera.position;
                bBox.Max = bBox.Min + boundsSize;

                if (drawFrustrum.CullTest(bBox) == Frustrum.CullResult.ENTIRELY_OUTSIDE)
                    continue;

                xWorld_Parameter.SetValue(Matrix.CreateTranslation(chunks._renderList[i].Position - camera.position));

                foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    chunks._renderList[i].DrawGlass(_graphicsDevice);
                }
            }

            // Restores depth writing for whatever draws next.
            _graphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Returns without drawing until VoxelCube_Animate reports it is ready; placing each cube
        /// and applying passes is left to RenderSet, which receives the world parameter and current
        /// technique.
        /// </summary>
        public void RenderVoxelCubes(Matrix mView, Matrix mProjection, Vector3 cameraPosition)
        {
            if (!VoxelCube_Animate.RenderReady)
                return;

            SetTechnique();
            SetTextures();

            // Fixed sun strength for animated cubes instead of a scene value.
            xSunLight_Parameter.SetValue(0.9f);

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.Default;

            xViewProjection_Parameter.SetValue(mView * mProjection);
            VoxelCube_Animate.RenderSet(xWorld_Parameter, _Effect.CurrentTechnique, cameraPosition,_graphicsDevice);
        }

        /// <summary>
        /// Glass counterpart of RenderVoxelCubes, drawn with DepthRead.
        /// </summary>
        public void RenderVoxelCubesGlass(Matrix mView, Matrix mProjection, Vector3 cameraPosition)
        {
            if (!VoxelCube_Animate.RenderReady)
                return;

            SetGlassTechnique();
            SetGlassTextures();

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            xSunLight_Parameter.SetValue(0.9f);

            xViewProjection_Parameter.SetValue(mView * mProjection);
            VoxelCube_Animate.RenderSetGlass(xWorld_Parameter, _Effect.CurrentTechnique, cameraPosition, _graphicsDevice);
        }

        /// <summary>
        /// Overload for a fully opaque cube, alpha 1.
        /// </summary>
        public void RenderVoxelCube(Camera camera, Matrix world, byte voxelType, float lightRotation)
        {
            RenderVoxelCube(camera, world, voxelType, lightRotation, 1.0f);
        }

        /// <summary>
        /// Draws one cube mesh picked by voxelType as an index into VoxelCube.VoxelCubes, using the
        /// caller's world matrix as given rather than a camera-relative one.
        /// </summary>
        public void RenderVoxelCube(Camera camera, Matrix world, byte voxelType, float lightRotation, float alpha)
        {
            SetTechnique();
            SetTextures();

            // Rotates the fixed sun vector about Y by minus lightRotation; a zero rotation skips
            // the transform, which would return the same vector.
            if (lightRotation != 0.0f)
            {
                Vector3 ldir = Vector3.Transform(VOXEL_SUN_VECTOR, Matrix.CreateRotationY(-lightRotation));
                xSunPos_Parameter.SetValue(ldir);
            }
            else
            {
                xSunPos_Parameter.SetValue(VOXEL_SUN_VECTOR);
            }

            // Alpha scales the sun strength, so alpha 0.5 gives 0.45.
            xSunLight_Parameter.SetValue(0.9f * alpha);

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.Default;

            xViewProjection_Parameter.SetValue(camera.viewMatrix * camera.projectionMatrix);

            xWorld_Parameter.SetValue(world);
            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                VoxelCube.VoxelCubes[(int)voxelType].Draw(_graphicsDevice);
            }
        }

        /// <summary>
        /// Overload for alpha 1.
        /// </summary>
        public void RenderVoxelCubeGlass(Camera camera, Matrix world, byte voxelType, float lightRotation)
        {
            RenderVoxelCubeGlass(camera, world, voxelType, lightRotation, 1.0f);
        }

        public void RenderVoxelCubeGlass(Camera camera, Matrix world, byte voxelType, float lightRotation, float alpha)
        {
            SetGlassTechnique();
            SetGlassTextures();

            if (lightRotation != 0.0f)
            {
                Vector3 ldir = Vector3.Transform(VOXEL_SUN_VECTOR, Matrix.CreateRotationY(-lightRotation));
                xSunPos_Parameter.SetValue(ldir);
            }
            else
            {
                xSunPos_Parameter.SetValue(VOXEL_SUN_VECTOR);
            }

            // Glass uses a stronger base of 1.75, so alpha 0.5 gives 0.875.
            xSunLight_Parameter.SetValue(1.75f * alpha);

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.Default;

            xViewProjection_Parameter.SetValue(camera.viewMatrix * camera.projectionMatrix);

            xWorld_Parameter.SetValue(world);
            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                VoxelCube.VoxelCubes[(int)voxelType].Draw(_graphicsDevice);
            }
        }

        /// <summary>
        /// Draws one glow cube scaled about its position; faceVector goes to the shader, and its X
        /// also picks the technique.
        /// </summary>
        public void RenderGlowCube(Matrix mView, Matrix mProjection, Vector3 cameraPosition, GlowCube glowCube, float scale, Vector3 faceVector,
            Vector4 reticalColor, Vector4 edgeColor, Vector4 centerColor, Vector4 crackColor)
        {
            _graphicsDevice.BlendState = BlendGlowCube;
            
            // An X of exactly 2 selects the all-faces technique with DepthRead so the cube does
            // not write depth; any other value draws with normal depth writes.
            if (faceVector.X == 2f)
            {
                _graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                _Effect.CurrentTechnique = _Effect.Techniques["GlowTexturedAllFaces"];
            }
            else
            {
                _graphicsDevice.DepthStencilState = DepthStencilState.Default;
                _Effect.CurrentTechnique = _Effect.Techniques["GlowTextured"];
            }

            xViewProjection_Parameter.SetValue(mView * mProjection);
            xTexture.SetValue(_glowCubeTexture);
            xGlowRetical_Parameter.SetValue(reticalColor);
            xGlowFace_Parameter.SetValue(faceVector);

            xCornerInColor_Parameter.SetValue(edgeColor);
            xCenterOutColor_Parameter.SetValue(centerColor);
            xCrackColor_Parameter.SetValue(crackColor);

            // Scales, then shifts back by half the growth on each axis: with scale 1.2 the offset
            // is 0.1, so a mesh spanning 0 to 1 would span -0.1 to 1.1 around the same center.
            xWorld_Parameter.SetValue(Matrix.CreateScale(scale) * Matrix.CreateTranslation(glowCube.Position - cameraPosition -
                new Vector3((scale - 1.0f) * 0.5f)));

            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                glowCube.Draw(_graphicsDevice);
            }
        }

        /// <summary>
        /// Draws the Cylinder mesh with the plasma texture; pointing direction, colors, pulse
        /// position and pulse length go straight to the shader.
        /// </summary>
        public void RenderWeaponCylinder(Camera camera, Vector3 beamPointDir, Matrix cylinderOrientation, Vector3 position,
            Vector4 beamColor, Vector4 beamPulseColor, Vector4 beamPulseInnerColor, float beamPosition, float beamLength)
        {
            _Effect.CurrentTechnique = _Effect.Techniques["Cylinder"];
            xTextureCylinder.SetValue(_plasmaBeamTexture);
            xBeamPointing_Parameter.SetValue(beamPointDir);
            xBeamColor_Parameter.SetValue(beamColor);
            xBeamPulseColor_Parameter.SetValue(beamPulseColor);
            xBeamPulseInnerColor_Parameter.SetValue(beamPulseInnerColor);
            xBeamPulsePosition_Parameter.SetValue(beamPosition);
            xBeamPulseLength_Parameter.SetValue(beamLength);

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            // Depth is read but not written while the beam draws, and reset to Default after the
            // passes.
            _graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            xViewProjection_Parameter.SetValue(camera.viewMatrix * camera.projectionMatrix);
            // The orientation is applied before the camera-relative translation, so it turns the
            // cylinder about its own origin.
            xWorld_Parameter.SetValue(cylinderOrientation * Matrix.CreateTranslation(position - camera.position));

            foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                Cylinder.Draw(_graphicsDevice);
            }

            _graphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Sets shared glow state once, with face vector (2,0,0) and a zero reticle color, then
        /// GlowCubeAnimate.RenderSet places and colors each cube through the passed parameters.
        /// </summary>
        public void RenderGlowCubes(Camera camera)
        {
            _graphicsDevice.BlendState = BlendGlowCube;
            _graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            _Effect.CurrentTechnique = _Effect.Techniques["GlowTexturedAllFaces"];

            xViewProjection_Parameter.SetValue(camera.viewMatrix * camera.projectionMatrix);
            xTexture.SetValue(_glowCubeTexture);
            xGlowRetical_Parameter.SetValue(Vector4.Zero);
            xGlowFace_Parameter.SetValue(new Vector3(2f, 0f, 0f));

            GlowCubeAnimate.RenderSet(camera, _graphicsDevice, xWorld_Parameter, _Effect.CurrentTechnique,
                xCornerInColor_Parameter, xCenterOutColor_Parameter, xCrackColor_Parameter);
        }

        /// <summary>
        /// Draws chunks with the TexturedMiniMap technique; xPlayerY is looked up by name on each
        /// call because Init does not cache it, and no frustum test is made, so every chunk with a
        /// face buffer is drawn.
        /// </summary>
        public void RenderVChunks_MiniMap(Camera camera, RenderList chunks, float sunLight, float brightness, float playerY)
        {
            _Effect.CurrentTechnique = _Effect.Techniques["TexturedMiniMap"];
            _Effect.Parameters["xPlayerY"].SetValue(playerY);
            SetTextures();
            _graphicsDevice.SamplerStates[0] = _samp;

            _graphicsDevice.BlendState = BlendState.NonPremultiplied;
            _graphicsDevice.DepthStencilState = DepthStencilState.Default;

            xSunLight_Parameter.SetValue(sunLight);
            xViewProjection_Parameter.SetValue(camera.viewMatrix * camera.projectionMatrix);
            xBrightness_Parameter.SetValue(brightness);

            for (int i = 0; i < chunks._position; i++)
            {
                if (chunks._renderList[i].renderIndexFaceBuffer == null)
                    continue;

                Vector3 chunkTranslation = chunks._renderList[i].Position - camera.position;
                // X and Z stay camera-relative but Y keeps the chunk's absolute height: a chunk at
                // Y 64 is placed at 64 whatever the camera height.
                chunkTranslation.Y = chunks._renderList[i].Position.Y;
                xWorld_Parameter.SetValue(Matrix.CreateTranslation(chunkTranslation));
                foreach (EffectPass pass in _Effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    chunks._renderList[i].Draw(_graphicsDevice);
                }
            }

            _graphicsDevice.SamplerStates[0] = _sampReset;
        }
    }
}
