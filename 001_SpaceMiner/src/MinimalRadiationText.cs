using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;

namespace SpaceMiner
{
    /// <summary>
    /// Minimal HUD variant of the local radiation readout: only the numeric value, without the
    /// meter.
    /// </summary>
    class MinimalRadiationText : ArtificialWater
    {
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendNumber((int)Value);
            // Same place and shadow as the full readout: right edge at x 725.
            int offset = (int)Prilerel.Screens.GameFonts.MediumFont.MeasureString(stringBuilder).X;
            spriteBatch.DrawString(Prilerel.Screens.GameFonts.MediumFont, stringBuilder, new Vector2(725 - offset, 18), Color.Black);
            spriteBatch.DrawString(Prilerel.Screens.GameFonts.MediumFont, stringBuilder, new Vector2(724 - offset, 17), Prilerel.GlobalHelpers.HudGreenColor);
        }
    }
}
