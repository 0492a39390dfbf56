/*
 * Shows a popup that lists the game's bot scripts and lets the player give one to a bot, create,
 * rename or delete scripts, and edit a script's command string or its lettered macros. The screen
 * is always in one of three modes (ProgramList, EditProgram, EditMacro); HandleInput sends input
 * to a handler for the current mode, and DrawScreen draws the list, the edited text with a
 * blinking cursor, and a grid of edit buttons. Edits go into the _input string at _cursorPosition,
 * and saving validates it through BotScript and writes it into a script object held in the game
 * world's own dictionary. Program text starts with a flag character that is read into _repeated,
 * so program-mode cursor and display code skip index 0 while macro mode does not. Assigning Mode
 * refreshes the Save and Cancel buttons, so LoadContent must create them before Mode is first set.
 */
#region Using Statements
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using MessageBox = Prilerel.Screens.Menu.MessageBox;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.BotScripts;
using SpaceMiner.GameObjects.Items;
using AiLab;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel.Audio;

#endregion

namespace SpaceMiner.Screens
{
    /// <summary>
    /// The screen is a popup which displays the bots
    /// program and allows it to be re-written.
    /// </summary>
    public class BotScreen : MenuScreen 
    {
        #region Fields

        #region Private Variables

        //Used our the backdrop's opacity
        private const float fades = 0.7f;

        #endregion

        #region Public Variables

        

        #endregion

        #region Protected Variables

        /// <summary>
        /// Font for the program list; AddProgram also measures names with it to shorten them and to
        /// size their hit rectangles.
        /// </summary>
        private readonly SpriteFont _popupFont = GameFonts.SmallFont;

        /// <summary>
        /// Holds Save at index 0 and Cancel at index 1, as LoadContent adds them; UpdateMouseMenu,
        /// OnCancel and UpdateButtons reach Save by index 0.
        /// </summary>
        private readonly List<Button> _buttons = new List<Button>();

        /// <summary>
        /// List order: UpdateMenuEntries puts the "Create New" row at index 0, and the rest are
        /// script names in Scripts.Values order, which are also the keys used to look scripts up.
        /// </summary>
        private List<string> _menuEntries = new List<string>();

        /// <summary>
        /// Hit rectangles kept in step with _menuEntries; entry k is laid out at y = 140 + 20k
        /// before scaling.
        /// </summary>
        private List<Rectangle> _menuRectangles = new List<Rectangle>();

        private Texture2D _botBackground = StaticResources.BotBackground;

        #endregion

        #region Readonly Variables
        
        /// <summary>
        /// Font for the edited text; WordWrapper also uses it to wrap that text at 590 units.
        /// </summary>
        private readonly SpriteFont AlienFont = XenoMinerFonts.AlienFontBmp;
              

        #endregion

        #region Internal Variables

        /// <summary>
        /// Insertion point in _input. In program mode it stays at 1 or more, so the flag at index 0
        /// cannot be passed or deleted; macro mode allows 0.
        /// </summary>
        protected int _cursorPosition = 1;

        #endregion

        #region Constant Variables

        #endregion

        #region Private Variables

        /// <summary>
        /// Text being edited. For a program, its first character is the repeat flag ('0' or '1')
        /// and the commands follow it; for a macro, it holds only commands.
        /// </summary>
        private string _input = "";

        // Repeat flag
        private bool _repeated = false;

        // Data holders
        private List<BotEditButton> _buttonList = new List<BotEditButton>();
        /// <summary>
        /// Context-menu buttons drawn along the bottom; HandleInput clears this list every frame.
        /// </summary>
        private List<MenuEntry> _contextMenu = new List<MenuEntry>();
        /// <summary>
        /// Maps a full script name to the text actually drawn, which may be cut short and end in
        /// "..."; each name's entry is overwritten, and the table is never cleared.
        /// </summary>
        private Dictionary<string, string> _shortenTable = new Dictionary<string, string>();

        #endregion

        #region Private Automated Variables

        /// <summary>
        /// All the current bot programs
        /// </summary>
        public Dictionary<string, BotScript> Scripts { get; private set; }

        /// <summary>
        /// Update data handler
        /// </summary>
        private BotScreen.ProgramMode Mode {
            get { return _Mode; }
            // Leaving macro mode drops the reference to the macro button being edited. Every
            // assignment runs UpdateButtons, which indexes _buttons[0], so LoadContent must have
            // run first.
            set {
                _Mode = value; // Automatically re-writes the buttons
                if (_Mode != ProgramMode.EditMacro) {
                    _macroButton = null;
                }
                UpdateButtons();
            }
        }

        #endregion

        #region Private Automated Variables

        Texture2D _dialogueBackground;

        Texture2D _editIcon;

        Texture2D _selectIcon;

        Texture2D _dpadCursorIcon;

        Texture2D _exitIcon;

        Texture2D _saveIcon;

        Texture2D _cancelIcon;

        Texture2D _deleteIcon;

        Texture2D _renameIcon;

        Texture2D _backDeleteIcon;

        // Macro buttons
        private char _macroName;
        /// <summary>
        /// Button under the d-pad or mouse cursor; it is null after the mouse moves off all
        /// buttons.
        /// </summary>
        private BotEditButton _selectedButton;
        /// <summary>
        /// Macro button whose macro is open in EditMacro mode; it is drawn as passively selected
        /// and skipped by mouse hit tests.
        /// </summary>
        private BotEditButton _macroButton;
        /// <summary>
        /// Script opened by EnterEditProgram; save, macro and sensor-type operations all act on it.
        /// </summary>
        private BotScript _currentScript;
        private readonly BotItem _bot;

        /// <summary>
        /// Row in _menuEntries under the list cursor; 0 is the "Create New" row.
        /// </summary>
        private int _selectedIndex = 0;
        /// <summary>
        /// First visible list row; at most 20 rows are drawn starting from here.
        /// </summary>
        private int _firstEntry = 0;

        /// <summary>
        /// Number of wrapped text rows scrolled past in the editor; six rows are visible.
        /// </summary>
        private int _scrollOffset = 0;

        private ProgramMode _Mode = ProgramMode.ProgramList;

        #endregion

        #region Enums

        /// <summary>
        /// ProgramList browses the scripts, EditProgram edits one script's command string, and
        /// EditMacro edits one macro of that script.
        /// </summary>
        public enum ProgramMode {
            ProgramList,
            EditProgram,
            EditMacro
        }

        #endregion

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public BotScreen(BotItem bot) {
            this._bot = bot;
            this.IsPopup = true;
            this.TransitionOnTime = TimeSpan.FromSeconds(1.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.1);

            // Scripts must be fetched first, because the menu entries are built from
            // Scripts.Values.
            GetBotProgramsFromGame();
            UpdateMenuEntries();
            LoadButtons();

            // These labels match the strings GetContextMenu returns; "Edit" goes through DoAction
            // to whatever the current mode edits.
            AddContext("Edit", DoAction);
            AddContext("Rename", RenameProgram);
            AddContext("Delete", DeleteProgram);
        }

        private Dictionary<string, BotScript> GetScriptsFromGame() {
            // Without a game world this returns null; otherwise it returns the world's own
            // dictionary, so changes made through Scripts are changes to the game's scripts.
            if (GameWorld.GAMEWORLD == null) {
                return null;
            }
            return GameWorld.GAMEWORLD.botPrograms;
        }

        private void GetBotProgramsFromGame() {
            Scripts = GetScriptsFromGame();
        }

        #region Menu Positions

        /// <summary>
        /// Rebuilds the list from scratch, which is needed after any add, rename or delete so that
        /// indices match Scripts again.
        /// </summary>
        private void UpdateMenuEntries() {
            _menuEntries.Clear();
            _menuRectangles.Clear();

            AddProgram("Create New");
            foreach (var prgm in Scripts.Values) {
                AddProgram(prgm.Name);
            }
        }

        private void AddProgram(string name) {
            _menuEntries.Add(name);

            // Shorten text if too long
            string text = name;
            int length = text.Length;
            // Shortens the name until it fits within 168 units. The first pass keeps all but the
            // last four characters and adds "...", and each later pass drops one more; a
            // 20-character name is tried as 16 characters plus "...", then 15 plus "...", and so
            // on.
            while (_popupFont.MeasureString(text).X > 168) {
                text = name.Substring(0, length - 1 - 3) + "...";
                length--;
            }

            _shortenTable[name] = text;

            // The rectangle is built at the entry's position in the full list, not at its visible
            // row; ProgramListMouseSelect corrects Y for scrolling.
            int y = 140 + _menuRectangles.Count * 20;
            Vector2 size = this._popupFont.MeasureString(text);
            _menuRectangles.Add(new Rectangle(203, y, (int)size.X, (int)size.Y).Scale(GameScreen.Scale, false));
        }

        private string GetProgramText(int index) {
            var t = _menuEntries[index];
            // TryGetValue sets t to null when the name is missing, and the next line turns that
            // into an empty string.
            _shortenTable.TryGetValue(t, out t);
            return t ?? "";
        }
        #endregion

        #region Macro Buttons


        /// <summary>
        /// Builds 24 edit buttons in three groups and links each one to a neighbour in every
        /// direction for d-pad movement. The links wrap around (mac1's right neighbour is
        /// northButton, seven's right is mac6), so every move lands on a button.
        /// </summary>
        private void LoadButtons() {
            _buttonList = new List<BotEditButton>();

            // Instruction buttons
            BotEditButton northButton = new BotEditButton(new Vector2(485, 360), "m", true, BotEditButton.BotMenuActions.AddChar);
            BotEditButton eastButton = new BotEditButton(new Vector2(560, 360), "a", true, BotEditButton.BotMenuActions.AddChar);
            BotEditButton westButton = new BotEditButton(new Vector2(635, 360), "b", true, BotEditButton.BotMenuActions.AddChar);
            BotEditButton southButton = new BotEditButton(new Vector2(710, 360), "l", true, BotEditButton.BotMenuActions.AddChar);
            BotEditButton turnButton = new BotEditButton(new Vector2(785, 360), "r", true, BotEditButton.BotMenuActions.AddChar);
            BotEditButton retrieveButton = new BotEditButton(new Vector2(520, 425), "f", true, BotEditButton.BotMenuActions.AddChar);
            BotEditButton amplifyButton = new BotEditButton(new Vector2(595, 425), "u", true, BotEditButton.BotMenuActions.AddChar);
            BotEditButton jetButton = new BotEditButton(new Vector2(670, 425), "d", true, BotEditButton.BotMenuActions.AddChar);
            BotEditButton darkButton = new BotEditButton(new Vector2(745, 425), "z", true, BotEditButton.BotMenuActions.AddChar);

            // Voxel sensor buttons
            BotEditButton one = new BotEditButton(new Vector2(485, 500), "2", true, BotEditButton.BotMenuActions.ItemType);
            BotEditButton two = new BotEditButton(new Vector2(536, 500), "3", true, BotEditButton.BotMenuActions.ItemType);
            BotEditButton three = new BotEditButton(new Vector2(587, 500), "4", true, BotEditButton.BotMenuActions.ItemType);
            BotEditButton four = new BotEditButton(new Vector2(638, 500), "5", true, BotEditButton.BotMenuActions.ItemType);
            BotEditButton five = new BotEditButton(new Vector2(689, 500), "6", true, BotEditButton.BotMenuActions.ItemType);
            BotEditButton six = new BotEditButton(new Vector2(740, 500), "7", true, BotEditButton.BotMenuActions.ItemType);
            BotEditButton seven = new BotEditButton(new Vector2(791, 500), "8", true, BotEditButton.BotMenuActions.ItemType);

            // Macro buttons
            BotEditButton mac0 = new BotEditButton(new Vector2(924, 351), "A", true, BotEditButton.BotMenuActions.Macro);
            BotEditButton mac1 = new BotEditButton(new Vector2(977, 351), "B", true, BotEditButton.BotMenuActions.Macro);
            BotEditButton mac2 = new BotEditButton(new Vector2(924, 397), "C", true, BotEditButton.BotMenuActions.Macro);
            BotEditButton mac3 = new BotEditButton(new Vector2(977, 397), "D", true, BotEditButton.BotMenuActions.Macro);
            BotEditButton mac4 = new BotEditButton(new Vector2(924, 443), "E", true, BotEditButton.BotMenuActions.Macro);
            BotEditButton mac5 = new BotEditButton(new Vector2(977, 443), "F", true, BotEditButton.BotMenuActions.Macro);
            BotEditButton mac6 = new BotEditButton(new Vector2(924, 490), "G", true, BotEditButton.BotMenuActions.Macro);
            BotEditButton mac7 = new BotEditButton(new Vector2(977, 490), "H", true, BotEditButton.BotMenuActions.Macro);

            // Instruction connections
            northButton.rightButton = eastButton;
            eastButton.rightButton = westButton;
            westButton.rightButton = southButton;
            southButton.rightButton = turnButton;
            turnButton.rightButton = mac0;
            retrieveButton.rightButton = amplifyButton;
            amplifyButton.rightButton = jetButton;
            jetButton.rightButton = darkButton;
            darkButton.rightButton = mac4;
            mac0.rightButton = mac1;
            mac1.rightButton = northButton;
            mac2.rightButton = mac3;
            mac3.rightButton = northButton;
            mac4.rightButton = mac5;
            mac5.rightButton = retrieveButton;
            mac6.rightButton = mac7;
            mac7.rightButton = one;
            one.rightButton = two;
            two.rightButton = three;
            three.rightButton = four;
            four.rightButton = five;
            five.rightButton = six;
            six.rightButton = seven;
            seven.rightButton = mac6;

            // Left links run in the opposite direction to the right links, so pressing left after
            // right returns to the same button.
            northButton.leftButton = mac1;
            eastButton.leftButton = northButton;
            westButton.leftButton = eastButton;
            southButton.leftButton = westButton;
            turnButton.leftButton = southButton;
            retrieveButton.leftButton = mac5;
            amplifyButton.leftButton = retrieveButton;
            jetButton.leftButton = amplifyButton;
            darkButton.leftButton = jetButton;
            mac0.leftButton = turnButton;
            mac1.leftButton = mac0;
            mac2.leftButton = turnButton;
            mac3.leftButton = mac2;
            mac4.leftButton = darkButton;
            mac5.leftButton = mac4;
            mac6.leftButton = seven;
            mac7.leftButton = mac6;
            one.leftButton = mac7;
            two.leftButton = one;
            three.leftButton = two;
            four.leftButton = three;
            five.leftButton = four;
            six.leftButton = five;
            seven.leftButton = six;

            // Up and down links join rows of different lengths, so several buttons share a target;
            // for example, one and two both go up to retrieveButton.
            northButton.upButton = one;
            eastButton.upButton = three;
            westButton.upButton = four;
            southButton.upButton = five;
            turnButton.upButton = seven;
            retrieveButton.upButton = northButton;
            amplifyButton.upButton = eastButton;
            jetButton.upButton = westButton;
            darkButton.upButton = southButton;
            mac0.upButton = mac6;
            mac1.upButton = mac7;
            mac2.upButton = mac0;
            mac3.upButton = mac1;
            mac4.upButton = mac2;
            mac5.upButton = mac3;
            mac6.upButton = mac4;
            mac7.upButton = mac5;
            one.upButton = retrieveButton;
            two.upButton = retrieveButton;
            three.upButton = amplifyButton;
            four.upButton = amplifyButton;
            five.upButton = jetButton;
            six.upButton = jetButton;
            seven.upButton = darkButton;

            northButton.downButton = retrieveButton;
            eastButton.downButton = amplifyButton;
            westButton.downButton = jetButton;
            southButton.downButton = darkButton;
            // turnButton and southButton both go down to darkButton, because the row below has one
            // button fewer.
            turnButton.downButton = darkButton;
            retrieveButton.downButton = one;
            amplifyButton.downButton = three;
            jetButton.downButton = five;
            darkButton.downButton = seven;
            mac0.downButton = mac2;
            mac1.downButton = mac3;
            mac2.downButton = mac4;
            mac3.downButton = mac5;
            mac4.downButton = mac6;
            mac5.downButton = mac7;
            mac6.downButton = mac0;
            mac7.downButton = mac1;
            one.downButton = northButton;
            two.downButton = northButton;
            three.downButton = eastButton;
            four.downButton = westButton;
            five.downButton = southButton;
            six.downButton = southButton;
            seven.downButton = turnButton;

            _selectedButton = northButton;

            // This order decides which button BotMouseSelect picks first, and it makes
            // _buttonList[0] the north button that EnterEditMacro selects.
            _buttonList.Add(northButton);
            _buttonList.Add(eastButton);
            _buttonList.Add(westButton);
            _buttonList.Add(southButton);
            _buttonList.Add(turnButton);
            _buttonList.Add(retrieveButton);
            _buttonList.Add(amplifyButton);
            _buttonList.Add(jetButton);
            _buttonList.Add(darkButton);
            _buttonList.Add(one);
            _buttonList.Add(two);
            _buttonList.Add(three);
            _buttonList.Add(four);
            _buttonList.Add(five);
            _buttonList.Add(six);
            _buttonList.Add(seven);
            _buttonList.Add(mac0);
            _buttonList.Add(mac1);
            _buttonList.Add(mac2);
            _buttonList.Add(mac3);
            _buttonList.Add(mac4);
            _buttonList.Add(mac5);
            _buttonList.Add(mac6);
            _buttonList.Add(mac7);
            _selectedButton = northButton;
        }
        #endregion

        #endregion

        #region Handle Input

        /// <summary>
        /// Loads the textures and creates the save and cancel buttons.
        /// </summary>
        public override void LoadContent() {
            ContentManager content = Content;

            _dialogueBackground = content.Load<Texture2D>("BotScreen\\dialogue-bkg");
            _editIcon = content.Load<Texture2D>("ButtonTextures\\y-edit");
            _selectIcon = content.Load<Texture2D>("ButtonTextures\\a-select");
            _saveIcon = content.Load<Texture2D>("ButtonTextures\\a-save");
            _dpadCursorIcon = content.Load<Texture2D>("ButtonTextures\\dpad-cursor");
            _exitIcon = content.Load<Texture2D>("ButtonTextures\\b-exit");
            _cancelIcon = content.Load<Texture2D>("ButtonTextures\\b-cancel");
            _deleteIcon = content.Load<Texture2D>("ButtonTextures\\x-delete");
            _backDeleteIcon = content.Load<Texture2D>("ButtonTextures\\back-delete");
            _renameIcon = content.Load<Texture2D>("ButtonTextures\\x-rename");

            BotCloseButton.Load(this, content, new Vector2(1050, 100));
            
            // Create the choices
            var saveButton = new Button(Font, "Save");
            saveButton.OnSelected += OnSaveButton;
            var cancelButton = new Button(Font, "Cancel");
            cancelButton.OnSelected += OnCancelButton;

            _buttons.Add(saveButton);
            _buttons.Add(cancelButton);
            Vector2 position = new Vector2(305, 578);

            // Lays the buttons out left to right from (305, 578) with a 50-unit gap, then scales
            // them; they start hidden, and UpdateButtons shows them outside list mode.
            foreach (var menubutton in _buttons) {
                AddMouseEntry(menubutton);
                menubutton.Visible = false;
                menubutton.Position = position * GameScreen.Scale;
                position.X += menubutton.Width + 50;
            }

            // Assigning Mode here runs UpdateButtons now that _buttons holds both entries.
            Mode = ProgramMode.ProgramList;
        }

        protected virtual void MoveCursorLeft() {
            // A floor of 1 keeps the cursor after the program's flag character.
            _cursorPosition = Math.Max(1, _cursorPosition - 1);
        }

        protected virtual void MoveCursorRight() {
            // Capped at the string length, so the cursor can sit after the last character but not
            // beyond it.
            _cursorPosition = Math.Min(_cursorPosition + 1, _input.Length);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            // Always passes false for coveredByOtherScreen, so the base update treats this screen
            // as uncovered even while a message box sits on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        protected override void UpdateMouseMenu(GameTime gameTime) {
            if (_currentScript != null) {
                if (Mode == ProgramMode.EditMacro) {
                    // Save is enabled only while the edited text differs from what is stored, so
                    // unchanged text cannot be saved; OnCancel uses the same flag to detect
                    // unsaved edits.
                    _buttons[0].IsEnabled = _currentScript.GetMacro(_macroName) != _input;
                } else {
                    _buttons[0].IsEnabled = _currentScript.botScript != _input;
                }
            }
            base.UpdateMouseMenu(gameTime);
        }

        /// <summary>
        /// Handle user input for the bot program menu system.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="input"></param>
        /// 
        public override void HandleInput(GameTime gameTime, InputState input) {
            HandleMouse(gameTime, input);
            // Cleared every frame before the mode handlers run.
            _contextMenu.Clear();
            PlayerIndex playerIndex;

            // Cancel is handled here for the list and program modes and returns before the
            // mode-specific handlers run. Macro mode handles its own cancel.
            if (Mode != ProgramMode.EditMacro && input.IsMenuCancel(ControllingPlayer, out playerIndex)) {
                OnCancel(playerIndex);
                return;
            } 
            
            switch (Mode) {
                case ProgramMode.ProgramList:
                    HandleBotProgramListInput(input);
                    break;
                case ProgramMode.EditProgram:
                    HandleBotProgramInput(input);
                    break;
                case ProgramMode.EditMacro:
                    HandleMacroInput(input);
                    break;
            }
        }

        private void HandleBotProgramListInput(InputState input) {
            PlayerIndex playerIndex;

            // Check for a mouse selection
            ProgramListMouseSelect(input);

            // X renames the selected script and the back button deletes it; both methods return
            // early or ask for confirmation on their own.
            if (input.IsMenuXButton(ControllingPlayer, out playerIndex)) {
                RenameProgram();
            }

            if (input.IsBackButtonPress(ControllingPlayer, out playerIndex)) {
                DeleteProgram();
            }

            if (input.IsMenuDown(ControllingPlayer)) {
                AudioManager.PlaySound(SoundType.MenuUp);
                // Moving down past the last row wraps to 0, and moving up past 0 wraps to the last
                // row.
                _selectedIndex++;
                if (_selectedIndex >= _menuEntries.Count) _selectedIndex = 0;
            }

            if (input.IsMenuUp(ControllingPlayer)) {
                AudioManager.PlaySound(SoundType.MenuUp);
                _selectedIndex--;
                if (_selectedIndex < 0) _selectedIndex = _menuEntries.Count - 1;
            }

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex)) {
                // Row 0 creates and opens a new script; any other row gives that script to the bot
                // and closes the screen.
                if (_selectedIndex == 0) {
                    AudioManager.PlaySound(SoundType.MenuSelect);
                    EnterEditProgram();
                } else {
                    SelectBotProgram();
                }
            }

            if (input.IsMenuEdit(ControllingPlayer, out playerIndex)) {
                AudioManager.PlaySound(SoundType.MenuSelect);
                EnterEditProgram();
            }


            // Keeps the selection inside the 20 visible rows, moving one row per frame. After
            // wrapping from row 0 to row 30, _firstEntry climbs by one each frame until it reaches
            // 11, showing rows 11 to 30.
            if (_firstEntry <= _selectedIndex - 20) {
                _firstEntry++;
            }
            if (_firstEntry > _selectedIndex) {
                _firstEntry--;
            }

        }

        private void HandleBotProgramInput(InputState input) {
            PlayerIndex playerIndex;

            BotMouseSelect(input);
            // The repeat state is read again from the flag character every frame, so it always
            // matches _input.
            _repeated = _input.Length > 0 && _input[0] == '1';

            if (input.IsMenuLeft(ControllingPlayer)) {
                MoveCursorLeft();
            } else if (input.IsMenuRight(ControllingPlayer)) {
                MoveCursorRight();
            }

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex)) {
                BotEditButtonClick();
            }

            if (input.IsMenuEdit(ControllingPlayer, out playerIndex)) {
                BotEditMacro();
            }

            // The check for a cursor above 1 leaves the flag at index 0 alone; the character just
            // before the cursor is removed.
            if (input.IsBackspace(ControllingPlayer, out playerIndex) && _cursorPosition > 1) {
                _cursorPosition--;
                _input = _input.Remove(_cursorPosition, 1);
            }

            // Keeps the cursor's row (19 characters per row, counted after the flag) inside the
            // six visible rows, moving one row per frame. With the cursor at 134, (134 - 1) / 19 =
            // 7, so the offset rises to 2 and rows 2 to 7 show.
            if (_scrollOffset <= (_cursorPosition - 1) / 19 - 6) {
                _scrollOffset++;
            }
            if (_scrollOffset > (_cursorPosition - 1) / 19) {
                _scrollOffset--;
            }
        }

        private void HandleMacroInput(InputState input) {
            PlayerIndex playerIndex;

            BotMouseSelect(input);

            // Cancel here asks whether to save the macro; OnSaveMacroReturn then goes back to the
            // program unless a requested save fails.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex)) {
                DisplayMessage("Save", "Save this macro?", OnSaveMacroReturn);
            }

            if (input.IsMenuLeft(ControllingPlayer)) {
                // Macros have no flag character, so the cursor may reach 0.
                _cursorPosition = Math.Max(0, _cursorPosition - 1);
            } else if (input.IsMenuRight(ControllingPlayer)) {
                _cursorPosition = Math.Min(_cursorPosition + 1, _input.Length);
            }

            if (input.IsBackspace(ControllingPlayer, out playerIndex) && _cursorPosition > 0) {
                _cursorPosition--;
                _input = _input.Remove(_cursorPosition, 1);
            }

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex)) {
                if (_selectedButton == null) return;

                // Same insertion as BotEditButtonClick, without the repeat toggle.
                if (_selectedButton.buttonAction == BotEditButton.BotMenuActions.AddChar || _selectedButton.buttonAction == BotEditButton.BotMenuActions.ItemType || _selectedButton.buttonAction == BotEditButton.BotMenuActions.Macro) {
                    _input = _input.Insert(_cursorPosition, _selectedButton.Choose());
                    _cursorPosition++;
                    _selectedButton.PressedDelay = 0.5f;
                }
            }

            // Same scrolling rule as program mode, without the one-character offset for the flag.
            if (_scrollOffset <= _cursorPosition / 19 - 6) {
                _scrollOffset++;
            }
            if (_scrollOffset > _cursorPosition / 19) {
                _scrollOffset--;
            }
        }

        private void SelectBotProgram() {
            bool valid = false;
            // BotCommands reports through valid whether the expanded command list is acceptable;
            // if it is not, the error is shown and the screen closes without giving the script to
            // the bot.
            string program = Scripts[_menuEntries[_selectedIndex]].BotCommands(ref valid);
            if (!valid) {
                DisplayOk("Invalid Script", "The compiled script contains more than 200000 commands"); 
                ExitScreen();
                return;
            }

            // Hands the expanded commands, the script's sensor types and the bot item to
            // PlayerOne, then closes the screen.
            SpaceMiner.GameObjects.Player.PlayerOne.AddBot(program, Scripts[_menuEntries[_selectedIndex]].types, _bot);
            AudioManager.PlaySound(SoundType.Upgrade);
            ExitScreen();
        }

        protected override void OnCancel(PlayerIndex playerIndex) {
            // Only an edit mode with Save enabled counts as unsaved; in every other case, the list
            // included, cancel closes the whole screen at once.
            if (Mode != ProgramMode.ProgramList && _buttons[0].IsEnabled) {
                DisplayMessage("Exit", "Unsaved changes will be lost", UnsavedChangesExit);
            } else {
                OnExit();
            }
        }

        private void UnsavedChangesExit(object sender, PlayerIndexEventArgs e) {
            // Only Yes exits the screen; the box is closed either way.
            var msg = sender as MbMessage;
            if (msg.IsYes) {
                OnExit();
            }
            msg.Close();
        }

        private void OnExit() {
            AudioManager.PlaySound(SoundType.MenuBack);
            ExitScreen();
        }


        private void BotEditMacro() {
            if (_selectedButton == null) return;

            if (_selectedButton.buttonAction == BotEditButton.BotMenuActions.Macro) {
                // The macro button is stored before the mode changes, because the Mode setter
                // keeps it only when entering EditMacro.
                _macroButton = _selectedButton;
                EnterEditMacro();
            } else if (_selectedButton.buttonAction == BotEditButton.BotMenuActions.ItemType) {
                // Sensor buttons open a selection screen that starts from the type currently
                // stored for that sensor, which may be null.
                AddScreen(new VoxelSelectionScreen(this, GetVoxelType()), false);
            }
        }

        private void AddArrowMenuItem(Texture2D texture) {
            _contextMenu.Add(new Button(Font, string.Empty, texture));
        }

        private void BotEditButtonClick() {

            if (_selectedButton == null) return;

            if (_selectedButton.buttonAction == BotEditButton.BotMenuActions.AddChar || _selectedButton.buttonAction == BotEditButton.BotMenuActions.ItemType || _selectedButton.buttonAction == BotEditButton.BotMenuActions.Macro) {
                // The chosen text is inserted at the cursor, and the cursor then moves forward one
                // position.
                _input = _input.Insert(_cursorPosition, _selectedButton.Choose());
                _cursorPosition++;
                _selectedButton.PressedDelay = 0.5f;
            }

            // Toggling rewrites index 0 of _input to '1' or '0', the flag that
            // HandleBotProgramInput reads back every frame.
            if (_selectedButton.buttonAction == BotEditButton.BotMenuActions.SetRepeat) {
                _repeated = !_repeated;
                if (_repeated) {
                    _input = _input.Remove(0, 1);
                    _input = _input.Insert(0, "1");
                } else {
                    _input = _input.Remove(0, 1);
                    _input = _input.Insert(0, "0");
                }
            }
        }

        private bool BotMouseSelect(InputState inputState) {
            
            // The first button under the mouse wins, except the macro button being edited, and it
            // is selected on every hover, not only when the mouse moves.
            foreach (var t in _buttonList)
            {
                if (_macroButton == t || !t.Contains(MousePos)) continue;
                BotGetNewMouseButton(t, inputState);
                return MouseMoved;
            }

            // Selection is cleared only when the mouse moves off all buttons, so a d-pad selection
            // survives a mouse that stays still.
            if (MouseMoved) {
                BotGetNewMouseButton(null, inputState);
            }
            return false;
        }

        private void ProgramListMouseSelect(InputState input) {
            // Check for a datapad button hover
            bool mouseLeftClicked = input.IsMouseButtonLeftClicked();

            var mpos = new Point((int)MousePos.X, (int)MousePos.Y);
            // Only the visible rows are tested, each at the position of the row it is drawn in.
            int end = Math.Min(this._menuRectangles.Count, _firstEntry + 20);
            int i = _firstEntry;
            for (; i < end; i++) {
                var rect = this._menuRectangles[i];
                // Example: with _firstEntry at 5, entry 7 is tested at the Y of entry 2, the third
                // visible row, which is where DrawScreen draws it.
                rect.Y = this._menuRectangles[i - _firstEntry].Y;
                if (rect.Contains(mpos)) {
                    break;
                } else {
                    // -1 marks that no row is hovered; GetContextMenu reads this value.
                    _mouseSelected = -1;
                }
            }
            if (i < end) {
                // Hovering alone moves the list selection, and a left click on the row acts like
                // the select button.
                _selectedIndex = _mouseSelected = i;
                if (mouseLeftClicked) {
                    if (i == 0) {
                        AudioManager.PlaySound(SoundType.MenuSelect);
                        EnterEditProgram();
                    } else {
                        SelectBotProgram();
                    }
                }
            }
        }

        protected override IEnumerable<string> GetContextMenu(MenuEntry entry) {
            if (Mode == ProgramMode.ProgramList) {
                // Only a hovered real script gets a menu: 0 is the "Create New" row and -1 means
                // no row is hovered.
                if (_mouseSelected > 0) {
                    return new List<string>() { "Edit", "Rename", "Delete" };
                }
            } else {
                // In the edit modes, only macro and sensor buttons offer "Edit", which DoAction
                // turns into BotEditMacro.
                if (_selectedButton != null) {
                    if (_selectedButton.buttonAction == BotEditButton.BotMenuActions.Macro || _selectedButton.buttonAction == BotEditButton.BotMenuActions.ItemType) {
                        return new List<string>() { "Edit" };
                    }
                }
            }

            return Enumerable.Empty<string>();
        }

        private void BotGetNewMouseButton(BotEditButton newSelectedButton, InputState inputState) {
            bool mouseLeftClicked = inputState.IsMouseButtonLeftClicked();

            // The old button loses its highlight before the new one is stored; the new one is
            // highlighted later in DrawScreen.
            if (_selectedButton != null)
                _selectedButton.isSelected = false;

            _selectedButton = newSelectedButton;

            if (newSelectedButton != null) {
                if (mouseLeftClicked) {
                    BotEditButtonClick();
                }
            }
        }

        private void RenameProgram() {
            // Row 0 is "Create New" and cannot be renamed.
            if (_selectedIndex == 0) return;

            KeyboardHelper.GetKeyboardInput(ScreenManager, ControllingPlayer.Value,
                "Script Name", "Name This Script",
                Scripts[_menuEntries[_selectedIndex]].Name,
                delegate(string text) {
                    // The callback runs when the keyboard returns, so it reads _selectedIndex at
                    // that moment; it ignores empty input and an unchanged name.
                    if (string.IsNullOrEmpty(text)
                        || Scripts[_menuEntries[_selectedIndex]].Name == text) return;
                    // The text is passed through HelperExtensions.AlphaNumeric with 12 and true;
                    // an empty result, or a name already in Scripts, is refused with a message.
                    string name = Prilerel.HelperExtensions.AlphaNumeric(text, 12, true);
                    if (string.IsNullOrEmpty(name)) {
                        DisplayOk("Invalid Name", "Invalid script name");
                        return;
                    }
                    if (Scripts.ContainsKey(name)) {
                        DisplayOk("Script exists", string.Format("{0} already exists", name));
                        return;
                    }
                    var s = Scripts[_menuEntries[_selectedIndex]];
                    string oldName = s.Name;
                    // The name is the dictionary key, so the script is removed under its old name
                    // and added again under the new one.
                    Scripts.Remove(oldName);

                    s.Name = name;
                    Scripts[s.Name] = s;
                    // The game world's dictionary gets the same change; when it is the same
                    // instance as Scripts, these two lines change nothing further.
                    var sc = GetScriptsFromGame();
                    if (sc != null) {
                        sc.Remove(oldName);
                        sc[s.Name] = s;
                    }
                    // Rebuilt so the list shows the new name and its shortened text.
                    UpdateMenuEntries();
                });

        }

        /// <summary>
        /// Saves the script if the user confirmed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSave(object sender, PlayerIndexEventArgs e) {
            MbMessage msg = sender as MbMessage;
            // Saves only on Yes; the box is closed either way.
            if (msg.IsYes) {
                OnSaveScript();
            }
            msg.Close();
        }

        private void OnSaveScript() {
            // A return of 0 means valid, and any other value is used as the error's cursor
            // position. The 1 passed here and the 0 in SaveMacro match the flag character that
            // program text has and macro text lacks.
            int error = BotScript.IsValidString(_input, 1);
            if (error == 0) {
                _currentScript.botScript = _input;
                DisplayMessage(string.Format("{0} has been saved", _currentScript.Name));
                // Written back to the game's dictionary under the script's name; the screen then
                // returns to the list.
                var sc = GetScriptsFromGame();
                if (sc != null) {
                    sc[_currentScript.Name] = _currentScript;
                }
                Mode = ProgramMode.ProgramList;
            } else {
                DisplayMessage("Error", "There is an error in this script");
                // Moves the cursor to the position IsValidString reported.
                _cursorPosition = error;
            }
        }

        private void OnSave() {
            // Save does nothing in list mode, where the button is hidden.
            if (Mode == ProgramMode.EditMacro) {
                SaveMacro();
            } else if (Mode == ProgramMode.EditProgram) {
                OnSaveScript();
            }
        }

        /// <summary>
        /// Saves the macro if the user confirmed and returns to editing the program
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSaveMacroReturn(object sender, PlayerIndexEventArgs e) {
            // No discards the macro edits and returns to the program; Yes returns only if
            // SaveMacro succeeds, otherwise the player stays in the macro to fix the error.
            bool shouldReturn = true;
            MbMessage msg = sender as MbMessage;
            if (msg.IsYes) {
                shouldReturn = SaveMacro();
            }
            if (shouldReturn) {
                Mode = ProgramMode.EditProgram;
                // EnterEditMacro stored the program text in _currentScript.botScript, and the
                // cursor goes back to where it was when the macro was opened.
                _input = _currentScript.botScript;
                _cursorPosition = _macroCursorReturn;
            }
            msg.Close();
        }

        public bool SaveMacro() {
            int error = BotScript.IsValidString(_input, 0);
            if (error == 0) {
                // A macro that HasRecurrence flags for this name gets a recursion error and is not
                // stored.
                if (_currentScript.HasRecurrence(_input, _macroName)) {
                    DisplayMessage("Error", "Recursion error");
                } else {
                    _currentScript.SetMacro(_macroName, _input);


                    // Clears the macro button's highlight and reference only after a successful
                    // store.
                    if (_macroButton != null) {
                        _macroButton.isSelected = false;
                        _macroButton = null;
                    }
                    return true;
                }
            } else {
                DisplayMessage("Error", "There is an error with this script");
                _cursorPosition = error;
            }
            return false;
        }

        private void DeleteProgram() {
            DisplayMessage("Delete", "Are you sure you want to delete this script?", (sender, e) => {
                var msg = sender as MbMessage;
                // The Yes branch checks _selectedIndex again because the box can open with row 0
                // selected; after a delete, the selection moves up one row.
                if (msg.IsYes && _selectedIndex != 0) {
                    Scripts.Remove(_menuEntries[_selectedIndex]);
                    _selectedIndex--;
                    UpdateMenuEntries();
                }
                msg.Close();
            });
        }

        private void DisplayMessage(string title, string message, Action<object, PlayerIndexEventArgs> onAccept) {
            var messageBox = MessageBox.CreateConfirm(title, message, -1);
            // The handlers passed in read IsYes from the sender and close the box themselves.
            messageBox.Selected += onAccept.Invoke;
            DisplayMessage(messageBox);
        }

        private void DisplayMessage(MessageBox messageBox) {
            // Message boxes appear and vanish with no transition, over a background faded to 0.7.
            messageBox.TransitionOffTime = TimeSpan.Zero;
            messageBox.TransitionOnTime = TimeSpan.Zero;
            messageBox.FadeBackground = fades;

            AddScreen(messageBox, false);
        }

        private void DisplayMessage(string text) {
            // An OK box with no title.
            DisplayMessage(string.Empty, text);
        }

        private void DisplayMessage(string title, string message) {
            var messageBox = MessageBox.CreateOk(title, message, -1);
            DisplayMessage(messageBox);
        }

        private void DoAction() {
            // Target of the "Edit" context entry: in the list it opens the selected script, and
            // otherwise it acts on the selected macro or sensor button.
            if (Mode == ProgramMode.ProgramList) {
                EnterEditProgram();
            } else if (_selectedButton != null) {
                BotEditMacro();
            }
        }

        private void UpdateButtons() {
            foreach (var b in _buttons) {
                // Save and Cancel show only in the edit modes, and Save reads "Save Macro" while a
                // macro is open.
                b.Visible = Mode != ProgramMode.ProgramList;
            }
            _buttons[0].Text = Mode == ProgramMode.EditMacro ? "Save Macro" : "Save";
        }

        public void EnterEditMacro() {
            // The macro name is the first character of what the selected macro button's Choose
            // returns.
            _macroName = _selectedButton.Choose()[0];
            // Mode is set while _macroButton is still assigned, so the setter keeps it.
            Mode = ProgramMode.EditMacro;
            // The selection resets to _buttonList[0], the north button, because the macro button
            // itself is excluded from mouse selection.
            _selectedButton = _buttonList[0];
            // The program being edited is stored in the script before _input is replaced, so it
            // can be reloaded on return; this also makes it the script's stored text.
            _currentScript.botScript = _input;

            // Saved so that OnSaveMacroReturn can put the program cursor back.
            _macroCursorReturn = _cursorPosition;
            _input = _currentScript.GetMacro(_macroName);
            // Opens the macro with the cursor at its end.
            _cursorPosition = _input.Length;
        }

        public void EnterEditProgram() {
            if (_selectedIndex == 0) {
                // Row 0 creates a script named "Program N" with the lowest unused N; with entries
                // "Create New", "Program 0" and "Program 2", i stops at 1. _selectedIndex is set
                // to the old count, which is the index AddProgram gives the new row.
                _selectedIndex = _menuEntries.Count;

                int i = 0;
                while (_menuEntries.Contains("Program " + i)) i++;
                var name = "Program " + i;
                
                AddProgram(name);
                _input = "0";
                var program = new BotScript()
                {
                    Name = name,
                };
                // Added to Scripts, the game's dictionary, before anything is saved.
                Scripts[program.Name] = program;
            }

            // The script text is loaded and the cursor placed at its end.
            _currentScript = Scripts[_menuEntries[_selectedIndex]];
            _input = _currentScript.botScript;
            _cursorPosition = _input.Length;
            Mode = ProgramMode.EditProgram;
        }

        #endregion

        #region Draw

        /// <summary>
        /// Program cursor saved when a macro is opened and restored when leaving it.
        /// </summary>
        private int _macroCursorReturn;
        /// <summary>
        /// List row under the mouse, or -1 when no row is hovered.
        /// </summary>
        private int _mouseSelected;

        /// <summary>
        /// Draws the background screen.
        /// </summary>
        protected override void DrawScreen(GameTime gameTime) {
            SpriteBatch.Draw(_botBackground, ScreenManager.GraphicsDevice.Viewport.Bounds, GameScreen.Scale, Color.White);

            // Draw current programs
            int height = 140;
            // Draws up to 20 rows starting at _firstEntry, 20 units apart from y = 140, matching
            // the hit rectangles.
            for (int i = _firstEntry; i < _menuEntries.Count; i++) {
                if (i >= _firstEntry + 20) break;
                var text = GetProgramText(i);
                // In the list the selected row is yellow; while editing, the open script is white
                // and the others dark grey.
                if (Mode == ProgramMode.ProgramList) {
                    SpriteBatch.DrawString(this._popupFont, text, new Vector2(203, height),
                        GameScreen.Scale, i == _selectedIndex ? Color.Yellow : Color.White);
                } else {
                    SpriteBatch.DrawString(this._popupFont, text, new Vector2(203, height),
                        GameScreen.Scale, i == _selectedIndex ? Color.White : Color.DarkGray);
                }
                height += 20;
            }

            // Draw input typing
            string inputText = "";

            Vector2 buttonPos = new Vector2(795, 580);
            // Context buttons are placed right to left from x = 795, 100 units apart.
            foreach (var button in _contextMenu) {
                button.Position = buttonPos;
                button.Draw(this, gameTime);
                buttonPos.X -= 100;
            }

            // Draw input and buttons
            if (Mode != ProgramMode.ProgramList) {
                try {
                    // Milliseconds runs from 0 to 999, so the cursor shows as "~" in the second
                    // half of each second and as a space in the first.
                    string cursor = (gameTime.TotalGameTime.Milliseconds / 500 == 1) ? "~" : " ";

                    // The cursor is clamped into the string before the marker is inserted, so the
                    // insert stays in range.
                    var str = Math.Max(0, Math.Min(_cursorPosition, _input.Length));
                    // In program mode the flag character is cut from the display after the marker
                    // is inserted.
                    var inType = _input.Insert(str, cursor).Substring(Mode == ProgramMode.EditProgram ? 1 : 0);
                    inputText = WordWrapper.WrapChars(AlienFont, inType, 590);
                    // Skips _scrollOffset * 20 characters of the wrapped text and shows at most
                    // 120 after them; when the offset is past the end, the whole text is shown.
                    if (_scrollOffset * 20 < inputText.Length) {
                        inputText = inputText.Substring(_scrollOffset * 20, Math.Min(20 * 6, inputText.Substring(_scrollOffset * 20).Length));
                    }

                    SpriteBatch.DrawString(this.AlienFont, inputText, new Vector2(440, 130), GameScreen.Scale, Color.White);
                } catch (Exception e) { 
                    Logger.Log(e);
                }
            }

            // Draw the buttons and button populated
            foreach (BotEditButton button in _buttonList) {

                // A repeat button shows the current flag state while a program is being edited.
                if (button.buttonAction == BotEditButton.BotMenuActions.SetRepeat && Mode == ProgramMode.EditProgram) {
                    button.isSelected = (button == _selectedButton);
                    button.isOn = _repeated;
                } else if (Mode != ProgramMode.ProgramList) {
                    // Edit modes refresh the highlights every frame; in list mode the flags keep
                    // their last values.
                    button.isSelected = (button == _selectedButton);
                    button.passiveSelected = (button == _macroButton);
                }
                button.Draw(gameTime, SpriteBatch);
            }
        }
        #endregion

        #region Methods

        //sets the current voxel sensor.
        public void SetVoxelType(VoxelTypeItem item) {
            // The selected sensor button's text is parsed as the index into the script's types;
            // int.Parse throws if that text is not a number.
            _currentScript.types[int.Parse(_selectedButton.Choose())] = item;
        }

        //gets the current voxel sensor type.
        private VoxelTypeItem GetVoxelType() {
            // Any failure, such as a missing button or script or an index that cannot be read,
            // returns null instead of throwing.
            try {
                int index;
                if (int.TryParse(_selectedButton.Choose(), out index)) {
                    return _currentScript.types[index];
                }
            } catch (Exception) { }

            return null;
        }

        #endregion

        #region Events

        private void OnSaveButton(object sender, PlayerIndexEventArgs e) {
            // Saves the program or the macro, depending on the current mode.
            OnSave();
        }

        private void OnCancelButton(object sender, PlayerIndexEventArgs e) {
            // Cancel in macro mode reloads the program through EnterEditProgram with the cursor at
            // its end, dropping the macro edits; in program mode it returns to the list without
            // asking.
            if (Mode == ProgramMode.EditMacro) {
                EnterEditProgram();
            } else {
                Mode = ProgramMode.ProgramList;
            }
        }

        #endregion
    }
}
