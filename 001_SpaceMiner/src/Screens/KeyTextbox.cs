/*
 * Textbox for binding one key: it shows the chosen key as a padded label and highlights it while
 * focused. Special keys come through HandleInput, checked against a table of readable names.
 * Printable characters come through HandleKeyInput from the input buffer and are cast straight to
 * Keys. Both routes go through the Key setter, which rewrites the text and flags the highlight
 * rectangle for recalculation in DrawText.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class KeyTextbox : Textbox
    {
        private Keys _key;
        private Rectangle displayRect;
        private bool calcRect = true;
        /// <summary>
        /// Readable labels for keys that have no printable character or whose enum name would read
        /// poorly, such as OemComma shown as ",".
        /// </summary>
        Dictionary<Keys, string> keys = new Dictionary<Keys, string>()
        {
            {Keys.LeftShift, "L Shift"},
            {Keys.RightShift, "R Shift"},
            {Keys.LeftAlt, "L Alt"},
            {Keys.RightAlt, "R Alt"},
            {Keys.LeftControl, "L Control"},
            {Keys.RightControl, "R Control"},
            {Keys.Tab, "Tab"},
            {Keys.Left, "Left"},
            {Keys.Right, "Right"},
            {Keys.Back, "Backspace"},
            {Keys.Delete, "Delete"},
            {Keys.Up, "Up"},
            {Keys.Down, "Down"},
            {Keys.OemOpenBrackets, "["},
            {Keys.OemCloseBrackets, "]"},
            {Keys.OemComma, ","},
            {Keys.OemPeriod, "."},
            {Keys.OemSemicolon, ";"},
            {Keys.OemQuotes, "'"},
            {Keys.OemQuestion, "?"},
            {Keys.OemMinus, "-"},
            {Keys.Space, "Space"},
            {Keys.OemPlus, "="},
            {Keys.F1, "F1"},
            {Keys.F2, "F2"},
            {Keys.F3, "F3"},
            {Keys.F4, "F4"},
            {Keys.F5, "F5"},
            {Keys.F6, "F6"},
            {Keys.F7, "F7"},
            {Keys.F8, "F8"},
            {Keys.F9, "F9"},
            {Keys.F10, "F10"},
            {Keys.F11, "F11"},
            {Keys.F12, "F12"},
            {Keys.CapsLock, "Caps"},
            {Keys.OemTilde, "~"}
        };

        public KeyTextbox(SpriteFont font)
            : base(font, 116)
        {
            MaxLength = 1;
            TextFilter = Textbox.Filter.None;
        }

        public Keys Key
        {
            get { return _key; }
            set {
                _key = value;
                // Keys without a label fall back to the upper-cased enum name, e.g. Keys.Q gives
                // "Q" and Keys.D5 gives "D5".
                if (keys.ContainsKey(value))
                    SetValue(keys[value]);
                else
                    SetValue(value.ToString().ToUpper());
            }
        }

        protected override bool HandleInput(InputState input, PlayerIndex playerIndex)
        {
            // Only the keys in the table are polled here; everything else reaches the box as
            // characters through HandleKeyInput.
            foreach (Keys key in keys.Keys)
                if (input.IsNewKeyPress(key, playerIndex))
                { Key = key; return true;}
            return false;
        }
        
        private void SetValue(string value)
        {
            // Text is reset to two spaces and the label inserted between them, so "Tab" becomes "
            // Tab " with a space on each side.
            TextData.Set("  ");
            TextData.Insert(1, value);
            // The rendered width has changed, so DrawText must re-measure before drawing the
            // highlight.
            calcRect = true;
        }

        private void SetValue(char value)
        {
            TextData.Set("  ");
            TextData.Insert(1, value);
            calcRect = true;
        }

        protected override bool HandleKeyInput()
        {
            int length = Input.Buffer.Length;
            if (length > 0)
            {
                // Only the last buffered character counts; earlier ones are dropped when the
                // buffer is cleared.
                char last = Input.Buffer[length - 1];
                if (FilterKey(last))
                {
                    char value = char.ToUpper(last);
                    // XNA letter and digit Keys values equal their upper-case character codes, so
                    // 'q' becomes 'Q' (81), which is Keys.Q.
                    Key = (Keys)value;
                }
                // Clearing the buffer stops characters piling up between calls.
                Input.Buffer.Clear();
            }
            return true;
        }
        
        protected override void DrawText(SpriteBatch spriteBatch, Color textColor, float transitionAlpha)
        {
            if (HasInputFocus && CursorOn)
            {
                if(calcRect)
                {
                    // Position is divided by MenuEntry.Scale because Draw multiplies by that scale
                    // again; the width follows the measured text.
                    displayRect = new Rectangle((int)(Position.X/MenuEntry.Scale + 2), 
                        (int)(Position.Y/MenuEntry.Scale + CursorPosition.Y),
                        (int)Font.MeasureString(TextData).X,
                        (int)(Height - 4));
                    calcRect = false;
                }
                // Highlight behind the label, drawn at 40% of the text colour's alpha while the
                // box has focus and the cursor is on.
                spriteBatch.Draw(PrilerelResources.Blank, displayRect, null, MenuEntry.Scale, textColor * transitionAlpha * 0.4f);
            }
            spriteBatch.DrawString(Font, TextData, Position / MenuEntry.Scale + new Vector2(2, 2), MenuEntry.Scale, textColor * transitionAlpha);
        }
    }
}
