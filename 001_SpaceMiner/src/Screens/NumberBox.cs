/*
 * Draws a scaled number-box backdrop with text over it, both faded by the transition alpha;
 * GetSize returns the backdrop's scaled size for layout.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner;

namespace SpaceMiner.Screens
{
    public static class NumberBox
    {
        public static Vector2 GetSize(float scale)
        {
            return new Vector2(_NumberBox.Width * scale, _NumberBox.Height * scale);
        }

        /// <summary>
        /// Read once when the class initializes, so StaticResources.NumberBox must already be
        /// loaded before first use.
        /// </summary>
        private static readonly Texture2D _NumberBox = StaticResources.NumberBox;

        /// <summary>
        /// The text offset is scaled too: at scale 2 the text starts (6, 1) from the box corner.
        /// </summary>
        private static readonly Vector2 _OffsetVector = new Vector2(3f, 0.5f);

        public static void Draw(SpriteBatch spriteBatch, Vector2 position, string text, Color color, float scale ,float transitionAlpha)
        {
            // Draw the numberbox backdrop
            spriteBatch.Draw(_NumberBox, position, null, Color.White * transitionAlpha, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
            // Draw the inputted text in the numberbox
            spriteBatch.DrawString(XenoMinerFonts.MediumDigitalFont, text, position + _OffsetVector * scale , color * transitionAlpha, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }
    }
}
