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
            DrawValue(spriteBatch);
        }
    }
}
