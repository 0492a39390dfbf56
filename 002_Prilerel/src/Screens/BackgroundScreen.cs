/*
 * Draws one full-screen background texture that fades in and out over half a second each way, and
 * keeps transitioning normally while other screens sit above it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Prilerel.Screens
{
    public class BackgroundScreen : GameScreen
    {
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // never treat the background as covered by another screen
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.Begin();

            // Tinting white by TransitionAlpha makes the texture's opacity follow the transition,
            // and GameScreen.Scale scales it uniformly from the top-left corner.
            SpriteBatch.Draw(PrilerelResources.Background, Vector2.Zero, null,
                             Color.White * TransitionAlpha, 0, Vector2.Zero, GameScreen.Scale, SpriteEffects.None, 1);

            SpriteBatch.End();
        }
    }
}
