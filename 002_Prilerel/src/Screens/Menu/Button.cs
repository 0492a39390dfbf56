/*
 * Draws a menu entry as a textured button with centered, shadowed text. When no up texture is
 * passed, the up, down, selected and disabled textures all come from the shared LookAndFeel.Button
 * set. When an up texture is passed, any missing state texture falls back to that up texture.
 * UpdateEntry sizes the entry from _buttonBounds and centers the text, and GetImage and GetColor
 * choose the texture and tint from the focus, pressed, toggled and enabled flags. Draw moves the
 * bounds to Position every frame before drawing the image, an optional shadow strip and the text.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// This normal menu entry class draws a single piece of text over a background texture.
    /// </summary>
    public class Button : MenuEntry
    {
        #region Fields

        /// <summary>
        /// _textBounds is the scaled text size and _textOffset is the text's top-left corner
        /// relative to Position; UpdateEntry sets both, but only while Font is non-null.
        /// </summary>
        Vector2 _textOffset, _textBounds;
        readonly Texture2D _up, _down, _selected, _disabled;
        /// <summary>
        /// Width and Height come from the up texture through GetScaledRect; Draw overwrites X and Y
        /// from Position each frame, so only the size carries between frames.
        /// </summary>
        protected Rectangle _buttonBounds;

        #endregion
        #region Properties

        /// <summary>
        /// IsPressed and IsToggled each make GetImage choose the down texture, unless the entry is
        /// disabled.
        /// </summary>
        public bool IsPressed { get; set; }

        /// <summary>
        /// Tint used only while the entry lacks focus; a focused button is always tinted white by
        /// GetColor.
        /// </summary>
        public Color Color { get; set; }

        public object Content { get; set; }

        public bool IsToggled { get; set; }
        #endregion

        #region Constructors

        public Button(SpriteFont font, string text)
            : this(font, text, null, null, null, null) { }

        public Button(SpriteFont font, string text, Texture2D button)
            : this(font, text, button, null, null, null) { }

        /// <summary>
        /// Stays true only when no up texture is given; then GetDown, GetSelected and GetDisabled
        /// ignore any down, selected or disabled textures passed in and return the
        /// LookAndFeel.Button ones.
        /// </summary>
        bool _useDefault = true;

        public Button(SpriteFont font, string text, Texture2D up, Texture2D down,
                      Texture2D selected, Texture2D disabled)
            : base(font, string.Empty)
        {
            _up = up;
            _down = down;
            _selected = selected;
            _disabled = disabled;

            if (up != null) _useDefault = false;

            // With no up texture the shared LookAndFeel.Button.Up sizes the button, so
            // LookAndFeel.LoadContent has to have run first or the size is taken from a null
            // texture.
            _buttonBounds = GetScaledRect(up ?? LookAndFeel.Button.Up);
            Text          = text;
            Color         = Color.White;
        }

        #endregion

        #region Methods
        protected override void UpdateEntry()
        {
            Width  = _buttonBounds.Width;
            Height = _buttonBounds.Height;

            if (Font != null)
            {
                // Example: a 200x50 button whose scaled text measures 80x20 gets an offset of (60,
                // 15), which centers the text.
                _textBounds = Font.MeasureString(Text)*Scale;
                _textOffset = new Vector2(
                    (Width - _textBounds.X)/2,
                    (Height - _textBounds.Y)/2);
            }
        }

        protected Texture2D GetUp()
        {
            return _up ?? LookAndFeel.Button.Up;
        }

        protected Texture2D GetDown()
        {
            // A custom set without a down texture falls back to the up texture, so pressing shows
            // no change of image.
            if (_useDefault) return LookAndFeel.Button.Down;
            return _down ?? _up;
        }

        protected Texture2D GetSelected()
        {
            if (_useDefault) return LookAndFeel.Button.Selected;
            return _selected ?? _up;
        }

        protected Texture2D GetDisabled()
        {
            if (_useDefault) return LookAndFeel.Button.Disabled;
            return _disabled ?? _up;
        }
        #endregion
        #region Draw
        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.SpriteBatch;
            Texture2D img = GetImage();
            Color color = GetColor() * screen.TransitionAlpha;

            // Truncated to whole pixels; the same rectangle is then used as the destination for
            // the button image.
            _buttonBounds.X = (int)this.Position.X;
            _buttonBounds.Y = (int)this.Position.Y;

            //draw button image
            spriteBatch.Draw(img, this._buttonBounds, null, color);

            //don't continue if there's no text to draw
            if (string.IsNullOrEmpty(this.Text)) return;

            //draw text shadow
            if (LookAndFeel.Button.TextShadow != null)
            {
                // The shadow rectangle widens the text area by ShadowWidth on the left and right
                // and by ShadowHeight on the top and bottom. With the 15 and 4 set by
                // SetButtonStates, 80x20 text gets a 110x28 shadow that starts 15 pixels left of
                // and 4 pixels above the text.
                spriteBatch.Draw(
                    LookAndFeel.Button.TextShadow,
                    new Rectangle((int)(Position.X + _textOffset.X - LookAndFeel.Button.ShadowWidth),
                    (int)(Position.Y + _textOffset.Y - LookAndFeel.Button.ShadowHeight),
                    (int)(_textBounds.X + (LookAndFeel.Button.ShadowWidth * 2)),
                    (int)(_textBounds.Y + (LookAndFeel.Button.ShadowHeight * 2))),
                    color * screen.TransitionAlpha);
            }

            //draw button text on top of button image
            spriteBatch.DrawShadowString(Font, this.Text, Position + _textOffset,
                Scale, this.TextColor, screen.TransitionAlpha);
        }

        protected virtual Texture2D GetImage()
        {
            // Later checks override earlier ones, so disabled beats pressed or toggled, which
            // beats focus: a focused, pressed, disabled button shows the disabled texture.
            var img = this.HasFocus ? this.GetSelected() : this.GetUp();
            if (this.IsPressed || this.IsToggled) img = this.GetDown();
            if (!this.IsEnabled) img = this.GetDisabled();
            return img;
        }

        protected virtual Color GetColor()
        {
            Color color = this.HasFocus ? Color.White : this.Color;

            // Dimming happens only when the disabled field resolves to the up field. That includes
            // the default-texture case, where both are null, even though a separate default
            // disabled texture is drawn. Color * 0.6f scales every channel including alpha, so
            // white becomes 153,153,153,153.
            if (!this.IsEnabled || !this.CanSelect)
                if ((this._disabled ?? this._up) == this._up) color *= 0.6f;

            return color;
        }
        #endregion
    }
}
