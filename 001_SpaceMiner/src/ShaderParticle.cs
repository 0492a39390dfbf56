/*
 * Draws the particle in its own sprite batch so the water shader, fed with Value, applies only to
 * this texture, centered on Position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal class ShaderParticle : SpaceMiner.ArtificialWater
{
    public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
    {
        spriteBatch.End();
        this.waterEffect.Parameters["value"].SetValue(this.Value);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, this.waterEffect);
        spriteBatch.Draw(this.texture, this.Position, null, Color.White, 0f, new Vector2((float) (this.texture.Width / 2), (float) (this.texture.Height / 2)), 1f, SpriteEffects.None, 1f);
        spriteBatch.End();
        // Callers must have a batch open on entry; the restarted batch uses default settings.
        spriteBatch.Begin();
    }
}
