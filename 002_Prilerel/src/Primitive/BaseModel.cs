/*
 * Wraps an XNA Model loaded from content, caching its absolute bone transforms, a scale factor and
 * texture taken from the first mesh, and keeps a static string-keyed registry of instances.
 * LoadEffects must run before any remap method, since the remaps put its static shared effects on
 * mesh parts. The first two Render overloads drive BasicEffect, so they suit models that have not
 * been remapped. The sun band Render sets named parameters on the custom effects instead. Because
 * one shared effect serves every remapped model, each Render sets all parameters just before each
 * mesh draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Primitive
{
    public class BaseModel
    {
        /// <summary>
        /// Registry shared by all instances; AddModel overwrites an existing key, and GetModel
        /// throws KeyNotFoundException for an absent one.
        /// </summary>
        public static Dictionary<string, BaseModel> m_models = new Dictionary<string, BaseModel>();
        public Model ms_model;
        /// <summary>
        /// Indexed by bone index and filled in LoadContent; each mesh starts its world matrix from
        /// the entry of its parent bone.
        /// </summary>
        public Matrix[] ms_transforms;

        public GraphicsDevice m_graphicsDevice;
        public BlendState m_blendState;
        public DepthStencilState m_stencilState;

        public bool UseColor = false;
        /// <summary>
        /// One diffuse colour and alpha per mesh part, filled by remapBot in mesh-then-part order.
        /// </summary>
        public Vector4[] ms_colors;
        /// <summary>
        /// One instance is assigned to the parts of every remapped model, so its parameters hold
        /// whatever the last Render set.
        /// </summary>
        public static Effect g_colorEffect;

        public static Effect g_skinnedEffect;

        public float ScaleNorm = 1.0f;
        public bool UseNorms;
        public Texture2D m_texture;
        public Texture2D m_normTexture;

        public static void LoadEffects( Microsoft.Xna.Framework.Content.ContentManager content ) {
            // Loads only when the effect is absent or disposed, so repeated calls reuse the same
            // effects.
            if(g_colorEffect == null || g_colorEffect.IsDisposed)
                g_colorEffect = content.Load<Effect>("Modeleffects");
           
            if(g_skinnedEffect == null || g_skinnedEffect.IsDisposed) {
                Effect baseSkinned = content.Load<Effect>("ModelShaders\\CustomSkinnedCollapsed");
                // Wrapped as CustomSkinnedEffectCollapsed, which the cast in remapSkinnedModel
                // relies on.
                g_skinnedEffect = new CustomSkinnedEffectCollapsed(baseSkinned); 
            }
        }

        public virtual void LoadContent( GraphicsDevice graphicsDevice, Microsoft.Xna.Framework.Content.ContentManager content, string contentPath, BlendState blendState, DepthStencilState depthStencilState )
        {
            ms_model = content.Load<Model>(contentPath);
            ms_transforms = new Matrix[ms_model.Bones.Count];
            // This is sized from all parts across all meshes. remapBot writes one entry per part across
            // all meshes, so every part must fit in this count.
            ms_colors = new Vector4[ms_model.Meshes.Sum(m => m.MeshParts.Count)];
            ms_model.CopyAbsoluteBoneTransformsTo(ms_transforms);

            m_graphicsDevice = graphicsDevice;
            m_blendState = blendState;
            m_stencilState = depthStencilState;
            // Scale that brings the first mesh's bounding sphere to unit radius: a radius of 25
            // gives 0.04. A model with no meshes throws on Meshes[0].
            ScaleNorm = 1.0f / ms_model.Meshes[0].BoundingSphere.Radius;

            // The texture comes from the first effect of the first mesh; if that effect is neither
            // skinned type, it must be a BasicEffect or the cast throws.
            if(ms_model.Meshes[0].Effects[0] is SkinnedEffect) {
                SkinnedEffect se = (SkinnedEffect)ms_model.Meshes[0].Effects[0];
                m_texture = se.Texture;
            } else if(ms_model.Meshes[0].Effects[0] is CustomSkinnedEffectCollapsed) {
                CustomSkinnedEffectCollapsed se = (CustomSkinnedEffectCollapsed)ms_model.Meshes[0].Effects[0];
                m_texture = se.Texture;
            } else {
                BasicEffect be = (BasicEffect)ms_model.Meshes[0].Effects[0];
                m_texture = be.Texture;
            }

        }

        public static void AddModel( string key, BaseModel model ) {
            m_models[key] = model;
        }

        public static BaseModel GetModel( string key ) {
            return m_models[key];
        }

        /// <summary>
        /// Reads each part's BasicEffect colour before replacing the effect, so this must run while
        /// parts still hold BasicEffect; after another remap the cast throws.
        /// </summary>
        public virtual void remapBot() {

            int i = 0;
            foreach(ModelMesh mesh in ms_model.Meshes)
            {
                foreach(ModelMeshPart meshPart in mesh.MeshParts)
                {
                    ms_colors[i++] = new Vector4(((BasicEffect)meshPart.Effect).DiffuseColor, ((BasicEffect)meshPart.Effect).Alpha);
                    meshPart.Effect = g_colorEffect;
                }
            }

            UseColor = true;
        }

        /// <summary>
        /// Parts still holding a BasicEffect get the colour effect and all others the skinned
        /// effect; a null normal texture leaves the normal-map fields unchanged.
        /// </summary>
        public virtual void remapSkinnedModel( Texture2D normalTexture ) {

            CustomSkinnedEffectCollapsed skinned = g_skinnedEffect as CustomSkinnedEffectCollapsed;
            if(normalTexture != null) {
                m_normTexture = normalTexture;
                UseNorms = true;
            }
            foreach(ModelMesh mesh in ms_model.Meshes) {
                foreach(ModelMeshPart meshPart in mesh.MeshParts) {
                    if(meshPart.Effect is BasicEffect)
                        meshPart.Effect = g_colorEffect;
                    else
                        meshPart.Effect = skinned;
                }
            }
        }

        /// <summary>
        /// Replaces every part's effect with the colour effect without recording the original
        /// colours, unlike remapBot.
        /// </summary>
        public virtual void remapModel() {
            foreach(ModelMesh mesh in ms_model.Meshes) {
                foreach(ModelMeshPart meshPart in mesh.MeshParts) {
                    meshPart.Effect = g_colorEffect;
                }
            }
            UseColor = true;

        }

        /// <summary>
        /// Like remapModel, but also stores the normal map and sets UseNorms, which makes the sun
        /// band Render pick the bump technique; UseColor is left as it was.
        /// </summary>
        public virtual void remapModelNorms( Texture2D normMap ) {
            foreach(ModelMesh mesh in ms_model.Meshes) {
                foreach(ModelMeshPart meshPart in mesh.MeshParts) {
                    meshPart.Effect = g_colorEffect;
                }
            }
            m_normTexture = normMap;
            UseNorms = true;
        }

        /// <summary>
        /// Effects are iterated as BasicEffect, so this throws once a remap has put a custom effect
        /// on any part.
        /// </summary>
        public virtual void Render( Matrix mView, Matrix mProjection, Matrix viMatrix ) {
            m_graphicsDevice.BlendState = m_blendState;
            m_graphicsDevice.DepthStencilState = m_stencilState;
             
            foreach(ModelMesh mesh in ms_model.Meshes) {
                foreach(BasicEffect basicEffect in mesh.Effects) {
                    basicEffect.EnableDefaultLighting();
                    basicEffect.SpecularColor = Vector3.Zero;
                    // World is the parent bone's absolute transform followed by viMatrix.
                    basicEffect.World = ms_transforms[mesh.ParentBone.Index] * viMatrix;
                    basicEffect.View = mView;
                    basicEffect.Projection = mProjection;
                }

                mesh.Draw();
            }
        }

        /// <summary>
        /// Same as the overload above, but lit by one directional light taken from the arguments
        /// plus a fixed 0.4 grey ambient, without the default lighting rig.
        /// </summary>
        public virtual void Render( Matrix mView, Matrix mProjection, Matrix viMatrix, Vector3 lightDir, Color LightColor ) {
            m_graphicsDevice.BlendState = m_blendState;
            m_graphicsDevice.DepthStencilState = m_stencilState;

            foreach(ModelMesh mesh in ms_model.Meshes) {
                foreach(BasicEffect basicEffect in mesh.Effects) {
                    basicEffect.LightingEnabled = true;
                    basicEffect.SpecularColor = Vector3.Zero;
                    basicEffect.DirectionalLight0.Direction = lightDir;
                    basicEffect.DirectionalLight0.DiffuseColor = LightColor.ToVector3();
                    basicEffect.AmbientLightColor = Vector3.One * 0.4f;
                    basicEffect.World = ms_transforms[mesh.ParentBone.Index] * viMatrix;
                    basicEffect.View = mView;
                    basicEffect.Projection = mProjection;
                }

                mesh.Draw();
            }
        }
        #region sun band render
        /// <summary>
        /// Turns the level into a band colour through GetModelColor and forwards every other
        /// argument unchanged.
        /// </summary>
        public void Render( Matrix mView, Matrix mProjection, Matrix viMatrix,
            Vector3 lightDir, float lightPower, int level, GameTime gameTime, Vector3 headLightDir, Vector3 headLightPos, Vector4 lightColor, float lightRadius, float bandIntensity, bool fullon, float brightness, Vector4 colorLights ) {
            Render(mView, mProjection, viMatrix, lightDir, lightPower, GetModelColor(level), gameTime, headLightDir, headLightPos, lightColor, lightRadius, bandIntensity, fullon, brightness, colorLights);
        }

        public virtual void Render( Matrix mView, Matrix mProjection, Matrix viMatrix,
            Vector3 sunDir, float sunPower, Color bandColor, GameTime gameTime, Vector3 headLightDir, Vector3 headLightPos, Vector4 headLightColor, float headLightRadius, float bandIntensity, bool fullon, float brightness, Vector4 colorLights ) {

            m_graphicsDevice.BlendState = m_blendState;
            m_graphicsDevice.DepthStencilState = m_stencilState;

            // With fullon, the colour is scaled by bandIntensity times 1.2. Otherwise it pulses
            // with the absolute sine of total game seconds times bandIntensity, floored at 0.2.
            // With intensity 1, t = 0 gives 0.2 and t = 1.57 s gives about 1.0.
            bandColor = bandColor * (fullon ? bandIntensity * 1.2f : (float)System.Math.Max(System.Math.Abs(Math.Sin(gameTime.TotalGameTime.TotalSeconds * 1.0f)) * bandIntensity, 0.2));


            // Both branches set the same parameters; the bump branch adds the normal texture and
            // eye position and uses technique 1, the other uses technique 0. Every named parameter
            // must exist on the effect, or the lookup gives null and SetValue throws.
            if(UseNorms) {

                foreach(ModelMesh mesh in ms_model.Meshes) {
                    foreach(Effect effect in mesh.Effects) {
                        effect.Parameters["xWorld"].SetValue(ms_transforms[mesh.ParentBone.Index] * viMatrix);
                        effect.Parameters["xView"].SetValue(mView);
                        effect.Parameters["xProjection"].SetValue(mProjection);
                        effect.Parameters["xColor"].SetValue(bandColor.ToVector4());
                        effect.Parameters["xTexture"].SetValue(m_texture);
                        effect.Parameters["xTextureNormal"].SetValue(m_normTexture);
                        effect.Parameters["xSunDir"].SetValue(sunDir);
                        effect.Parameters["xSunPower"].SetValue(sunPower);
                        effect.Parameters["xLightPos"].SetValue(headLightPos);
                        effect.Parameters["xLightDir"].SetValue(headLightDir);
                        effect.Parameters["xLightColor"].SetValue(headLightColor);
                        effect.Parameters["xLightRadius"].SetValue(headLightRadius);
                        effect.Parameters["xBrightness"].SetValue(brightness);
                        effect.Parameters["xAmbientColor"].SetValue(colorLights);
                        effect.Parameters["xEyePosition"].SetValue(Vector3.Zero);
                        effect.CurrentTechnique = effect.Techniques[1]; //directional bump

                    }
                    mesh.Draw();
                }

            } else {

                foreach(ModelMesh mesh in ms_model.Meshes) {
                    foreach(Effect effect in mesh.Effects) {
                        effect.Parameters["xWorld"].SetValue(ms_transforms[mesh.ParentBone.Index] * viMatrix);
                        effect.Parameters["xView"].SetValue(mView);
                        effect.Parameters["xProjection"].SetValue(mProjection);
                        effect.Parameters["xColor"].SetValue(bandColor.ToVector4());
                        effect.Parameters["xTexture"].SetValue(m_texture);
                        effect.Parameters["xSunDir"].SetValue(sunDir);
                        effect.Parameters["xSunPower"].SetValue(sunPower);
                        effect.Parameters["xLightPos"].SetValue(headLightPos);
                        effect.Parameters["xLightDir"].SetValue(headLightDir);
                        effect.Parameters["xLightColor"].SetValue(headLightColor);
                        effect.Parameters["xLightRadius"].SetValue(headLightRadius);
                        effect.Parameters["xBrightness"].SetValue(brightness);
                        effect.Parameters["xAmbientColor"].SetValue(colorLights);
                        effect.CurrentTechnique = effect.Techniques[0];

                    }
                    mesh.Draw();
                }
            }
        }
        #endregion
        /// <summary>
        /// Level 2 gives green, level 3 dark red, and any other level dark blue.
        /// </summary>
        public virtual Color GetModelColor( int level ) {
            Color ret = Color.DarkBlue;
            switch(level) {
                case 2:
                    ret = Color.Green;
                    break;
                case 3:
                    ret = Color.DarkRed;
                    break;
                default:
                    break;
            }
            return ret;
        }

        protected virtual void BuildBounds() {
            //not using this yet
        }

        /// <summary>
        /// The base model never reports a hit and leaves hitPoint and hitNormal untouched; any real
        /// test must come from an override.
        /// </summary>
        public virtual bool Intersect( Ray ray, Matrix world, float rayLength, ref Vector3 hitPoint, ref Vector3 hitNormal, bool exact ) {
            return false;
        }

    }
}
