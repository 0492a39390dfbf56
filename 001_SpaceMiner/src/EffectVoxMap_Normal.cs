/*
 * Effect variant for the PackedBasic style that adds a normal map: the constructor loads the
 * unaligned effect and samplers, and Init loads the unaligned block sheet and its normal sheet
 * plus glow and beam textures, caches xNormal and then the base parameters. Opaque drawing binds
 * both sheets with the TexturedNormal technique, while glass binds only the color sheet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;

namespace SpaceMiner
{
    public class EffectVoxMap_Normal : EffectVoxMap
    {
        protected EffectParameter xNormal;
        Texture2D _blockNormal;

        public EffectVoxMap_Normal(Game xnaGame)
            : base(xnaGame)
        {
            _Effect = xnaGame.Content.Load<Effect>("WorldTextures/VoxMapEffect_ColorUnAlignedNorm");
            _samp = new SamplerState() { MaxAnisotropy = 2, MipMapLevelOfDetailBias = -1 };
            _sampReset = new SamplerState();
        }

        public override void Init(Game xnaGame)
        {
            _blockTextures = xnaGame.Content.Load<Texture2D>("WorldTextures/BlockGrid_UnAligned");
            _blockNormal = xnaGame.Content.Load<Texture2D>("WorldTextures/BlockGridNormals_UnAligned");

            _glowCubeTexture = xnaGame.Content.Load<Texture2D>("WorldTextures/GlowCube");
            _plasmaBeamTexture = xnaGame.Content.Load<Texture2D>("WorldTextures/LayeredPlasmaCore");

            EffectParameterCollection p = _Effect.Parameters;
            // Read from the effect loaded in the constructor, so this lookup can come before
            // base.Init.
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

        /// <summary>
        /// The transparent technique gets only the color sheet; xNormal keeps the value set last.
        /// </summary>
        protected override void SetGlassTextures()
        {
            xTexture.SetValue(_blockTextures);
        }

    }
}
