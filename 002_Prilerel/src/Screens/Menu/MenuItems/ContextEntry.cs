/*
 * Draws one text entry of a menu. When it has focus, a black rectangle of the entry's Width and
 * Height goes behind it and the text switches from black to TextColor, so it stays visible on that
 * rectangle. Both fade with the screen's TransitionAlpha, and the text is inset horizontally by a
 * padding that grows with Scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;

namespace Prilerel.Screens.Menu.MenuItems
{
    public class ContextEntry : Text
    {
        private Vector2 _padding;

        /// <summary>
        /// Constructs a new context entry.
        /// </summary>
        public ContextEntry(SpriteFont font, string text)
            : base(font, text)
        {
            // Horizontal inset only: 5 units times Scale.
            _padding = new Vector2(5 * Scale, 0.0f);
        }

        /// <summary>
        /// Sets the Width that the focus rectangle in Draw spans.
        /// </summary>
        public void SetWidth(int width)
        {
            Width = width;
        }

        /// <summary>
        /// Draws the entry.
        /// </summary>
        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.SpriteBatch;

            // Highlight if currently selected.
            if (HasFocus)
            {
                spriteBatch.Draw(PrilerelResources.Blank,
                    new Rectangle((int)Position.X, (int)Position.Y, (int)Width, (int)Height), null, 1f, Color.Black * screen.TransitionAlpha);
            }

            // Draw the text.
            
            spriteBatch.DrawShadowString(Font, Text, Position + _padding, Scale, HasFocus ? TextColor : Color.Black, screen.TransitionAlpha);
        }
    }
}
