/*
 * Shows a column of text lines in a dialog that either scrolls by keys, pad or arrow clicks, or
 * scrolls upward on its own while the screen is active. AddText stacks each line below the
 * previous one starting at _baseYPos, so SetLimits (called from LoadContent) must run before lines
 * are added, and _textHeight accumulates their heights. Scroll moves every entry by the same
 * offset and keeps the running total in _distance. HandleInput and DrawScroll compare _distance
 * with _textHeight minus the visible _height to decide whether down-scrolling is allowed and which
 * arrows show.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Prilerel.Screens.Menu
{
    public class FadeDialog : ScrollDialog
    {
        private float _textHeight;
        private float _baseYPos;
        private float _distance;
        private float _height;
        private readonly float _topFadeSize;
        private readonly float _bottomFadeSize;

        protected bool AutoScroll { get; set; } = false;
        /// <summary>
        /// Starting as true makes the first UpdateMenu do one zero-speed scroll, which updates
        /// every entry once without moving anything.
        /// </summary>
        private bool fadeLabelsCreated = true;

        public FadeDialog(string title)
            : this(title, 0.2f, 0.2f)
        {
        }

        public FadeDialog(string title, float top, float bottom) : base(title)
        {
            _topFadeSize = top;
            _bottomFadeSize = bottom;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            SetLimits();
        }

        protected void SetLimits()
        {
            // With AutoScroll the text starts just below the inner bounds and rises into view.
            // Otherwise it starts under the top fade band, for example a height of 400 with 0.2
            // puts it 80 down.
            _baseYPos = AutoScroll
                            ? InnerBounds.Bottom
                            : InnerBounds.Top + (InnerBounds.Height * _topFadeSize);
            // _height is the band between the two fade areas, which is 60% of the inner height
            // with 0.2 and 0.2.
            _height = InnerBounds.Height * (1 - (_bottomFadeSize + _topFadeSize));
        }

        protected void AddText(string text, bool header)
        {
            var menuEntry = new FadeText(Font, text, header, _topFadeSize, _bottomFadeSize);
            menuEntry.Position = new Vector2(CenterHorizontal(Font, text), _baseYPos + _textHeight);
            MenuEntries.Add(menuEntry);
            _textHeight += menuEntry.Height;
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            var mousePos = input.GetMousePosition();

            PlayerIndex playerIndex;
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }

            if (AutoScroll)
            {
                HandleMouse(gameTime, input);
                return;
            }

            var mouseClicked = input.IsMouseButtonLeftPressed();


            if (IsScrollUpDown(input, playerIndex) || (mouseClicked && UpRect.Contains(mousePos)))
            {
                Scroll(true, gameTime, 2);
            }

            if (IsScrollDownDown(input, playerIndex) || (mouseClicked && DownRect.Contains(mousePos)))
            {
                // Down-scrolling stops once _distance reaches _textHeight minus _height, which is
                // when the end of the text has entered the visible band.
                if (_distance < _textHeight - _height)
                {
                    Scroll(false, gameTime, 2);
                }
            }
            else
            {
                // Entry mouse handling runs only on frames that are not scrolling down, and it
                // still runs while scrolling up.
                HandleMouse(gameTime, input);
            }
        }

        private bool IsScrollUpDown(InputState input, PlayerIndex playerIndex)
        {
            return input.IsKeyDown(Keys.Up, playerIndex) ||
                   input.IsButtonDown(Buttons.DPadUp, playerIndex) ||
                   input.IsButtonDown(Buttons.LeftThumbstickUp, playerIndex);
        }

        private bool IsScrollDownDown(InputState input, PlayerIndex playerIndex)
        {
            return input.IsKeyDown(Keys.Down, playerIndex) ||
                   input.IsButtonDown(Buttons.DPadDown, playerIndex) ||
                   input.IsButtonDown(Buttons.LeftThumbstickDown, playerIndex);
        }

        protected override bool HandleMouseMenu(GameTime gameTime, bool clicked)
        {
            HandleMouseEntries(gameTime, clicked);

            return true;
        }

        protected override void UpdateMenu(GameTime gameTime)
        {
            if (AutoScroll)
            {
                if (ScreenState == ScreenState.Active)
                {
                    Scroll(false, gameTime);
                }
                return;
            }

            if (fadeLabelsCreated)
            {
                Scroll(false, gameTime, 0);
                fadeLabelsCreated = false;
            }
        }

        /// <summary>
        /// Moves every entry by a time-scaled step, for example 16 ms at multiplier 2 gives 1.6.
        /// Going past _textHeight resets _distance to 0 and shifts the entries back down by
        /// _textHeight, which restarts the auto-scroll. Going below 0 shrinks the step so the
        /// entries return to exactly where they started.
        /// </summary>
        private void Scroll(bool negative, GameTime gameTime, float speedMultiplier = 1f)
        {
            // Scale the direction by how much time has passed.
            float transitionOffset = gameTime.ElapsedGameTime.Milliseconds * 0.05f * speedMultiplier;

            if (negative)
            {
                transitionOffset = -transitionOffset;
            }

            _distance += transitionOffset;
            if (_distance > _textHeight)
            {
                _distance = 0;
                transitionOffset = -_textHeight;
            }
            else if (_distance < 0)
            {
                transitionOffset -= _distance;
                _distance = 0;
            }

            var offset = new Vector2(0, -transitionOffset);

            foreach (var menuEntry in MenuEntries)
            {
                menuEntry.Position += offset;
                menuEntry.Update(this, false, gameTime);
            }
        }

        protected override void DrawScroll()
        {
            if (AutoScroll)
            {
                return;
            }

            if (_distance > 0)
            {
                // draw up arrow
                SpriteBatch.Draw(Up, UpPosition, Color.White * TransitionAlpha);
                // The up arrow's rect exists only while it is drawn, and the else branch empties
                // it so clicks at that spot no longer scroll.
                UpRect = new Rectangle((int)UpPosition.X, (int)UpPosition.Y, Up.Width, Up.Height);
            }
            else
            {
                UpRect = Rectangle.Empty;
            }

            if (_distance < _textHeight - _height)
            {
                // draw down arrow
                SpriteBatch.Draw(Down, DownPosition, Color.White * TransitionAlpha);
                DownRect = new Rectangle((int)DownPosition.X, (int)DownPosition.Y, Down.Width, Down.Height);
            }
            else
            {
                DownRect = Rectangle.Empty;
            }
        }

        protected override void DrawMenu(GameTime gameTime)
        {
            foreach (var menuEntry in MenuEntries)
            {
                menuEntry.Draw(this, gameTime);
            }
        }
    }
}
