#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// This menu entry class draws a single piece of text on the
    /// screen and fades its alpha out depending on its position.
    /// </summary>
    public class FadeText : Text
    {
        #region Fields

        float    _alpha;
        readonly bool _isHeader;
        readonly float   _topBound, _botBound;

        #endregion

        #region Creation

        /// <summary>
        /// This menu entry class draws a single piece of text on the
        /// screen and fades its alpha out depending on its position.
        /// </summary>
        /// <param name="font">The font to use for this entry.</param>
        /// <param name="text">The text value to display.</param>
        /// <param name="header">If <c>true</c>, this entry renders highlighted.</param>
        /// <param name="topBound">The fraction of the containing screen's height over which
        /// this entry fades in at the top.</param>
        /// <param name="botBound">The fraction of the screen's height over which the text
        /// fades out at the bottom.</param>
        public FadeText(SpriteFont font, string text, bool header,
                        float topBound, float botBound)
            : base(font, text)
        {
            _isHeader = header;
            _topBound = topBound;
            _botBound = botBound;
        }

        #endregion

        #region Update
        /// <summary>
        /// Updates this entry's alpha from its position on the screen.
        /// </summary>
        /// <param name="screen">The screen that this entry resides on.</param>
        /// <param name="isSelected">If <c>true</c>, this entry is selected by the user.</param>
        /// <param name="gameTime">The GameTime of the program.</param>
        public override void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Dialogs fade against their inner area; other screens use the full viewport.
            BaseDialog dialog = screen as BaseDialog;
            Rectangle screenBounds = dialog != null ?
                dialog.InnerBounds :
                screen.Viewport.Bounds;
            
            float height = screenBounds.Height;
            float top = screenBounds.Y;

            //is this text greyed out at all?
            if (Position.Y < top + height*_topBound)
            {
                // Linear fade-in over the top band; e.g. a band of 100 and an entry 40 below the
                // top gives 0.4, and anything above the top is hidden.
                _alpha = Position.Y < top ? 0 : 
                         (Position.Y - top)/(height*_topBound);

                return;
            }

            //scale the fade length
            float fade = height*_botBound;

            //scale the top
            top += height - fade;

            // Between the top band and the bottom fade band the text is fully opaque.
            if (Position.Y < top)
            {
                _alpha = 1;
                return;
            }

            // Subtracting the entry's own height makes the text reach zero when its bottom edge,
            // not its top, reaches the band's end.
            if (Position.Y > top + fade - Height)
            {
                _alpha = 0;
                return;
            }

            // Linear fade-out; e.g. fade 100, height 20 and an entry 40 into the band gives 1 -
            // 40/80 = 0.5. A band no taller than the entry always takes the branch above.
            _alpha = 1 - (Position.Y - top)/(fade - Height);
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws this text using the screen's SpriteBatch and applying the current alpha.
        /// </summary>
        /// <param name="screen">The screen hosting this entry.</param>
        /// <param name="gameTime">The GameTime of the program.</param>
        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            // Headers are always highlighted; other entries are never highlighted here, regardless
            // of focus.
            Color color = _isHeader ? LookAndFeel.Highlight : LookAndFeel.Normal;

            screen.SpriteBatch.DrawShadowString(Font, Text, Position, Scale,
                                                color, _alpha * screen.TransitionAlpha);
        }
        #endregion
    }
}
