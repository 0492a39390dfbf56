using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Text;

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// Display a textbox
    /// </summary>
    public class Textbox : MenuEntry, IInputFocus
    {
        /// <summary>
        /// The spacing between the text input field and the border
        /// </summary>
        protected const int Gap = 2;
        /// <summary>
        /// Character position of the cursor within TextData, from 0 to TextData.Length inclusive;
        /// insertions and deletions happen at this index.
        /// </summary>
        private int cursorIndex;
        private Vector2 cursorOffset;
        private Vector2 cursorPosition;
        private readonly Timer blinkTimer;

        /// <summary>
        /// Specifies the behaviour of the textbox when receiving input from the user
        /// </summary>
        public enum Filter
        {
            None,
            Alpha,
            Numeric,
            AlphaNumeric,
            IPAddress
        }
        
        public Filter TextFilter { get; set; }
        public int MaxLength { get; set; }
        public Color? BackgroundColor { get; set; }
        public Color? BorderColor { get; set; }

        public Textbox(SpriteFont font, float width) : this(font, width, GetDefaultHeight(font)) { }

        public Textbox(SpriteFont font, float width, float height)
            : base(font, string.Empty)
        {
            TextData = new StringBuilder(80);

            Width = width;
            Height = height;
            TextFilter = Filter.None;
            // A MaxLength of -1 means no character limit; AddText checks for exactly -1, so other
            // negative values block all input.
            MaxLength = -1;
            // The cursor flips visibility every 500 ms, but only while Update is called, since the
            // timer is advanced from there.
            blinkTimer = new Timer()
            {
                Delay = 500.0,
                OnTime = ToggleCursor
            };
            blinkTimer.Start();
            // cursorOffset keeps the initial 2,2 inset for vertical placement of the side labels,
            // while CursorIndex only ever rewrites cursorPosition.X.
            cursorPosition = cursorOffset = new Vector2(2, 2) * Scale;
            BackgroundColor = Color.Black;
            BorderColor = Color.Gray;
        }
        
        /// <summary>
        /// Calculates a default height for the textbox using the provided SpriteFont
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        private static float GetDefaultHeight(SpriteFont font)
        {
            // "Mj" measures a tall capital plus a descender, so the height fits any line; 4 adds
            // the 2-pixel gap above and below.
            return font.MeasureString("Mj").Y + 4;
        }

        /// <summary>
        /// Get whether or not the textbox contains any text
        /// </summary>
        public bool HasText
        {
            get { return TextData.Length > 0; }
        }

        /// <summary>
        /// This method is fired whenever a player pushes the 'Select' button (Pc = Enter) on this
        /// entry.
        /// </summary>
        /// <param name="playerIndex">The index of the player that selected this entry in the menu.
        /// This is used if you need to do background checks and requests.</param>
        public override bool OnSelectEntry(PlayerIndex playerIndex)
        {
            SetFocus(true);
            return base.OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Instructs the entry to process input.
        /// </summary>
        /// <param name="menuScreen">The screen that owns this entry.</param>
        /// <param name="gameTime">Methods relating to game time.</param>
        /// <param name="input">The InputState object that is used to pipe input to events.</param>
        /// <returns>True if the entry did something with the input, false if it didn't</returns>
        public override bool HandleInput(MenuScreen menuScreen, GameTime gameTime, InputState input)
        {
            // Assumes the owning screen has a controlling player; a null ControllingPlayer throws
            // here.
            PlayerIndex playerIndex = menuScreen.ControllingPlayer.Value;
            // Navigation and editing keys are checked first, and typed characters are consumed
            // only when none of them matched in this frame.
            return (HasInputFocus && (HandleInput(input, playerIndex) || HandleKeyInput()));
        }
        
        /// <summary>
        /// Instructs the textbox to process the relevant input behaviours associated with itself
        /// </summary>
        /// <param name="input">The InputState object that is used to pipe input to events.</param>
        /// <param name="playerIndex">The index of the player that selected this entry in the menu.
        /// This is used if you need to do background checks and requests.</param>
        /// <returns>True if the entry handled input, false if it didn't</returns>
        protected virtual bool HandleInput(InputState input, PlayerIndex playerIndex)
        {
            bool handled = true;
            if (input.IsMenuLeft(playerIndex))
            {
                if (CursorIndex > 0)
                    CursorIndex--;
            }
            else if (input.IsMenuRight(playerIndex))
            {
                if (CursorIndex < TextData.Length)
                    CursorIndex++;
            }
            else if (input.IsNewKeyPress(Keys.Back, playerIndex))
            {
                if (CursorIndex > 0) 
                {
                    // Backspace removes the character before the cursor, so the index must drop
                    // too or it would pass the end of the text.
                    TextData.Remove(CursorIndex-1, 1);
                    CursorIndex--;
                }
            }
            else if (input.IsNewKeyPress(Keys.Delete, playerIndex))
            {
                if (CursorIndex < TextData.Length)
                    TextData.Remove(CursorIndex, 1);
            }
            else if (input.IsNewKeyPress(Keys.Enter, playerIndex) ||
                input.IsNewKeyPress(Keys.Escape, playerIndex))
            {
                // Enter and Escape both release focus; FocusManager then calls SetFocus(false),
                // which disposes the TextInput.
                FocusManager.SetFocus(null);
            }
            else
            {
                handled = false;
            }
            return handled;
        }

        /// <summary>
        /// Processes keyboard input
        /// </summary>
        /// <returns><c>true</c> if the character input wasn't a tab, false if it was</returns>
        protected virtual bool HandleKeyInput()
        {
            bool ret = false;
            StringBuilder buffer = Input.Buffer;

            // A snapshot string is iterated so the buffer can be cleared afterward without losing
            // characters typed during the loop.
            foreach(char key in buffer.ToString())
            {
                AddText(key);
                // A tab still goes through AddText, but makes this return false so the key is
                // reported as unhandled.
                ret |= (key == '\t');
            }
            Input.ClearBuffer();
            return !ret;
        }

        /// <summary>
        /// Processes the provided key, and inserts it into the textbox, if it's valid for text input
        /// </summary>
        /// <param name="key">The key of the key pressed on the keyboard</param>
        private void AddText(char key)
        {
            // Characters rejected by the limit or filter are silently dropped rather than queued.
            if (((MaxLength == -1) || (TextData.Length < MaxLength)) && 
                (FilterKey(key)))
            {
                // Insert first and measure after, because the rendered width depends on the actual
                // glyphs; if the text overflows the field, the character is removed again.
                TextData.Insert(CursorIndex, key.ToString());
                // 4 leaves the 2-pixel gap on each side inside Width.
                if (Font.MeasureString(TextData).X > (Width - 4) )
                {
                    TextData.Remove(CursorIndex, 1);
                    return;
                }
                CursorIndex++;
            }
        }

        /// <summary>
        /// Filters the key provided based on the filter set
        /// </summary>
        /// <param name="key">The key pressed on the keyboard</param>
        /// <returns>true if supported by the font and the key is supported by the filter, 
        /// false if it doesn't exist in the font or is unsupported by the filter</returns>
        protected bool FilterKey(char key)
        {
            // Characters the SpriteFont cannot draw are rejected before the filter, since
            // MeasureString and DrawString would throw on them.
            if (!Font.Characters.Contains(key))
            {
                return false;
            }

            switch (TextFilter)
            {
                case Filter.Alpha:
                    return char.IsLetter(key);
                case Filter.Numeric:
                    return char.IsDigit(key);
                case Filter.AlphaNumeric:
                    return char.IsLetterOrDigit(key);
                case Filter.IPAddress:
                    // Only digits and dots are allowed; the shape of the address, such as the
                    // count of dots or each part's range, is not checked.
                    return char.IsDigit(key) || key == '.';
                default:
                    return true;
            }
        }

        /// <summary>
        /// Updates the entry's state.
        /// </summary>
        /// <remarks>
        /// Overridable in cases where entry requires more detailed state control (such as in
        /// a carousell.)
        /// </remarks>
        /// <param name="screen">The screen that is rendering this entry.</param>
        /// <param name="hasFocus">True if this entry has focus, false otherwise.</param>
        /// <param name="gameTime">Methods relating to game time.</param>
        public override void Update(MenuScreen screen, bool hasFocus, GameTime gameTime)
        {
            base.Update(screen, hasFocus, gameTime);
            blinkTimer.Update(gameTime);
        }

        /// <summary>
        /// Any Textual information required for the textbox.
        /// </summary>
        public string TextLeft {
            get;
            set;
        }

        
        public string TextRight {
            get;
            set;
        }

        /// <summary>
        /// Draws the entry
        /// </summary>
        /// <param name="screen">The screen that is rendering this entry.</param>
        /// <param name="gameTime">Methods relating to game time.</param>
        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.SpriteBatch;
            if (BackgroundColor != null)
            {
                spriteBatch.FillRect(PrilerelResources.Blank, Bounds, Scale,
                    BackgroundColor.Value * screen.TransitionAlpha);
            }
            if (BorderColor != null)
            {
                // A focused box draws its border in the text color, to show it is the active one.
                Color borderColor = (HasFocus) ? TextColor : BorderColor.Value;
                spriteBatch.DrawRect(Bounds, 1, Scale, borderColor * screen.TransitionAlpha);
            }
            Color textColor = TextColor;
            if (!string.IsNullOrEmpty(TextLeft))
            {
                Vector2 textLeftSize = Font.MeasureString(TextLeft);
                // TextLeft is right-aligned 10 units left of the box, scaled with the font.
                spriteBatch.DrawShadowString(Font, TextLeft, Position + new Vector2(-((textLeftSize.X + 10) * Scale), cursorOffset.Y), Scale,
                    textColor, screen.TransitionAlpha);
            }
            if (string.IsNullOrEmpty(TextRight) == false)
            {
                spriteBatch.DrawShadowString(Font, TextRight, Position + new Vector2(Width * Scale, cursorOffset.Y), Scale,
                    textColor, screen.TransitionAlpha);
            }
            DrawText(spriteBatch, textColor, screen.TransitionAlpha);
        }

        /// <summary>
        /// Draws the text for the textbox
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch that was passed to the Draw method</param>
        /// <param name="textColor">The color to write the text</param>
        /// <param name="transition">The MenuScreen transition alpha value</param>
        protected virtual void DrawText(SpriteBatch spriteBatch, Color textColor, float transition)
        {
            if (HasInputFocus && CursorOn)
            {
                // Cursor bar is 2 pixels wide and spans the height less the 4-pixel gap.
                spriteBatch.FillRect(PrilerelResources.Blank, new Rectangle((int)(Position.X + cursorPosition.X), 
                    (int)(Position.Y + cursorPosition.Y), 2, (int)(Height - 4)), Scale, textColor * transition);
            }
            spriteBatch.DrawString(Font, TextData, Position/Scale + new Vector2(2, 2), Scale, textColor * transition);
        }

        /// <summary>
        /// Receives focus from the FocusManager when the user
        /// activates the entry
        /// </summary>
        public override bool HasFocus
        {
            get
            {
                // An entry counts as focused while it holds input focus even if the menu selection
                // has moved elsewhere.
                return HasInputFocus || base.HasFocus;
            }
            protected set
            {
                base.HasFocus = value;
            }
        }

        protected TextInput Input { get; private set; }

        /// <summary>
        /// Input is created lazily on focus and disposed on loss, so keystrokes are buffered only
        /// while this box is being edited.
        /// </summary>
        public bool SetFocus(bool focus)
        {
            HasInputFocus = focus;
            if (focus)
            {
                if (Input == null)
                {
                    Input = new TextInput();
                }
            }
            else
            {
                if (Input != null)
                {
                    Input.Dispose();
                    Input = null;
                }
            }
            return true;
        }
        
        public bool HasInputFocus { get; protected set; }
        protected StringBuilder TextData { get; private set; }
        
        /// <summary>
        /// Value returned when the textbox is rendered as a string
        /// </summary>
        public string Value
        {
            get
            {
                return TextData.ToString();
            }
            set
            {
                // Setting the value moves the cursor to the end so further typing appends.
                TextData.Set(value);
                CursorIndex = TextData.Length;
            }
        }

        protected int CursorIndex
        {
            get { return cursorIndex; }

            set
            {
                cursorIndex = value;
                // The cursor's X is the width of the text before it, e.g. index 3 of "abcdef"
                // measures "abc". The -5 on Y is discarded because only X is copied to
                // cursorPosition.
                Vector2 cursorOffset = Font.MeasureString(TextData.ToString(0, cursorIndex)) +
                    new Vector2(0, -5);
                cursorOffset *= Scale;
                cursorPosition.X = cursorOffset.X;
            }
        }
        
        protected Vector2 CursorPosition
        {
            get { return cursorPosition; }
        }

        protected bool CursorOn { get; private set; }

        public override string ToString()
        {
            return Value;
        }

        private void ToggleCursor()
        {
            CursorOn = !CursorOn;
        }
    }

    /// <summary>
    /// Determines which screen object has input focus
    /// </summary>
    public static class FocusManager
    {
        public static IInputFocus CurrentFocus { get; private set; }

        public static bool HandleInput(MenuScreen menuScreen, GameTime gameTime, InputState input)
        {
            if (CurrentFocus == null)
                return false;
            return CurrentFocus.HandleInput(menuScreen, gameTime, input);
        }

        /// <summary>
        /// Passing null, or an entry that is not IInputFocus, clears focus after telling the
        /// previous holder to release.
        /// </summary>
        public static void SetFocus(MenuEntry entry)
        {
            // Re-setting the current holder does nothing, so its TextInput is not disposed and
            // recreated.
            if (ReferenceEquals(entry, CurrentFocus))
                return;

            if (CurrentFocus != null)
                CurrentFocus.SetFocus(false);

            CurrentFocus = entry as IInputFocus;

            if (CurrentFocus != null)
                CurrentFocus.SetFocus(true);
        }
    }
}
