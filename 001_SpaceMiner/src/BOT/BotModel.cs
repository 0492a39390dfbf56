/*
 * Draws every bot in the container with the shared "BOT" model, using positions relative to the
 * camera. It then draws a glow cube on the target voxel of each bot that has one. The glow's
 * middle and inner alpha follow the bot's derexFraction. A single static GlowCube and its colour
 * fields are shared by every call, and each drawn bot overwrites the colour alphas.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Primitive;
using SpaceMiner.GameObjects;
using static SpaceMiner.EffectVoxMap;

namespace SpaceMiner.BOT
{
    /// <summary>
    /// Utility class to hold rendering method for bot bodies.
    /// </summary>
    public class BotModel
    {

        public BotModel()
        {
        }

        #region Rendering

        public static void RenderBots (Matrix mView, Matrix mProjection, BotContainer bots, Vector3 cameraPosition, GameTime gameTime)
        {
            BaseModel bot = BaseModel.GetModel("BOT");
            Vector3 scriptTranslation = new Vector3 (0.5f, 0.5f, 0.5f);

            for (int i = 0; i < bots.BotCount; ++i) {
                Bot b = bots.GetBot (i);
                // XNA matrices multiply left to right, so the model is scaled to half of ScaleNorm
                // first and then turned about Y by the bot's rotation.
                Matrix matRotatonScale = Matrix.CreateScale (bot.ScaleNorm / 2) * Matrix.CreateRotationY (b.rotation);
                // Subtracting the camera position keeps the world matrix camera-relative, and
                // scriptTranslation moves the model half a unit along each axis.
                Matrix mWorld = matRotatonScale * Matrix.CreateTranslation (b.Position - cameraPosition + scriptTranslation);
                bot.Render (mView, mProjection, mWorld);
            }

            // The cube needs the graphics device, so it is built on the first render and reused by
            // every later call.
            if (glowCube == null)
            {
                glowCube = new GlowCube(GlobalHelpers.screenManager.GraphicsDevice);
            }

            for (int i = 0; i < bots.BotCount; ++i)
            {
                Bot b = bots.GetBot(i);

                // Draw active laser rays
                if (b.targetVoxel != null)
                {
                    float power = b.derexFraction;

                    glowCube.Position = b.targetVoxel.Value.asVector3();

                    // For power 1 the middle alpha is 0.75 and the inner is 0.375, and for power
                    // 0.2 they are 0.15 and 0. Math.Max clamps negative values to zero. These
                    // writes go to static fields, so they must be set again before every draw.
                    middleColor.W = Math.Max(0, power - 0f) * 0.75f;
                    innerColor.W = Math.Max(0, power - 0.25f) * 0.5f;

                    EffectsHelper.RenderGlowCube(mView, mProjection, cameraPosition,
                        glowCube, 1.02f, glowParameters,
                        Vector4.Zero,
                        outerColor,
                        middleColor,
                        innerColor);
                }

            }
        }

        /// <summary>
        /// This static state is shared by all bots and frames.
        /// </summary>
        static GlowCube glowCube = null;
        static Vector4 outerColor = new Vector4(0.9f, 0.1f, 0.1f, 1.00f);
        static Vector4 middleColor = new Vector4(0.9f, 0.5f, 0.1f, 1.00f);
        static Vector4 innerColor = new Vector4(1.00f, 1.00f, 0.0f, 1.00f);
        static Vector3 glowParameters = new Vector3(2.0f, 0.0f, 0.0f);

        #endregion

    }
}
