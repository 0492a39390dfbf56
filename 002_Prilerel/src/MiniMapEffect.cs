/*
 * Wraps a loaded shader Effect so the minimap can set its world-view-projection matrix, dot color
 * and texture through typed properties. The constructor looks up the three shader parameters once
 * by name. The texture is written to its parameter as soon as it is set. The matrix and color are
 * held in fields and written during OnApply: the matrix on every apply, the color only after it
 * has changed.
 */
namespace Prilerel
{
    using Prilerel;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class MiniMapEffect : Effect
    {
        public Matrix WorldViewProjection
        {
            get
            {
                return this.worldViewProjection;
            }
            set
            {
                this.worldViewProjection = value;
            }
        }

        public Vector4 DotColor
        {
            get
            {
                return this.dotColor;
            }
            set
            {
                // Marks the color for upload on the next OnApply; the flag starts false, so xColor
                // is never written until this setter has run once.
                this.dotColorDirty = true;
                this.dotColor = value;
            }
        }

        public Texture2D Texture
        {
            get
            {
                return this.textureParameter.GetValueTexture2D();
            }
            set
            {
                this.textureParameter.SetValue(value);
            }
        }

        public MiniMapEffect(Effect effect) : base(effect)
        {
            this.CacheEffectParameters();
        }

        private void CacheEffectParameters()
        {
            this.textureParameter = base.Parameters["xTexture"];
            this.worldViewProjectionParameter = base.Parameters["xWorldViewProjection"];
            this.colorParameter = base.Parameters["xColor"];
        }

        protected override void OnApply()
        {
            this.worldViewProjectionParameter.SetValue(this.worldViewProjection);
            if (this.dotColorDirty)
            {
                this.colorParameter.SetValue(this.dotColor);
                this.dotColorDirty = false;
            }
        }

        private EffectParameter textureParameter;
        private EffectParameter worldViewProjectionParameter;

        private EffectParameter colorParameter;

        private Vector4 dotColor;

        private bool dotColorDirty;

        /// <summary>
        /// Starts as identity, so an apply before any assignment still sends a valid matrix.
        /// </summary>
        private Matrix worldViewProjection = Matrix.Identity;
    }
}
