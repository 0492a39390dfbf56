/*
 * Draws a sniper-scope overlay: the scope texture at the top-left corner and a ring texture tinted
 * red at a fixed point, both scaled by GameScreen.Scale. LoadContent loads both textures and
 * computes the ring position once, so it must run before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;

namespace SpaceMiner.Screens
{
    public class SniperScreen : CoverScreen
    {
        private Texture2D scopeTexture;
        private Texture2D ringsTexture;
        private Vector2 ringsPosition;

        public override void LoadContent()
        {
            this.scopeTexture = base.Content.Load<Texture2D>("Sniper");
            this.ringsTexture = base.Content.Load<Texture2D>(@"HUD\Outter_Rings1");
            // A Scale of 1.5, for example, places the rings at (810, 426).
            this.ringsPosition = new Vector2(540f, 284f) * GameScreen.Scale;

            base.LoadContent();
        }

        /// <summary>
        /// Does not call base.Draw. The scope is drawn first so the rings sit on top of it.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.SpriteBatch.Begin();
            base.SpriteBatch.Draw(this.scopeTexture, Vector2.Zero, GameScreen.Scale, Color.White);
            base.SpriteBatch.Draw(this.ringsTexture, this.ringsPosition, GameScreen.Scale, Color.Red);
            base.SpriteBatch.End();
        }
    }
}
