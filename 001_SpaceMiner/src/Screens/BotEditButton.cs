/*
 * One button on the bot editing screen: a command letter or digit, a macro A to H, an item type
 * slot, or the repeat toggle. Load must run before any button is built, because the constructor
 * and Draw read textures from static dictionaries. Those dictionaries are keyed by the button's
 * text, or by Macro_ plus the letter for macro buttons. Each button stores its scaled position and
 * a hit rectangle for mouse tests. It also holds references to the buttons left, right, above and
 * below it. It draws itself in a pressed, selected, passively selected or plain state.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

#endregion

namespace SpaceMiner.Screens
{
    public class BotEditButton
    {
        #region fields

        /// <summary>
        /// Draw has branches only for AddChar, ItemType, Macro and SetRepeat. A button with any
        /// other action draws nothing here.
        /// </summary>
        public enum BotMenuActions
        {
            AddChar,
            SetRepeat,
            ChangeName,
            Save,
            Cancel,
            Macro,
            ItemType,
            BackSpace,
        }

        #endregion

        #region properties

        public bool isSelected;
        public bool isOn;
        bool isAvailable;

        /// <summary>
        /// When set, the selected texture is drawn tinted gray, but only for AddChar and Macro
        /// buttons.
        /// </summary>
        public bool passiveSelected;

        Vector2 position;
        readonly SpriteFont smallFont = GameFonts.SmallFont;
        readonly SpriteFont font = XenoMinerFonts.AlienFontBmp;
        /// <summary>
        /// Seconds left to show the pressed texture. Draw counts it down by frame time, so setting
        /// it to 0.2 shows the pressed look for about 0.2 seconds of drawn frames.
        /// </summary>
        public float PressedDelay = 0;
        private string text;
        public BotMenuActions buttonAction;

        //Buttons around the button
        public BotEditButton leftButton, rightButton, upButton, downButton;
        
        /// <summary>
        /// These dictionaries are shared by every button and filled by Load. Their keys are the
        /// letters and digits, plus Macro_A to Macro_H.
        /// </summary>
        public static Dictionary<string, Texture2D> _charButtonTex = new Dictionary<string, Texture2D>();
        public static Dictionary<string, Texture2D> _charButtonSelectedTex = new Dictionary<string, Texture2D>();
        public static Dictionary<string, Texture2D> _charButtonPressedTex = new Dictionary<string, Texture2D>();

        /// <summary>
        /// The scale is read from GlobalHelpers.GameScale when the button is created, and it
        /// multiplies both the position and the size of the bounds.
        /// </summary>
        private float scale = GlobalHelpers.GameScale;

        public static Texture2D _repeatTexOnSelected,
            _repeatTexOffSelected,
            _repeatTexOnUnselected,
            _repeatTexOffUnselected;

        public static void Load(ContentManager contentManager)
        {
            string[] charArray = new string[] {"m", "a", "b", "l", "r", "f", "u", "d", "z", "1", "2", "3", "4", "5", "6", "7", "8", 
                "Macro_A", "Macro_B", "Macro_C", "Macro_D", "Macro_E", "Macro_F", "Macro_G", "Macro_H" };
            foreach (var charItem in charArray)
            {
                // A load failure is swallowed for that key only. The three adds run in order, so a
                // missing Selected texture still leaves that key's Unselected entry in place. A
                // second call to Load throws on every duplicate key, is caught, and keeps the
                // first textures.
                try
                {
                    _charButtonTex.Add(charItem, contentManager.Load<Texture2D>(@"BotScreen\" + charItem + "_Unselected"));
                    _charButtonSelectedTex.Add(charItem, contentManager.Load<Texture2D>(@"BotScreen\" + charItem + "_Selected"));
                    _charButtonPressedTex.Add(charItem, contentManager.Load<Texture2D>(@"BotScreen\" + charItem + "_Pressed"));
                }
                catch { }
            }

            // The repeat textures load outside the try, so a missing one throws out of Load.
            _repeatTexOnSelected = contentManager.Load<Texture2D>(@"BotScreen\Repeat_Button_On_Selected");
            _repeatTexOffSelected = contentManager.Load<Texture2D>(@"BotScreen\Repeat_Button_Off_Selected");
            _repeatTexOnUnselected = contentManager.Load<Texture2D>(@"BotScreen\Repeat_Button_On_Unselected");
            _repeatTexOffUnselected = contentManager.Load<Texture2D>(@"BotScreen\Repeat_Button_Off_Unselected");
        }


        public Rectangle Bounds
        {
            get; private set;
        }

        #endregion

        #region  constructors

        public BotEditButton(Vector2 position, string let, bool avail, BotMenuActions action)
        {
            // The position is stored already scaled; for example, (100, 50) at a game scale of 2
            // becomes (200, 100).
            this.position = new Vector2(position.X * scale, position.Y * scale);
            text = let;
            isAvailable = avail;
            this.buttonAction = action;

            // Macro buttons are built with just the letter, such as B, and map to the Macro_B
            // textures. Every other button, the repeat toggle included, needs its text as a key in
            // _charButtonTex, or the indexer below throws.
            string textureKey = (buttonAction == BotMenuActions.Macro) ? "Macro_" + let : let;

            Texture2D tex = _charButtonTex[textureKey];
            // The bounds use the unselected texture's size times scale, so hit tests cover the
            // same area the button is drawn at.
            Bounds = new Rectangle((int)this.position.X, (int)this.position.Y, (int)(tex.Width * scale), (int)(tex.Height * scale));
        }

        #endregion

        public bool Contains(Vector2 position)
        {
            // The point is truncated to whole pixels before the rectangle test.
            return Bounds.Contains(new Point((int)position.X, (int)position.Y));
        }

        public bool CanSelect()
        {
            return isAvailable;
        }

        /// <summary>
        /// Returns the text given at construction. For a macro button this is the bare letter,
        /// without the Macro_ prefix.
        /// </summary>
        public string Choose()
        {
            return text;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (buttonAction == BotMenuActions.AddChar)
            {
                // The pressed state wins over selected, and selected wins over passive.
                // PressedDelay only counts down while the button is being drawn.
                if (PressedDelay > 0)
                {
                    PressedDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    spriteBatch.Draw(_charButtonPressedTex[text], position, scale, Color.White);
                }
                else if (isSelected)
                {
                    spriteBatch.Draw(_charButtonSelectedTex[text], position, scale, Color.White);
                }
                else if (passiveSelected)
                {
                    spriteBatch.Draw(_charButtonSelectedTex[text], position, scale, Color.Gray);
                }
                else //non selected letters
                {
                    spriteBatch.Draw(_charButtonTex[text], position, scale, Color.White);
                }
            }

            // Item type buttons have no passive state, so passiveSelected has no effect on them.
            if (buttonAction == BotMenuActions.ItemType)
            {

                if (PressedDelay > 0)
                {
                    PressedDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    spriteBatch.Draw(_charButtonPressedTex[text], position, scale, Color.White);
                }
                else if (isSelected)
                {
                    spriteBatch.Draw(_charButtonSelectedTex[text], position, scale, Color.White);
                }
                else  //non selected letters
                {
                    spriteBatch.Draw(_charButtonTex[text], position, scale, Color.White);
                }
            }

            if (buttonAction == BotMenuActions.Macro)
            {
                if (PressedDelay > 0)
                {
                    PressedDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    spriteBatch.Draw(_charButtonPressedTex["Macro_" + text], position, scale, Color.White);
                }
                else if (isSelected)
                {
                    spriteBatch.Draw(_charButtonSelectedTex["Macro_" + text], position, scale, Color.White);
                }
                else if (passiveSelected)
                {
                    spriteBatch.Draw(_charButtonSelectedTex["Macro_" + text], position, scale, Color.Gray);
                }
                else //non selected letters
                {
                    spriteBatch.Draw(_charButtonTex["Macro_" + text], position, scale, Color.White);
                }
            }

            // The repeat toggle picks from its own four textures by isOn and isSelected. It
            // ignores PressedDelay.
            if (buttonAction == BotMenuActions.SetRepeat)
            {
                if (isOn)
                {
                    spriteBatch.Draw(isSelected ? _repeatTexOnSelected : _repeatTexOnUnselected, position, scale, Color.White);
                }
                else
                {
                    spriteBatch.Draw(isSelected ? _repeatTexOffSelected : _repeatTexOffUnselected, position, scale, Color.White);
                }
            }
        }
    }
}
