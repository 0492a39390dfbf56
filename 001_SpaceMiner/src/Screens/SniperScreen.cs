using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;

namespace SpaceMiner.Screens
{
    public class SniperScreen : CoverScreen
    {
        private Texture2D texture2D_0;
        private Texture2D texture2D_1;
        private Vector2 vector2_0;

        public override void LoadContent()
        {
            this.texture2D_0 = base.Content.Load<Texture2D>("Sniper");
            this.texture2D_1 = base.Content.Load<Texture2D>(@"HUD\Outter_Rings1");
            // Ring position is given in base-resolution pixels and scaled with the screen. At a
            // scale of 1.5 it becomes (810, 426).
            this.vector2_0 = new Vector2(540f, 284f) * GameScreen.Scale;

            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            base.SpriteBatch.Begin();
            base.SpriteBatch.Draw(this.texture2D_0, Vector2.Zero, GameScreen.Scale, Color.White);
            // Drawn after the scope so the red ring sits on top of it.
            base.SpriteBatch.Draw(this.texture2D_1, this.vector2_0, GameScreen.Scale, Color.Red);
            base.SpriteBatch.End();
        }
    }
}
