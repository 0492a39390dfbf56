using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal class ShaderParticle : Class5
{
    // Methods
    public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
    {
        // Close the caller's batch so this sprite can get its own batch with the shader.
        spriteBatch.End();
        this.effect_0.Parameters["value"].SetValue(this.Value);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, this.effect_0);
        spriteBatch.Draw(this.texture2D_0, this.Position, null, Color.White, 0f, new Vector2((float) (this.texture2D_0.Width / 2), (float) (this.texture2D_0.Height / 2)), 1f, SpriteEffects.None, 1f);
        spriteBatch.End();
        // Reopen a default batch, since the caller still expects one to be open.
        spriteBatch.Begin();
    }
}
