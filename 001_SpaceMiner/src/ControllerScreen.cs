/*
 * Shows a fixed-size dialog for controller setup that draws a controller image inside it, placed
 * 25 scaled pixels above the inner area and faded with the screen's transition.
 */
using Prilerel.Screens.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner;
using Prilerel.Screens;

namespace SpaceMiner
{
    public class ControllerScreen : BaseDialog
    {
        private Texture2D controller;
        private Vector2 controllerBounds;

        public ControllerScreen()
            : base("CONTROLLER SET UP")
        {
            YPosition = -1;
            SetWidth(835);
            SetHeight(500);
        }

        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");
            base.LoadContent();
            controller = Content.Load<Texture2D>(@"MenuTextures\XboxController");
            controllerBounds = new Vector2(InnerBounds.X, InnerBounds.Y - 25*GameScreen.Scale);
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            // Multiplying white by TransitionAlpha fades the image along with the dialog, and
            // drawing at GameScreen.Scale keeps the image's size in step with the scaled offset
            // set in LoadContent.
            SpriteBatch.Draw(controller, controllerBounds, null, Color.White * TransitionAlpha, 0, Vector2.Zero, GameScreen.Scale, SpriteEffects.None, 0);
        }
    }
}
