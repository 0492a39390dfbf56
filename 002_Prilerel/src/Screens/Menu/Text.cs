#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// This normal menu entry class draws a single piece of text onto the screen.
    /// </summary>
    public class Text : MenuEntry
    {
        #region Creation
        /// <summary>
        /// This normal menu entry class draws a single piece of text onto the screen.
        /// </summary>
        /// <param name="font">The font to use for this entry.</param>
        /// <param name="text">The text value to display.</param>
        public Text(SpriteFont font, string text) : base(font, text)
        {
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws this text using the screen's SpriteBatch.
        /// </summary>
        /// <param name="screen">The screen hosting this entry.</param>
        /// <param name="gameTime">The GameTime of the program.</param>
        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            // Focus alone picks the colour; TextColor is not consulted here.
            Color color = HasFocus ? LookAndFeel.Highlight : LookAndFeel.Normal;
            SpriteBatch spriteBatch = screen.SpriteBatch;
            spriteBatch.DrawShadowString(Font, Text, Position, Scale, color, screen.TransitionAlpha);
        }
        #endregion
    }
}
