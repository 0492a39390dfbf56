/*
 * Renders the sky as a textured sphere turned by the hour of day, plus an atmospheric scattering
 * dome, and spawns shooting-star particles on a timer. All state is static. LoadContent must run
 * before Draw or DrawAtmosphere, because it loads the models, effects and bone transforms and
 * stores the graphics device both draw methods use. Both model fields load the same asset, which
 * ContentManager returns as one cached Model, so each draw method reassigns the mesh effects and
 * sets its own blend state before drawing.
 */
namespace SpaceMiner
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Prilerel.GameObjects;
    using static Prilerel.GlobalHelpers;
    using Prilerel.ParticleSystems;
    using Prilerel.World;

    public class SkySphere
    {       
        /// <summary>
        /// Seconds until the next burst of shooting stars; it starts at 0, so the first call with
        /// nonzero elapsed time spawns a burst.
        /// </summary>
        static double ShootingStarTimer = 0;
        public static Model ms_skySphere;
        public static Model ms_Atmosphere;
        public static Matrix[] ms_skyTransforms;

        public static Texture2D ms_skyTxtColor;
        public static Texture2D ms_skyDayTxtColor;
        public static GraphicsDevice m_graphicsDevice;
        public static Effect m_skyEffect;
        public static Effect atmosphere;

        public static float Scale = 20000;

        public static void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            ms_skySphere = content.Load<Model>("SkySphere\\skysphere");
            ms_Atmosphere = content.Load<Model>("SkySphere\\skysphere");

            ms_skyDayTxtColor = content.Load<Texture2D>("SkySphere\\SkySphere5");
            m_skyEffect = content.Load<Effect>("Skyeffects");
            atmosphere = content.Load<Effect>("AtmosphereEffects");

            // The foreach casts each mesh effect to BasicEffect, so the loaded model must use
            // BasicEffect or this throws InvalidCastException.
            foreach (ModelMesh modelMesh in ms_skySphere.Meshes)
            {
                foreach (BasicEffect be in modelMesh.Effects)
                {
                    be.Texture = ms_skyTxtColor;
                    be.TextureEnabled = true;
                }
            }

            // loads the transformations of the skysphere into an object
            ms_skyTransforms = new Matrix[ms_skySphere.Bones.Count];
            // Draw indexes this array by each mesh's parent bone, so it must be filled before any
            // drawing.
            ms_skySphere.CopyAbsoluteBoneTransformsTo(ms_skyTransforms);

            m_graphicsDevice = graphicsDevice;
        }

        public static void CreateShootingStars(GameTime gameTime, Vector3 playerPos, DateTime gamePlayTime)
        {
            // Shotting star updater, creates 
            ShootingStarTimer -= gameTime.ElapsedGameTime.TotalSeconds;
            // The loop bound is evaluated again on every pass, so each pass draws a new random
            // limit and the star count varies between bursts. Stars start behind the player on X,
            // 130 units above and scattered on Z, and move along +X at 200.
            if (ShootingStarTimer < 0)
            {
                // Create Shooting stars
                for (int iStars = 0; iStars < GlobalRandom.Next(gamePlayTime.DayOfYear % 10) + 2; ++iStars)
                {
                    ParticleSystemTask.Construct_ShootingStar(playerPos + new Vector3(-(50 + GlobalRandom.Next(230)), 130, GlobalRandom.Next(600) - 300), new Vector3(200, GlobalRandom.Next(40) - 20, GlobalRandom.Next(40) - 20), 0);
                }
                // Adding instead of assigning keeps the overshoot: with the timer at -0.1 on day
                // 45, the wait becomes -0.1 + 2 × 16 = 31.9 seconds.
                ShootingStarTimer += (2) * (gamePlayTime.DayOfYear % 30 + 1);
            }
        }

        public static void Draw(PlayerController player, float DaylightLevel, float hourRotation)
        {

            // The extra 12 hours turns the sphere by half a turn: hourRotation 6 becomes 18, a
            // rotation of 18 / 24 × 2π = 1.5π about Y.
            hourRotation += 12f;
            // Update world-view projection here
            Matrix viewMatrix = player.Camera.viewMatrix;
            Matrix projMatrix = player.Camera.projectionMatrix;

            // Gives 0 at MOONINTENSITY and 1 at full daylight; if MOONINTENSITY were 0.2, daylight
            // 0.6 would give (0.6 - 0.2) / 0.8 = 0.5.
            float BlendAmount = (DaylightLevel - World.MOONINTENSITY) / (1.0f - World.MOONINTENSITY);
            m_skyEffect.Parameters["blendAmount"].SetValue(BlendAmount); // black when facing away from sun. 

            m_graphicsDevice.BlendState = BlendState.Opaque;
            foreach (ModelMesh mesh in ms_skySphere.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = m_skyEffect;
                    // Row-vector order: tilt 90° about X, spin by hour about Y, scale to Scale,
                    // then lift by -(Y - 150) / 255 without scaling, since the translation comes
                    // after the scale, and finally apply the bone transform.
                    m_skyEffect.Parameters["xWorld"].SetValue(
                        Matrix.CreateRotationX(MathHelper.PiOver2) * 
                        Matrix.CreateRotationY(hourRotation / 24f * 2 * (float)Math.PI) * 
                        Matrix.CreateScale(Scale) * 
                        Matrix.CreateTranslation(0f, -(player.Position.Y - 150f) / 255f, 0f) * 
                        ms_skyTransforms[mesh.ParentBone.Index]);

                    m_skyEffect.Parameters["xView"].SetValue(viewMatrix);
                    m_skyEffect.Parameters["xProjection"].SetValue(projMatrix);
                    m_skyEffect.Parameters["xTexture"].SetValue(ms_skyDayTxtColor);
                    m_skyEffect.Parameters["time"].SetValue( (float)GameWorld.GAMEWORLD.gameplayTime.TimeOfDay.TotalHours * (float)Math.PI); // Time of day //
                }
                mesh.Draw();
            }
        }

        public static void DrawAtmosphere(PlayerController player, float DaylightLevel, float hourRotation)
        {
            // Update world-view projection here


            m_graphicsDevice.BlendState = BlendState.AlphaBlend;
            // The dome's inner radius follows the player's height, and the outer radius is 2.5%
            // larger.
            float m_InnerRadius = player.Position.Y; // inner radius
            float m_OuterRadius = m_InnerRadius * 1.025f; // outer radius
            float skydomeRadius = 1255; // skydome radius

            Vector3 m_CameraPos = player.Position;
            m_CameraPos /= skydomeRadius;
            // For any positive player height, Y / 1255 is at most the inner radius, so the camera
            // height is then set to the inner radius plus 0.000001.
            if (m_CameraPos.Y <= m_InnerRadius)
            {
                m_CameraPos.Y = m_InnerRadius + 0.000001f;
            }
            m_CameraPos.X = 0;
            m_CameraPos.Z = 0;

            float g = -0.999f;

            // Inner radius 100 gives outer 102.5, fScale 1 / 2.5 = 0.4 and fScaleOverScaleDepth
            // 0.4 / 0.25 = 1.6; a player height of 0 makes the gap zero and fScale infinite.
            float fScale = (float)1.0 / (m_OuterRadius - m_InnerRadius);
            float fScaleDepth = (float)0.25;
            float fScaleOverScaleDepth = fScale / fScaleDepth;

            float Kr = (float)0.0314159267079250;
            float Km = (float)0.0188495566099223;

            float KrESun = (float)74.99999832361937;
            float KmESun = (float)1.50000001303851;

            Matrix worldViewProj;
            // The translation comes before the scale, so the vertical offset -(Y - 50) / 128 is
            // also multiplied by 300.
            Matrix world = Matrix.CreateTranslation(0f, -(player.Position.Y - 50f) / 128f, 0f) * Matrix.CreateScale(300);
            Matrix view = player.Camera.viewMatrix;
            Matrix proj = player.Camera.projectionMatrix;

            worldViewProj = world * view * proj;

            atmosphere.Parameters["WorldViewProj"].SetValue(worldViewProj);
            atmosphere.Parameters["v3LightDir"].SetValue(GameWorld.GAMEWORLD.LightDir);
            atmosphere.Parameters["v3CameraPos"].SetValue(m_CameraPos);
            // One inverse fourth power per component, for example 1 / 0.35^4 ≈ 66.6 for the first.
            atmosphere.Parameters["v3InvWavelength"].SetValue(new Vector3(1 / (float)Math.Pow(0.35f, 4), 1 / (float)Math.Pow(0.57f, 4), 1 / (float)Math.Pow(0.775f, 4)));
            atmosphere.Parameters["fCameraHeight"].SetValue(m_CameraPos.Y);
            atmosphere.Parameters["fCameraHeight2"].SetValue(m_CameraPos.Y * m_CameraPos.Y);
            atmosphere.Parameters["fInnerRadius"].SetValue(m_InnerRadius);
            atmosphere.Parameters["fInnerRadius2"].SetValue(m_InnerRadius * m_InnerRadius);
            atmosphere.Parameters["fOuterRadius"].SetValue(m_OuterRadius);
            atmosphere.Parameters["fOuterRadius2"].SetValue(m_OuterRadius * m_OuterRadius);
            atmosphere.Parameters["KrESun"].SetValue(KrESun);
            atmosphere.Parameters["KmESun"].SetValue(KmESun);
            atmosphere.Parameters["Kr4PI"].SetValue(Kr);
            atmosphere.Parameters["Km4PI"].SetValue(Km);
            atmosphere.Parameters["g"].SetValue(g);
            atmosphere.Parameters["g2"].SetValue(g * g);
            atmosphere.Parameters["fScale"].SetValue(fScale);
            atmosphere.Parameters["fScaleDepth"].SetValue(fScaleDepth);
            atmosphere.Parameters["fScaleOverScaleDepth"].SetValue(fScaleOverScaleDepth);
            atmosphere.Parameters["fSkydomeRadius"].SetValue(skydomeRadius);
            atmosphere.Parameters["numSamples"].SetValue(8);
            atmosphere.Parameters["samples"].SetValue(8);

            foreach (ModelMesh mesh in ms_Atmosphere.Meshes)
            {
                for (int meshPartIndex = 0; meshPartIndex < mesh.MeshParts.Count; meshPartIndex++)
                {
                    mesh.MeshParts[meshPartIndex].Effect = atmosphere;
                }
                mesh.Draw();
            }
        }
    }
}
