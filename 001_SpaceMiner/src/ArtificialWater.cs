/*
 * Draws a HUD meter for Value in two parts: the number, right-aligned with a drop shadow, and a
 * texture drawn through a shader that receives Value as its "value" parameter. LoadContent must
 * run before Draw. Draw expects the sprite batch already begun, restarts it twice, and leaves it
 * begun with default settings.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;

namespace SpaceMiner
{
    class ArtificialWater : HudItem
    {
        protected Texture2D texture;
        protected Effect waterEffect;

        public ArtificialWater()
        {
            OffWhenFocusLost = true;
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            texture = contentManager.Load("Radiation_Horizontal_Meter");
            Position = new Vector2(647, 40);
            waterEffect = contentManager.Load<Effect>("RadiationBar");
        }

        protected StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Clears and reuses one StringBuilder per call, then subtracts the measured text width
        /// from x so the number's right edge stays at 725 for any digit count; the black copy one
        /// pixel right and down is the shadow.
        /// </summary>
        protected void DrawValue(SpriteBatch spriteBatch)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendNumber((int)Value);
            int offset = (int)Prilerel.Screens.GameFonts.MediumFont.MeasureString(stringBuilder).X;
            spriteBatch.DrawString(Prilerel.Screens.GameFonts.MediumFont, stringBuilder, new Vector2(725 - offset, 18), Color.Black);
            spriteBatch.DrawString(Prilerel.Screens.GameFonts.MediumFont, stringBuilder, new Vector2(724 - offset, 17), Prilerel.GlobalHelpers.HudGreenColor);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            DrawValue(spriteBatch);

            spriteBatch.End();
            waterEffect.Parameters["value"].SetValue(Value);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, waterEffect);

            // The origin at half the texture size makes Position the meter's centre rather than
            // its top-left corner.
            spriteBatch.Draw(texture, Position, null, Color.White, 0, new Vector2(texture.Width / 2, texture.Height / 2), 1, SpriteEffects.None, 1);
            spriteBatch.End();
            spriteBatch.Begin();
        }
    }
}
