/*
 * Loads every 3D model listed here and registers each one under a string key through
 * BaseModel.AddModel, so other code can fetch it by that key. Shared effects are loaded first.
 * Each model is then created, loaded from its content path with a blend state and the default
 * depth-stencil state, usually remapped, and registered. Models given BlendStateMask are drawn as
 * premultiplied-alpha content, while the others use XNA's NonPremultiplied blending.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Primitive;
using Prilerel.Primitive.Animated;

namespace SpaceMiner
{
    public class GameModels
    {
        /// <summary>
        /// Both color and alpha blend as source plus destination times (1 − source alpha), the same
        /// factors as XNA's premultiplied BlendState.AlphaBlend. For example, a pixel with alpha
        /// 0.25 keeps 75% of whatever lies behind it.
        /// </summary>
        private static readonly BlendState BlendStateMask = new BlendState
        {
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.InverseSourceAlpha,
            ColorBlendFunction = BlendFunction.Add,

            AlphaSourceBlend = Blend.One,
            AlphaDestinationBlend = Blend.InverseSourceAlpha,
            AlphaBlendFunction = BlendFunction.Add
        };

        public static void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            // Effects are loaded once, before any of the models below.
            BaseModel.LoadEffects(content);

            // One variable is reused for every model. Each instance is registered before the next
            // one replaces it, so each key keeps its own model.
            var model = new BaseModel();
            // The usual sequence is LoadContent, then remapModel, then AddModel. A few models
            // below skip the remap step and are registered exactly as loaded.
            model.LoadContent(graphicsDevice, content, @"Objects\Plasma Cannon\plasma cannon", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("PLASMA_CANNON", model);

            // Weapons
            model = new BaseModel();
            // Unlike the other weapons, this mesh uses the masked blend, so its colors are blended
            // as if already multiplied by alpha.
            model.LoadContent(graphicsDevice, content, @"Objects\Pistol\light-pistol_mesh", BlendStateMask, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("WEAPON_PISTOL", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\SniperRifle\sniper-rifle_mesh", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("WEAPON_SNIPER_RIFLE", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\MachineGun\machine-gun_mesh", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("WEAPON_MACHINE_GUN", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\RocketLauncher\rocket-launcher_mesh", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("WEAPON_ROCKET_LAUNCHER", model);

            // Alien
            model = new AnimatedModel();
            // Skinned model: it is created as an AnimatedModel and remapped with
            // remapSkinnedModel, given null, instead of remapModel.
            model.LoadContent(graphicsDevice, content, @"Objects\Aliens\Alien1\alien_anim_XNA_FBX", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapSkinnedModel(null);
            BaseModel.AddModel("VENATOR", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\Aliens\NestSwarmer\horror_lod", BlendState.NonPremultiplied, DepthStencilState.Default);
            // Registered without any remap call.
            BaseModel.AddModel("NESTSWARMER", model);

            // Player
            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\Suit\space_full", BlendStateMask, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("NETWORKPLAYERS", model);

            //Bot
            model = new BaseModel();
            // Like NESTSWARMER, this model is registered without a remap.
            model.LoadContent(graphicsDevice, content, @"Objects\Bot\Bot_x", BlendStateMask, DepthStencilState.Default);
            BaseModel.AddModel("BOT", model);

            // Structures
            model = new BaseModel();
            // Structures start here. LIGHT_DISK and CONTAINMENT skip remapping; every other
            // structure is remapped before registration.
            model.LoadContent(graphicsDevice, content, @"Objects\Light\Light1", BlendStateMask, DepthStencilState.Default);
            BaseModel.AddModel("LIGHT_DISK", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\altSolar\altSolar_x", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("SOLAR_PANEL", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\Core\Core", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("CORE", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\ContainmentUnit\ContainmentUnit", BlendStateMask, DepthStencilState.Default);
            BaseModel.AddModel("CONTAINMENT", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\Centriforge\Plasma_Genorator", BlendStateMask, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("CENTRIFORGE", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\altRelay\Relay", BlendState.NonPremultiplied, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("RELAY", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\newAntiGrav\space_port", BlendStateMask, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("GRAVPAD", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\Crate\box", BlendStateMask, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("CRATE", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\Flare\Flare", BlendStateMask, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("FLARE", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\Cryobed\cryo simplified", BlendStateMask, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("CRYOBED", model);

            model = new BaseModel();
            model.LoadContent(graphicsDevice, content, @"Objects\Water Pump\Water Pump", BlendStateMask, DepthStencilState.Default);
            model.remapModel();
            BaseModel.AddModel("SWITCH", model);
        }
    }
}
