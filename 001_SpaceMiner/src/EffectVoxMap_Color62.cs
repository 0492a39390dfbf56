/*
 * Effect variant for the Color_6x2 sheet style: the constructor loads its effect and samplers,
 * Init loads the block, glow cube and plasma beam textures before the base caches parameters, and
 * opaque and glass drawing both bind the same block sheet with no normal map.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;

namespace SpaceMiner
{
    public class EffectVoxMap_Color62 : EffectVoxMap
    {
        public EffectVoxMap_Color62(Game xnaGame)
            : base(xnaGame)
        {
            _Effect = xnaGame.Content.Load<Effect>("WorldTextures/VoxMapEffect_Color62");
            // Anisotropy 2 and a mip bias of -1 make chunk textures pick a sharper mip level;
            // _sampReset is a default sampler to restore afterwards.
            _samp = new SamplerState() { MaxAnisotropy = 2, MipMapLevelOfDetailBias = -1 };
            _sampReset = new SamplerState();
        }

        public override void Init(Game xnaGame)
        {
            _blockTextures = xnaGame.Content.Load<Texture2D>("WorldTextures/BlockGrid_Color_62");
            _glowCubeTexture = xnaGame.Content.Load<Texture2D>("WorldTextures/GlowCube");
            _plasmaBeamTexture = xnaGame.Content.Load<Texture2D>("WorldTextures/LayeredPlasmaCore");

            base.Init(xnaGame);
        }

        protected override void SetTechnique()
        {
            _Effect.CurrentTechnique = _Effect.Techniques["Textured"];
        }
        protected override void SetTextures()
        {
            xTexture.SetValue(_blockTextures);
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
