/*
 * Effect variant for the PackedNormal_Aligned style, set up like the unaligned normal-mapped
 * variant but loading the effect named effects and the aligned BlockGrid and BlockGridNormals
 * sheets. The constructor loads the effect before Init, which loads textures, caches xNormal and
 * then calls the base to cache the shared parameters. Opaque chunks use TexturedNormal with both
 * sheets; glass uses TexturedTransparent with the color sheet only.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;

namespace SpaceMiner
{
    public class EffectVoxMap_Normal_Aligned : EffectVoxMap
    {

        protected EffectParameter xNormal;
        Texture2D _blockNormal;

        public EffectVoxMap_Normal_Aligned(Game xnaGame)
            : base(xnaGame)
        {
            _Effect = xnaGame.Content.Load<Effect>("effects");
            // Same sampler settings as the other variants: anisotropy 2 and mip bias -1 while
            // drawing chunks.
            _samp = new SamplerState() { MaxAnisotropy = 2, MipMapLevelOfDetailBias = -1 };
            _sampReset = new SamplerState();
        }

        public override void Init(Game xnaGame)
        {
            _blockTextures = xnaGame.Content.Load<Texture2D>("WorldTextures/BlockGrid");
            _blockNormal = xnaGame.Content.Load<Texture2D>("WorldTextures/BlockGridNormals");
            _glowCubeTexture = xnaGame.Content.Load<Texture2D>("WorldTextures/GlowCube");
            _plasmaBeamTexture = xnaGame.Content.Load<Texture2D>("WorldTextures/LayeredPlasmaCore");


            EffectParameterCollection p = _Effect.Parameters;
            xNormal = p["xNormal"];

            base.Init(xnaGame);
        }

        protected override void SetTechnique()
        {
            _Effect.CurrentTechnique = _Effect.Techniques["TexturedNormal"];
        }
        protected override void SetTextures()
        {
            xTexture.SetValue(_blockTextures);
            xNormal.SetValue(_blockNormal);
        }

        protected override void SetGlassTechnique()
        {
            _Effect.CurrentTechnique = _Effect.Techniques["TexturedTransparent"];
        }

        protected override void SetGlassTextures()
        {
            xTexture.SetValue(_blockTextures);
        }

    }
}
