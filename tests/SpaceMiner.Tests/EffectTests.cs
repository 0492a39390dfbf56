using System;
using AnimationAux;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.Primitive.Animated;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// The effect and model placeholders in Content/ (written by ContentSource/Effects/make_effects.py
    /// and ContentSource/Models) load on a real GraphicsDevice; needs DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class EffectTests
    {
        // Every effect the code loads, the parameters it sets and the techniques it selects by name.
        static readonly string[][] Effects =
        {
            new[] { "planeteffects", "xWorld xView xProjection xTexture xTexture2 LightDir", "Planet Ring" },
            new[] { "hudEffects", "xView xProjection xWorld xTexture xTextureNorm xGlowThreshold xGlowColor LightDirection sineOffset sineFreq xTexture2 doNoise minimalHud fNoiseAmount fTimer prAmount LightColor AmbientColor", "Textured HudSphere StatusBar SineWave Trace TexturedGlow NormalMap" },
            new[] { "Skyeffects", "blendAmount xWorld xView xProjection xTexture time", "" },
            new[] { "AtmosphereEffects", "WorldViewProj v3LightDir v3CameraPos v3InvWavelength fCameraHeight fCameraHeight2 fInnerRadius fInnerRadius2 fOuterRadius fOuterRadius2 KrESun KmESun Kr4PI Km4PI g g2 fScale fScaleDepth fScaleOverScaleDepth fSkydomeRadius numSamples samples", "" },
            new[] { "Auroraeffects", "xView xProjection xWorld xTexture blendAmount colorNoise wiggleNoise auroracolor1 auroracolor2 alphaAmount fTimer", "AuroraGlow" },
            new[] { "RadiationBar", "value", "" },
            new[] { "effects", VoxMap + " xNormal", "TexturedNormal TexturedTransparent " + VoxMapTechniques },
            new[] { "WorldTextures/VoxMapEffect_Color62", VoxMap, "Textured TexturedTransparent " + VoxMapTechniques },
            new[] { "WorldTextures/VoxMapEffect_ColorUnAlignedNorm", VoxMap + " xNormal", "TexturedNormal TexturedTransparent " + VoxMapTechniques },
            new[] { "Modeleffects", "xWorld xView xProjection xColor xTexture xTextureNormal xSunDir xSunPower xLightPos xLightDir xLightColor xLightRadius xBrightness xAmbientColor xEyePosition xSunPos xLightPower", "Textured TexturedNormal" },
            new[] { "ModelShaders/CustomSkinnedCollapsed", "Texture TextureNorm World WorldViewProj xEyePosition Bones xSunDir xSunPower xBrightness xLightDir xLightPos xLightColor xLightRadius xAmbientColor", "" },
            new[] { "MinimapEffect", "xTexture xWorldViewProjection xColor", "Technique_MapDot TechniqueTextured_Disk TechniqueTextured" },
            new[] { "PostProcessEffects", "fNoiseAmount fTimer iSeed", "PostProcessNoise PostProcessWiggle" },
            new[] { "ParticleSystem/ParticleEffect", "xWorldViewProjection CurrentTime ViewportScale Duration SpritesWide2 Texture", "Particles" },
        };
        const string VoxMap = "xViewProjection xWorld xTexture xTextureCylinder xSunLight xSunPos xLightPos xLightDir xLightColor xLightRadius xBrightness xGlowRetical xGlowFace xCornerInColor xCenterOutColor xCrackColor xBeamColor xBeamPulseColor xBeamPulseInnerColor xBeamPointing xBeamPulsePosition xBeamPulseLength xPlayerY";
        const string VoxMapTechniques = "GlowTexturedAllFaces GlowTextured Cylinder TexturedMiniMap";
        // Drawn through SpriteBatch, whose vertex shader runs before their pixel-only passes.
        static readonly string[] SpriteEffects = { "RadiationBar", "PostProcessEffects" };

        // The sky, planet and helmet models (SkySphere, PlanetRenderer, HudEffectRenderer cast their
        // mesh effects to BasicEffect) and the static models GameModels loads through BaseModel.
        static readonly string[] SkyModels = { @"SkySphere\sphere", @"SkySphere\skysphere", @"SkySphere\HelmetHemisphere" };
        static readonly string[] Models =
        {
            "Objects/Plasma Cannon/plasma cannon", "Objects/Pistol/light-pistol_mesh", "Objects/SniperRifle/sniper-rifle_mesh",
            "Objects/MachineGun/machine-gun_mesh", "Objects/RocketLauncher/rocket-launcher_mesh", "Objects/Aliens/NestSwarmer/horror_lod",
            "Objects/Suit/space_full", "Objects/Bot/Bot_x", "Objects/Light/Light1", "Objects/altSolar/altSolar_x", "Objects/Core/Core",
            "Objects/ContainmentUnit/ContainmentUnit", "Objects/Centriforge/Plasma_Genorator", "Objects/altRelay/Relay",
            "Objects/newAntiGrav/space_port", "Objects/Crate/box", "Objects/Flare/Flare", "Objects/Cryobed/cryo simplified",
            "Objects/Water Pump/Water Pump",
        };

        sealed class HiddenGame : Game
        {
            public HiddenGame()
            {
                new GraphicsDeviceManager(this);
            }
        }

        static void WithDevice(Action<GraphicsDevice, ContentManager> body)
        {
            using var game = new HiddenGame();
            ((IGraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
            using var content = new ContentManager(game.Services, "Content");
            body(game.GraphicsDevice, content);
        }

        [Fact]
        public void EveryEffectLoadsWithTheParametersAndTechniquesTheCodeUsesAndDraws()
        {
            WithDevice((device, content) =>
            {
                var triangle = new[] { new VertexPositionTexture(Vector3.Zero, Vector2.Zero), new VertexPositionTexture(Vector3.UnitX, Vector2.UnitX), new VertexPositionTexture(Vector3.UnitY, Vector2.UnitY) };
                var texture = new Texture2D(device, 1, 1);
                texture.SetData(new[] { Color.White });
                using var spriteBatch = new SpriteBatch(device);
                foreach (var e in Effects)
                {
                    Effect effect = content.Load<Effect>(e[0]);
                    foreach (var name in e[1].Split(' '))
                        Assert.True(effect.Parameters[name] != null, e[0] + " lacks parameter " + name);
                    foreach (var name in e[2].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        Assert.True(effect.Techniques[name] != null, e[0] + " lacks technique " + name);
                    // Drawing compiles and links each technique's GLSL; a fault throws here.
                    foreach (EffectTechnique technique in effect.Techniques)
                    {
                        effect.CurrentTechnique = technique;
                        if (Array.IndexOf(SpriteEffects, e[0]) >= 0)
                        {
                            spriteBatch.Begin(effect: effect);
                            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
                            spriteBatch.End();
                            continue;
                        }
                        technique.Passes[0].Apply();
                        device.DrawUserPrimitives(PrimitiveType.TriangleList, triangle, 0, 1);
                    }
                }

                // The engine's own wrapper sets its parameters with the types it uses.
                var minimap = new MiniMapEffect(content.Load<Effect>("MinimapEffect")) { Texture = texture, DotColor = Vector4.One };
                minimap.CurrentTechnique.Passes[0].Apply();
            });
        }

        [Fact]
        public void ModelsLoadAndRenderThroughBaseModelWithTheModelEffects()
        {
            WithDevice((device, content) =>
            {
                foreach (string name in SkyModels)
                    Assert.True(content.Load<Model>(name).Meshes[0].Effects[0] is BasicEffect, name);

                // The engine keeps these two per process; this test's device needs its own.
                BaseModel.g_colorEffect = BaseModel.g_skinnedEffect = null;
                BaseModel.LoadEffects(content);
                Assert.IsType<CustomSkinnedEffectCollapsed>(BaseModel.g_skinnedEffect);
                var normals = new Texture2D(device, 1, 1);
                foreach (string name in Models)
                {
                    var model = new BaseModel();
                    // GameModels names them with backslashes.
                    model.LoadContent(device, content, name.Replace('/', '\\'), BlendState.NonPremultiplied, DepthStencilState.Default);
                    Assert.True(model.ScaleNorm > 0 && !float.IsInfinity(model.ScaleNorm), name);
                    model.remapModel();
                    if (name.EndsWith("box"))
                        model.remapModelNorms(normals);
                    // Sets every parameter of Modeleffects and selects technique 0 (1 with normals).
                    model.Render(Matrix.Identity, Matrix.Identity, Matrix.Identity, Vector3.Down, 1f, Color.White, new GameTime(),
                        Vector3.Forward, Vector3.Zero, Vector4.One, 10f, 1f, true, 1f, Vector4.One);
                }
            });
        }

        [Fact]
        public void TheAlienLoadsAsAnAnimatedModelWithItsModelExtraAndDraws()
        {
            WithDevice((device, content) =>
            {
                // The engine keeps these two per process; this test's device needs its own.
                BaseModel.g_colorEffect = BaseModel.g_skinnedEffect = null;
                BaseModel.LoadEffects(content);
                var alien = new AnimatedModel();
                alien.LoadContent(device, content, @"Objects\Aliens\Alien1\alien_anim_XNA_FBX", BlendState.NonPremultiplied, DepthStencilState.Default);
                alien.remapSkinnedModel(null);

                Assert.IsType<ModelExtra>(alien.Model.Tag);
                Assert.IsType<CustomSkinnedEffectCollapsed>(alien.Model.Meshes[0].Effects[0]);
                // HunterMob plays frame segments of clip 0 up to frame 500, at 30 frames a second.
                Assert.True(alien.Clips[0].Duration >= 500 / 30.0);
                // The mobs draw a copy, as HunterMob does.
                var hunter = new AnimatedModel(alien);
                hunter.PlayClipSegment(0, 40, true, false, false);
                hunter.UpdateDPos(0.5f);
                hunter.Draw(new Camera(), Matrix.Identity, Vector3.Down, 1f, Vector3.Forward, Vector3.Zero, Vector4.One, 10f, Vector4.One, 1f);
            });
        }
    }
}
