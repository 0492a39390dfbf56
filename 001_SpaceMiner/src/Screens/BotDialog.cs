/*
 * Dialog for the bot programs kept by the game world: a scroll list shows a Create New entry
 * followed by every stored script name, beside a panel of standard, material and macro buttons.
 * BotButtons stamps out buttons by kind, and AddMenuEntry scales each layout position before
 * adding the button. Scripts is taken from GameWorld.GAMEWORLD in the constructor, so a game world
 * must exist before the dialog is created.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects.BotScripts;
using Prilerel;
using Prilerel.Menu;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class BotDialog : BaseDialog
    {
        public const string CreateProgram = "Create New";

        /// <summary>
        /// Refers to the game world's own dictionary, so its keys are the program names listed.
        /// </summary>
        public Dictionary<string, BotScript> Scripts { get; private set; }
        private readonly ScrollList _ScrollList = new ScrollList(13);

        public BotDialog() : base(string.Empty)
        {
            InitializeBotDialog();
        }
        
        private void InitializeBotDialog()
        {
            Scripts = GameWorld.GAMEWORLD.botPrograms;
        }

        protected override BaseBackground GetBackground()
        {
            return new BotBackground();
        }

        public override void LoadContent()
        {
            base.LoadContent();
            BotCloseButton.Load(this, Content, new Vector2(1050, 100));

            MenuEntries.Add(_ScrollList);
            // Anchored at the top-left of the inner bounds.
            _ScrollList.Position = new Vector2(InnerBounds.X, InnerBounds.Y);
            
            // Textures are loaded each time content loads, then shared by every button added
            // below.
            BotButtons buttons = new BotButtons();
            buttons.LoadContent(this.Content);

            //Bottom row left corner
            AddMenuEntry(buttons, new Vector2(485, 360), "m", ButtonType.Standard);
            AddMenuEntry(buttons, new Vector2(560, 360), "a", ButtonType.Standard);
            AddMenuEntry(buttons, new Vector2(635, 360), "b", ButtonType.Standard);
            AddMenuEntry(buttons, new Vector2(710, 360), "l", ButtonType.Standard);
            AddMenuEntry(buttons, new Vector2(785, 360), "r", ButtonType.Standard);

            //Bottom row right corner            
            AddMenuEntry(buttons, new Vector2(520, 425), "f", ButtonType.Standard);
            AddMenuEntry(buttons, new Vector2(595, 425), "u", ButtonType.Standard);
            AddMenuEntry(buttons, new Vector2(670, 425), "d", ButtonType.Standard);
            AddMenuEntry(buttons, new Vector2(745, 425), "z", ButtonType.Standard);

            //Bottom code buttons
            AddMenuEntry(buttons, new Vector2(485, 500), "2", ButtonType.Material);
            AddMenuEntry(buttons, new Vector2(536, 500), "3", ButtonType.Material);
            AddMenuEntry(buttons, new Vector2(587, 500), "4", ButtonType.Material);
            AddMenuEntry(buttons, new Vector2(638, 500), "5", ButtonType.Material);
            AddMenuEntry(buttons, new Vector2(689, 500), "6", ButtonType.Material);
            AddMenuEntry(buttons, new Vector2(740, 500), "7", ButtonType.Material);
            AddMenuEntry(buttons, new Vector2(791, 500), "8", ButtonType.Material);

            //Bottom macros            
            AddMenuEntry(buttons, new Vector2(924, 351), "A", ButtonType.Macro);
            AddMenuEntry(buttons, new Vector2(977, 351), "B", ButtonType.Macro);
            AddMenuEntry(buttons, new Vector2(924, 397), "C", ButtonType.Macro);
            AddMenuEntry(buttons, new Vector2(977, 397), "D", ButtonType.Macro);
            AddMenuEntry(buttons, new Vector2(924, 443), "E", ButtonType.Macro);
            AddMenuEntry(buttons, new Vector2(977, 443), "F", ButtonType.Macro);
            AddMenuEntry(buttons, new Vector2(924, 490), "G", ButtonType.Macro);
            AddMenuEntry(buttons, new Vector2(977, 490), "H", ButtonType.Macro);            

            UpdateBotScriptList();
        }

        void AddMenuEntry(BotButtons buttons, Vector2 location, string text, ButtonType type)
        {
            Button button = buttons.GetButton(type, text);
            // With a uniform scale of 0.5, the layout point (485, 360) lands at (242.5, 180).
            button.Position = location * Prilerel.Screens.GameScreen.Scale;
            AddButton(button);
        }

        private void UpdateBotScriptList()
        {
            // Capacity allows for the Create New entry that always comes first, ahead of the
            // script names in dictionary order.
            var entries = new List<MenuEntry>(Scripts.Count + 1);
            entries.Add(new Text(Font, CreateProgram));
            foreach (string s in Scripts.Keys)
            {
                entries.Add(new Text(Font, s));
            }
            // The whole list is replaced, so calling this again rebuilds it from the current
            // scripts.
            _ScrollList.Items = entries;
        }
    }

    public class BotButtons
    {
        /// <summary>
        /// Four textures for each button kind: up, down, over, then the up texture again in the
        /// fourth slot.
        /// </summary>
        Dictionary<ButtonType, List<Texture2D>> textures = new Dictionary<ButtonType,List<Texture2D>>();

        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            List<Texture2D> lst = new List<Texture2D>(4);
            Texture2D buttonDown = content.Load<Texture2D>(@"BotScreen\buttonUp");
            lst.Add(buttonDown);
            lst.Add(content.Load<Texture2D>(@"BotScreen\buttonDown"));
            lst.Add(content.Load<Texture2D>(@"BotScreen\buttonOver"));
            lst.Add(buttonDown);
            textures[ButtonType.Standard] = lst;

            lst = new List<Texture2D>(4);
            buttonDown = content.Load<Texture2D>(@"BotScreen\macroUp");
            lst.Add(buttonDown);
            lst.Add(content.Load<Texture2D>(@"BotScreen\macroDown"));
            lst.Add(content.Load<Texture2D>(@"BotScreen\macroOver"));
            lst.Add(buttonDown);
            textures[ButtonType.Macro] = lst;

            lst = new List<Texture2D>(4);
            buttonDown = content.Load<Texture2D>(@"BotScreen\materialUp");
            lst.Add(buttonDown);
            lst.Add(content.Load<Texture2D>(@"BotScreen\materialDown"));
            lst.Add(content.Load<Texture2D>(@"BotScreen\materialOver"));
            lst.Add(buttonDown);
            textures[ButtonType.Material] = lst;
        }

        public Button GetButton(ButtonType type, string text)
        {
            // Throws KeyNotFoundException for a kind not loaded by LoadContent; each call makes a
            // new Button over the shared textures.
            var lst = textures[type];
            return new Button(XenoMinerFonts.AlienFontBmp, text, lst[0], lst[1], lst[2], lst[3]);
        }
    }
}
