/*
 * Draws an animated aurora as one textured quad through a custom effect, keeping all state in
 * static fields. Initialize loads the effect and texture, caches the shader parameter handles,
 * builds the six-vertex quad and sets the two tint colours. DrawAurora reads every one of those
 * fields. Each draw places the quad in the sky with a fixed world matrix, takes view and
 * projection from the player's camera, passes time-based values to the shader and draws two
 * triangles per effect pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.GameObjects;

namespace SpaceMiner {

    class AuroraRenderer
    {
        private static GraphicsDevice device = null;

        #region Aurora Variables
        private static Effect aurora;
        private static Texture2D auroratext;
        private static VertexPositionTexture[] fullscreenvertices;
        /// <summary>
        /// Cached once in Initialize so that each frame sets values without a name lookup; fTimer
        /// is still looked up by name on every draw.
        /// </summary>
        private static EffectParameter hView, hProjection, hWorld, hTexture, hBlend, hColorNoise, hWiggleNoise, hColor1, hColor2, hAlpha;
        #endregion

        #region Initialization Logic
        // This method must be called before the aurora is drawn.
        public static void Initialize(GraphicsDevice graphicsDevice, ContentManager content)
        {
            aurora = content.Load<Effect>("Auroraeffects");
            device = graphicsDevice;

            // Find aurora resources.
            auroratext = content.Load<Texture2D>("Aurora//Aurora3");

            // Aurora Effect Parameters
            EffectParameterCollection parameters = aurora.Parameters;
            hView = parameters["xView"];
            hProjection = parameters["xProjection"];
            hWorld = parameters["xWorld"];
            hTexture = parameters["xTexture"];
            hBlend = parameters["blendAmount"];
            hColorNoise = parameters["colorNoise"];
            hWiggleNoise = parameters["wiggleNoise"];
            hColor1 = parameters["auroracolor1"];
            hColor2 = parameters["auroracolor2"];
            hAlpha = parameters["alphaAmount"];
            // Build the two triangles of the aurora quad
            fullscreenvertices = new VertexPositionTexture[6];
            // All six vertices lie in the plane Y = 10, with X from -40 to 40 and Z from -10 to
            // 10. Vertices 0-2 and 3-5 are two triangles sharing the diagonal from (-40,-10) to
            // (40,10), which together make one 80 by 20 rectangle.
            fullscreenvertices[0].Position.X = -40;
            fullscreenvertices[0].Position.Y = 10;
            fullscreenvertices[0].Position.Z = -10;
            fullscreenvertices[2].Position.X = 40;
            fullscreenvertices[2].Position.Y = 10;
            fullscreenvertices[2].Position.Z =  10;
            fullscreenvertices[1].Position.X = -40;
            fullscreenvertices[1].Position.Y = 10;
            fullscreenvertices[1].Position.Z = 10;
            fullscreenvertices[3].Position.X = -40;
            fullscreenvertices[3].Position.Y = 10;
            fullscreenvertices[3].Position.Z = -10;
            fullscreenvertices[5].Position.X = 40;
            fullscreenvertices[5].Position.Y = 10;
            fullscreenvertices[5].Position.Z = -10;
            fullscreenvertices[4].Position.X = 40;
            fullscreenvertices[4].Position.Y = 10;
            fullscreenvertices[4].Position.Z = 10;

            // U runs from 0 at X = -40 to 1 at X = 40, and V from 1 at Z = -10 to 0 at Z = 10, so
            // the texture is stretched once across the rectangle.
            fullscreenvertices[0].TextureCoordinate.X = 0;
            fullscreenvertices[0].TextureCoordinate.Y = 1f;

            fullscreenvertices[2].TextureCoordinate.X = 1f;
            fullscreenvertices[2].TextureCoordinate.Y = 0;

            fullscreenvertices[1].TextureCoordinate.X = 0;
            fullscreenvertices[1].TextureCoordinate.Y = 0;

            fullscreenvertices[3].TextureCoordinate.X = 0;
            fullscreenvertices[3].TextureCoordinate.Y = 1f;

            fullscreenvertices[5].TextureCoordinate.X = 1f;
            fullscreenvertices[5].TextureCoordinate.Y = 1f;

            fullscreenvertices[4].TextureCoordinate.X = 1f;
            fullscreenvertices[4].TextureCoordinate.Y = 0;

            color1 = new Color(0F, 0.1f, 1f, 1);
            color2 = new Color(0f, 0.5f, 0.1f, 1);

        }
        #endregion

        #region Aurora Draw Logic
        /// <summary>
        /// With culling off, both windings are drawn, so the quad stays visible whichever side
        /// faces the camera after the world rotation.
        /// </summary>
        static RasterizerState rasterizerState = new RasterizerState()
        {
            CullMode = CullMode.None
        };

        static Color color1, color2;
        public static void DrawAurora(GameTime gametime, PlayerController player)
        {

            // The world matrix set below scales the quad by 10, tilts it 80 degrees about X and
            // moves it to (1, 20, 100), applied in that order because XNA matrices act on row
            // vectors.
            aurora.CurrentTechnique = aurora.Techniques["AuroraGlow"];
            device.BlendState = BlendState.AlphaBlend;
            // Depth is tested but not written, so nearer geometry still hides the aurora while the
            // aurora leaves the depth buffer unchanged.
            device.DepthStencilState = DepthStencilState.DepthRead;

            // set the world attributes of the aurora
            hWorld.SetValue(Matrix.CreateScale(10f) * Matrix.CreateRotationX(80 * (float)(System.Math.PI / 180f)) * Matrix.CreateTranslation(new Vector3(1, 20, 100f)));
            // set the view to the camera's view
            hView.SetValue(player.Camera.viewMatrix);
            // set the projection to the camera's projection
            hProjection.SetValue(player.Camera.projectionMatrix);
            // set the aurora texture as the effect texture
            hTexture.SetValue(auroratext);

            #region Aurora Parameters
            float blendAmount;

            // The fraction of the current game minute, wrapping to 0 every minute; at 2.25 minutes
            // of game time it is 0.25.
            blendAmount = ((float)gametime.TotalGameTime.TotalMinutes % 1) / 1f;

            hBlend.SetValue(blendAmount);
            // Swings between -1 and 1 with a period of about 628 seconds.
            hColorNoise.SetValue((float)System.Math.Sin(gametime.TotalGameTime.TotalSeconds * 0.01f));
            hWiggleNoise.SetValue(0.03f);
            // Advances one unit for every three seconds of game time.
            aurora.Parameters["fTimer"].SetValue((float)gametime.TotalGameTime.TotalSeconds / 3f);
            hAlpha.SetValue(1f);
            hColor1.SetValue(color1.ToVector4());
            hColor2.SetValue(color2.ToVector4());

            device.RasterizerState = rasterizerState;

            foreach (EffectPass pass in aurora.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives(PrimitiveType.TriangleList, fullscreenvertices, 0, 2);
            }
            #endregion
        }
        #endregion
    }
}
