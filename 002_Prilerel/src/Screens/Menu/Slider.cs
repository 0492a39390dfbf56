/*
 * Lets the player choose one of eleven evenly spaced values between a low and a high bound, by
 * moving a marker along a bar with menu left/right input or by setting Value. The choice is kept
 * as a tick index from 0 to 10. TrySlideToTick is the only code that changes the index, and it
 * also rebuilds _focusBounds, the marker rectangle that Draw paints and Contains hit-tests.
 * MaxWidth sets the bar width and tick spacing but does not move the marker, so the marker is
 * placed correctly only once Position or Value is set after MaxWidth.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Prilerel.Screens.Menu
{
    public class Slider : MenuEntry
    {
        #region Constructors

        /// <summary>
        /// Copied once when the slider is constructed, so LookAndFeel.LoadContent must run before
        /// any Slider is created.
        /// </summary>
        readonly Texture2D _texture = LookAndFeel.Slider;

        public Slider(SpriteFont font, string text, int low, int high)
            : base(font, text)
        {
            // Source rectangle of a single tick mark inside the slider texture, drawn eleven times
            // by Draw.
            _sliderMarkerRect = new Rectangle(38, 33, 2, 6);
            _lowBound = low;
            _highBound = high;
        }

        #endregion

        #region Properties

        public float MaxWidth
        {
            get { return Width; }
            set
            {
                // Example: a MaxWidth of 300 puts ticks 30 apart, with tick 10 at the bar's right
                // end. The label is centered across that width, 30*Scale below Position. Font must
                // be non-null when this is set.
                _tickWidth = value / 10;
                Width = _tickWidth * 10;
                _textOffset = new Vector2(
                    (Width - Font.MeasureString(Text).X * Scale) / 2,
                    30 * Scale);
            }
        }

        /// <summary>
        /// This entry's current position on the screen.
        /// </summary>
        public override Vector2 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;

                // slide to the current tick again to refresh the marker bounds.
                TrySlideToTick(_currentTick);
            }
        }

        /// <summary>
        /// Sets _hasFocus from the base entry test, which drives the label highlight, but reports a
        /// hit only inside the marker rectangle.
        /// </summary>
        public override bool Contains(Vector2 point)
        {
            _hasFocus = base.Contains(point);
            return _focusBounds.Contains((int) point.X, (int) point.Y);
        }

        float TickValue
        {
            get
            {
                // Example: bounds 20 and 120 give 10 per tick.
                return (_highBound - _lowBound) / 10f;
            }
        }

        public float Value
        {
            get
            {
                // Tick 0 reports the low bound, so with bounds 20 and 120 tick 3 reports 50.
                return _lowBound + _currentTick*TickValue;
            }
            set
            {
                // The cast truncates toward zero. With bounds 20 and 120, a value of 57 lands on
                // tick 3 and reports 50, and 15 lands on tick 0 because -0.5 truncates to 0. A
                // value that maps outside ticks 0 to 10 is ignored, and the slider stays where it
                // was.
                TrySlideToTick((int) ((value - _lowBound)/TickValue));
            }
        }

        bool TrySlideToTick(int tick)
        {
            // An out-of-range tick leaves both the index and the marker unchanged; the false
            // result tells SlideLeft, SlideRight and HandleInput that nothing moved.
            if (tick < 0 || tick > 10)
                return false;

            _currentTick = tick;

            // The marker is 20*Scale wide and starts 10*Scale left of its tick, so it is centered
            // on it. At Scale 1 with ticks 30 apart, tick 2 spans X+50 to X+70.
            Vector2 markerPos = Position + new Vector2(_currentTick*_tickWidth - 10*Scale, 0);
            _focusBounds = new Rectangle(
                (int)markerPos.X,
                (int)markerPos.Y,
                (int)(20 * Scale),
                (int)(34*Scale));

            return true;
        }
        #endregion

        #region Methods
        public bool SlideRight()
        {
            return TrySlideToTick(_currentTick + 1);
        }

        public bool SlideLeft()
        {
            return TrySlideToTick(_currentTick - 1);
        }
        protected override void UpdateEntry()
        {
            // Leaves 30 scaled units for the bar and marker plus one line for the label, which
            // MaxWidth places 30*Scale down.
            Height = (Font.LineSpacing + 30) * Scale;
        }
        #endregion

        #region Draw
        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.SpriteBatch;
            Color color = Color.White * screen.TransitionAlpha;
            
            // The bar sits 17 scaled units below Position and is 4 high, stretching a small strip
            // of the texture across the full width.
            Rectangle sliderBarRect = new Rectangle(
                (int)Position.X,
                (int)Position.Y + ScaleValue(17f),
                (int)Width,
                ScaleValue(4f));

            spriteBatch.Draw(
                _texture,
                sliderBarRect,
                new Rectangle(0, 36, 36, 4),
                color,
                0f,
                Vector2.Zero,
                SpriteEffects.None,
                0f);

            Vector2 tickPos = Position + new Vector2(0, 11)*Scale;
            for (int i = 0; i < 11; i++)
            {
                Vector2 renderPos = new Vector2((int) tickPos.X, tickPos.Y);
                // The last mark is placed on the bar's right edge, so it lines up with the end of
                // the bar even when the summed float steps differ from the integer bar width.
                if (i == 10) renderPos.X = sliderBarRect.Right;

                spriteBatch.Draw(_texture,
                                 renderPos,
                                 _sliderMarkerRect,
                                 color,
                                 0f,
                                 Vector2.Zero,
                                 Scale,
                                 SpriteEffects.None,
                                 0);

                tickPos.X = tickPos.X + _tickWidth;
            }

            // The marker sprite follows HasFocus from the base entry, while the label color
            // follows _hasFocus, which Contains sets.
            Rectangle markerRect = HasFocus ?
                new Rectangle(0, 0, 20, 34) :
                new Rectangle(20, 0, 20, 34);

            spriteBatch.Draw(_texture, _focusBounds, markerRect, color);
            
            spriteBatch.DrawShadowString(Font, Text, Position + _textOffset, Scale,
                                         TextColor, screen.TransitionAlpha);
        }
        #endregion

        #region HandleInput
        public override bool HandleInput(MenuScreen menuScreen, GameTime gameTime, InputState input)
        {
            // Nullable Value throws when the screen has no controlling player, so this entry needs
            // a screen that has one.
            PlayerIndex index = menuScreen.ControllingPlayer.Value;

            // Returns true only when the tick actually changed, so left at tick 0 or right at tick
            // 10 reports the input as unhandled.
            if (input.IsMenuLeft(index))
            {
                return SlideLeft();
            }

            if (input.IsMenuRight(index))
            {
                return SlideRight();
            }
            return false;
        }
        #endregion

        #region Fields

        bool _hasFocus;
        /// <summary>
        /// Marker rectangle in screen coordinates; it stays empty until TrySlideToTick first
        /// succeeds, which setting Position or Value triggers.
        /// </summary>
        Rectangle _focusBounds;
        readonly int _lowBound, _highBound;
        readonly Rectangle _sliderMarkerRect;
        /// <summary>
        /// Index from 0 to 10; it starts at 0, which reports the low bound.
        /// </summary>
        int _currentTick;
        float _tickWidth;
        Vector2 _textOffset;

        #endregion

        #region Overrides

        protected override Color TextColor
        {
            get
            {
                if (_hasFocus) return LookAndFeel.Highlight;
                return base.TextColor;
            }
        }

        #endregion
    }
}
