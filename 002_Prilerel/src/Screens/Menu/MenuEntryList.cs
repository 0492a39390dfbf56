#region File Description
//-----------------------------------------------------------------------------
// MenuEntryList.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System;
using Prilerel.Audio;
using System.Linq;
#endregion

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// A menu entry that holds a list of other menu entries.
    /// Note that this uses in-game custom menus rather than the XNA Guide UI for menu selection
    /// </summary>
    public class MenuEntryList : MenuEntry
    {
        #region Fields

        private Rectangle bounds;
        /// <summary>
        /// Game time in milliseconds of the last mouse-driven move sound. It is used to limit that
        /// sound to one per 100 ms.
        /// </summary>
        private double lastMenuMoved;
        private bool isActive = true;
        /// <summary>
        /// Null means no background rectangle is drawn.
        /// </summary>
        private Color? background = null;
        /// <summary>
        /// Every list starts with the shared standard layout. If MenuLayout is set to null,
        /// RefreshList neither positions entries nor resets the selection.
        /// </summary>
        private IMenuLayout menuLayout = StandardLayout.Layout;

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// If false, will not process input
        /// </summary>
        public bool IsActive { get { return this.isActive; } set { this.isActive = value; } }

        /// <summary>
        /// Gets or sets the background.
        /// </summary>
        /// <value>The background.</value>
        public Color? Background { get { return this.background; } set { this.background = value; } }

        /// <summary>
        /// Gets or sets the menu moved sound.
        /// </summary>
        /// <value>The menu moved sound.</value>
        public SoundType MenuMovedSound { get; set; }

        /// <summary>
        /// Gets or sets the menu selected sound.
        /// </summary>
        /// <value>The menu selected sound.</value>
        public SoundType MenuSelectedSound { get; set; }

        /// <summary>
        /// Gets or sets the menu disabled sound.
        /// Example: Sound that plays if the button you select is grayed out and non-responsive
        /// </summary>
        /// <value>The menu disabled sound.</value>
        public SoundType MenuDisabledSound { get; set; }

        /// <summary>
        /// Menu bounds, default is full screen
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                this.bounds = value;
                // Position and size are kept in step with the rectangle before the layout runs.
                // The relayout then resets the selection to the first entry.
                this.Position = new Vector2(value.X, value.Y);
                this.Width = value.Width;
                this.Height = value.Height;
                this.RefreshList();
            }
        }

        /// <summary>
        /// Menu Layout
        /// </summary>
        public IMenuLayout MenuLayout
        {
            get { return this.menuLayout; }
            set
            {
                this.menuLayout = value;
                // Changing the layout lays out all entries again and moves the selection back to
                // the first one.
                this.RefreshList();
            }
        }

        /// <summary>
        /// A hook for when a button or entry needs to be refreshed
        /// </summary>
        public void RefreshList() { RefreshList(true); }

        /// <summary>
        /// A hook for when a button or entry needs to be refreshed
        /// </summary>
        protected virtual void RefreshList(bool resetIndex)
        {
            // With no layout nothing is positioned and the selection is left as it was.
            if (this.menuLayout != null)
            {
                this.menuLayout.LayoutMenu(MenuEntries, Bounds);

                if (resetIndex)
                {
                    // This goes through the clamping setter, so an empty list ends with -1 rather
                    // than 0.
                    MenuIndex = 0;
                }
            }
        }
        /// <summary>
        /// Gets or sets the index of the currently selected menu entry.
        /// </summary>
        /// <value>The index of the menu.</value>
        public int MenuIndex
        {
            get { return menuIndex; }
            // The valid range is -1 (nothing selected) to Count - 1, and values outside it are
            // clamped. For example, with 5 entries 7 becomes 4 and -3 becomes -1. An empty list
            // always yields -1.
            set { menuIndex = (int)MathHelper.Clamp(value, -1, MenuEntries.Count() - 1); }
        }

        /// <summary>
        /// Allows you to tell the list NOT to process input (but will still display)
        /// </summary>
        protected bool IgnoreInput { get; set; }

        /// <summary>
        /// Gets the selected MenuEntry, but returns null if none are valid
        /// </summary>
        /// <value>The selected menu entry.</value>
        public MenuEntry CurrentEntry
        {
            // This relies on menuIndex being either -1 or a valid index into MenuEntries.
            get { return menuIndex == -1 ? null : MenuEntries[menuIndex]; }
            // An entry that is not in this list gives IndexOf -1, which clears the selection.
            set { MenuIndex = this.MenuEntries.IndexOf(value); }
        }

        #endregion

        #region Protected
        /// <summary>
        /// The menu entries for the current screen.
        /// </summary>
        protected readonly List<MenuEntry> MenuEntries = new List<MenuEntry>(20);

        /// <summary>
        /// Index of the selected entry in the current menu
        /// </summary>
        private int menuIndex = -1;

        #endregion
        #endregion

        #region Constructor

        /// <summary>
        /// Creates an empty list that uses the given font
        /// </summary>
        public MenuEntryList(SpriteFont font)
            : base(font, string.Empty)
        {
            this.MenuMovedSound = LookAndFeel.MenuMove;
            this.MenuSelectedSound = LookAndFeel.MenuSelect;
            this.MenuDisabledSound = LookAndFeel.MenuDisabledSelect;
            this.IsActive = true;
            // The mouse is ignored until it actually moves, so the pointer's resting position
            // doesn't override a keyboard or gamepad selection.
            this.IgnoreMouse = true;
        }

        #endregion

        #region Methods
        #region Entries

        /// <summary>
        /// Adds the specified entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        public MenuEntry Add(MenuEntry entry)
        {
            // Adding does not position the entry or change the selection; RefreshList does the
            // layout.
            MenuEntries.Add(entry);
            return entry;
        }

        /// <summary>
        /// Removes the entry at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public bool Remove(int index)
        {
            bool result = false;
            // Out-of-range indexes are ignored and report false.
            if (index >= 0 && index < this.MenuEntries.Count)
            {
                MenuEntry toRemove = this.MenuEntries.ElementAt(index);
                result = Remove(toRemove);
            }
            return result;
        }

        /// <summary>
        /// Removes the specified entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        public bool Remove(MenuEntry entry)
        {
            int index = this.MenuEntries.IndexOf(entry);
            if (index == -1) return false;
            MenuEntries.Remove(entry);
            // This keeps the selection in range when the list shrinks. With 3 entries and index 2,
            // removing one leaves index 1. Removing the only entry leaves -1.
            if (MenuIndex >= MenuEntries.Count()) MenuIndex--;
            return true;
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        /// <returns>True if the input was handled by this component
        /// and no other components need to get access to input</returns>
        public override bool HandleInput(MenuScreen menuScreen, GameTime gameTime, InputState input)
        {
            // An inactive or ignoring list still draws, but it reports the input as unhandled so
            // its parent can use it.
            if (IgnoreInput || !IsActive) return false;
            bool handled = true;
            bool selectItem;

            // Without a controlling player there is no player index to read input for, so nothing
            // is handled.
            if (menuScreen.ControllingPlayer == null) return false;

            PlayerIndex playerIndex = menuScreen.ControllingPlayer.Value;

            //Dont even handle select/other buttons if mouse is handling it
            if (HandleMouse(menuScreen, gameTime, input, playerIndex)) 
                return true;

            // After the mouse, the stages run in priority order. The selected entry comes first,
            // so a nested list or an editing entry consumes input before this list moves. Then
            // come the focus manager, directional movement, and finally select or edit.
            if (HandleCurrentMenuSelection(menuScreen, gameTime, input))
                return true;

            //Focus manager do it
            if (FocusManager.HandleInput(menuScreen, gameTime, input))
            {
                return true;
            }

            //Check movement buttons
            if (HandleSelectionButton(input, playerIndex))
            {
                return true;
            }

            //Check activation buttons
            if (input.IsMenuSelect(playerIndex, out playerIndex))
            {
                // selectItem comes back true when nothing is selected or the selected entry is
                // disabled, so the disabled sound plays instead.
                if (OnSelect(playerIndex, out selectItem))
                {
                    AudioManager.PlaySound(this.MenuSelectedSound);
                }
                else if (selectItem)
                {
                    AudioManager.PlaySound(this.MenuDisabledSound);
                }
            }

            else if (input.IsMenuEdit(playerIndex, out playerIndex))
            {
                OnEdit(playerIndex);
            }
            else
            {
                handled = false;
            }

            return handled;
        }

        /// <summary>
        /// Handles the current menu selection.
        /// </summary>
        /// <param name="menuScreen">The menu screen.</param>
        /// <param name="gameTime">The game time.</param>
        /// <param name="input">The input.</param>
        /// <returns>True if handled</returns>
        bool HandleCurrentMenuSelection(MenuScreen menuScreen, GameTime gameTime, InputState input)
        {
            var entry = CurrentEntry;
            return entry != null && entry.HandleInput(menuScreen, gameTime, input);
        }

        /// <summary>
        /// If up/down, change index and return True
        /// </summary>
        bool HandleSelectionButton(InputState input, PlayerIndex playerIndex)
        {
            bool moved = false;

            // Only one direction is taken per call; up wins over down, then left, then right.
            if (input.IsMenuUpHeld(playerIndex)) { moved = MoveUp(); }
            else if (input.IsMenuDownHeld(playerIndex)) { moved = MoveDown(); }
            else if (input.IsMenuLeftHeld(playerIndex)) { moved = MoveLeft(); }
            else if (input.IsMenuRightHeld(playerIndex)) { moved = MoveRight(); }

            if (moved)
            {
                PlayMenuMovedSound();
                // A keyboard or gamepad move takes control back from the mouse until the pointer
                // moves again.
                IgnoreMouse = true;
            }

            return moved;
        }

        /// <summary>
        /// Moves up.
        /// </summary>
        /// <returns>True if moved</returns>
        protected virtual bool MoveUp()
        {
            // The prefix operator yields the unclamped value handed to the setter. So stepping up
            // from 0, or from no selection (-1), gives a negative value and wraps to the last
            // entry.
            if (--MenuIndex < 0)
            {
                MenuIndex = MenuEntries.Count - 1;
            }

            return true;
        }

        /// <summary>
        /// Moves down.
        /// </summary>
        /// <returns>True if moved</returns>
        protected virtual bool MoveDown()
        {
            // The comparison sees the value passed to the setter, not the clamped property. From
            // the last index it yields Count, so the selection wraps to 0. On an empty list the
            // clamp turns that 0 back into -1.
            if (++MenuIndex == MenuEntries.Count)
            {
                MenuIndex = 0;
            }

            return true;
        }

        /// <summary>
        /// Moves to the left
        /// </summary>
        protected virtual bool MoveLeft()
        {
            var entry = CurrentEntry;
            // Having no neighbour, or a neighbour that points back at itself, is not a move, so
            // the input falls through to select or edit.
            if (entry == null || entry.Left == null || entry.Left == entry) return false;
            // A neighbour that is not in this list gives -1, which clears the selection.
            MenuIndex = MenuEntries.IndexOf(entry.Left);
            return true;
        }

        /// <summary>
        /// Moves to the right
        /// </summary>
        protected virtual bool MoveRight()
        {
            var entry = CurrentEntry;
            // Same rules as MoveLeft.
            if (entry == null || entry.Right == null || entry.Right == entry) return false;
            MenuIndex = MenuEntries.IndexOf(entry.Right);
            return true;
        }


        #endregion

        #region Mouse

        /// <summary>
        /// If true, mouse movement doesnt control the menu
        /// </summary>
        protected bool IgnoreMouse { get; set; }

        /// <summary>
        /// If true, the mouse has moved since last InputState update
        /// </summary>
        protected bool MouseMoved { get; set; }

        /// <summary>
        /// The actual position of the mouse for the specific entry list
        /// </summary>
        protected Vector2 MousePos { get; private set; }

        /// <summary>
        /// Handles the mouse.
        /// </summary>
        /// <param name="menuScreen">The menu screen.</param>
        /// <param name="gameTime">The game time.</param>
        /// <param name="input">The input.</param>
        /// <param name="playerIndex">Index of the player.</param>
        /// <returns>True if mouse event handled (you should select, etc)</returns>
        protected bool HandleMouse(MenuScreen menuScreen, GameTime gameTime, InputState input, PlayerIndex playerIndex)
        {
            var position = input.GetMousePosition();
            return HandleMouseMenu(menuScreen, position, gameTime, input, playerIndex);
        }

        /// <summary>
        /// Handles the mouse.
        /// </summary>
        /// <param name="menuScreen">The menu screen.</param>
        /// <param name="mousePos">The mouse pos.</param>
        /// <param name="gameTime">The game time.</param>
        /// <param name="input">The input.</param>
        /// <param name="playerIndex">Index of the player.</param>
        /// <returns>True if mouse has moved</returns>
        bool HandleMouseMenu(MenuScreen menuScreen, Vector2 mousePos, GameTime gameTime, InputState input, PlayerIndex playerIndex)
        {
            // A stored position of Vector2.Zero counts as no earlier sample, so the first reading
            // after creation never counts as movement.
            MouseMoved = this.MousePos != mousePos && this.MousePos != Vector2.Zero;
            
            this.MousePos = mousePos;

            if (MouseMoved)
            {
                // Once the pointer moves, it stays in control until a keyboard or gamepad move
                // sets IgnoreMouse again.
                IgnoreMouse = false;
            }

            if (IgnoreMouse)
                return false;

            // Right-click opens the context menu. If there are no context items, the click reports
            // unhandled.
            if (input.IsMouseButtonRightClicked())
                return ShowContext(menuScreen, MousePos);

            // Hovering only claims the input on frames where the mouse moved, so a resting pointer
            // lets keyboard and gamepad input through. Clicks are still acted on inside the call.
            return HandleMouseMenu(menuScreen, gameTime, input, playerIndex) && MouseMoved;
        }

        /// <summary>
        /// Handles the mouse menu.
        /// </summary>
        /// <param name="menuScreen">The menu screen.</param>
        /// <param name="gameTime">The game time.</param>
        /// <param name="input">The input.</param>
        /// <param name="playerIndex">Index of the player.</param>
        /// <returns>True if handled</returns>
        protected virtual bool HandleMouseMenu(MenuScreen menuScreen, GameTime gameTime, InputState input, PlayerIndex playerIndex)
        {
            bool result = false;
            foreach (var entry in MenuEntries)
            {
                // Entries that are hidden are skipped even when the pointer is over them.
                if (entry.Contains(MousePos) && entry.Visible)
                {
                    var index = MenuEntries.IndexOf(entry);
                    var list = entry as MenuEntryList;
                    // An active nested list takes the selection and handles the pointer itself. It
                    // counts as handled whether or not it found an entry.
                    if (list != null && list.IsActive)
                    {
                        // This is written to the field directly, because IndexOf of an entry taken
                        // from the loop is always a valid index.
                        this.menuIndex = index;
                        list.HandleMouseMenu(menuScreen, this.MousePos, gameTime, input, playerIndex);
                        return true;
                    }

                    if (this.menuIndex != index)
                    {
                        this.menuIndex = index;
                        // The sound plays only when the selected entry changes, and the overload
                        // throttles it further.
                        PlayMenuMovedSound(gameTime);
                    }

                    result = true;

                    //If the mouse is pressed and an item is selected
                    if (input.IsMouseButtonLeftClicked())
                    {
                        bool disabled;
                        if (OnSelect(entry, playerIndex, out disabled))
                        {
                            PlaySelectedSound();
                        }
                        else if (disabled)
                        {
                            AudioManager.PlaySound(this.MenuDisabledSound);
                        }
                    }
                }
            }

            // A pointer over no visible entry clears the selection.
            if (!result)
                this.menuIndex = -1;

            return result;
        }


        #endregion

        #region Context
        readonly Dictionary<string, Action> contextMenu = new Dictionary<string, Action>();

        /// <summary>
        /// Adds a context menu select action.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="action">The action.</param>
        public void AddContext(string key, Action action)
        {
            // Adding an existing key replaces its earlier action. The keys are the labels shown in
            // the context menu.
            this.contextMenu[key] = action;
        }

        /// <summary>
        /// Shows the context.
        /// </summary>
        /// <param name="menuScreen">The menu screen.</param>
        /// <param name="position">The position.</param>
        /// <returns>True if shown</returns>
        protected bool ShowContext(MenuScreen menuScreen, Vector2 position)
        {
            // Every entry gets the same keys here; subclasses can override GetContextMenu to vary
            // them by entry. The selection may be null.
            var entries = GetContextMenu(CurrentEntry).ToList();
            if (!entries.Any())
                return false;

            // The context menu reports the chosen text to the screen, which runs the action under it.
            foreach (var context in this.contextMenu)
                menuScreen.AddContext(context.Key, context.Value);
            // The context menu opens over this screen without removing it.
            var screen = new ContextMenu(menuScreen, position);
            screen.AddText(entries);
            menuScreen.AddScreen(screen, false);
            return true;
        }

        protected virtual IEnumerable<string> GetContextMenu(MenuEntry entry)
        {
            return this.contextMenu.Keys;
        }

        #endregion

        #region Sounds

        /// <summary>
        /// Plays the selected sound.
        /// </summary>
        protected virtual void PlaySelectedSound()
        {
            AudioManager.PlaySound(LookAndFeel.MenuSelect);
        }

        /// <summary>
        /// Plays the menu moved sound.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        protected void PlayMenuMovedSound(GameTime gameTime)
        {
            // Only mouse-driven moves sound here, at most once per 100 ms of game time, so
            // sweeping across many entries doesn't stack sounds.
            if (!MouseMoved) return;
            double time = gameTime.TotalGameTime.TotalMilliseconds;
            if (time - lastMenuMoved > 100.0)
            {
                PlayMenuMovedSound();
                lastMenuMoved = time;
            }
        }

        /// <summary>
        /// Plays the menu moved sound.
        /// </summary>
        protected virtual void PlayMenuMovedSound()
        {
            AudioManager.PlaySound(MenuMovedSound);
        }

        #endregion

        #region Select/Edit

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual bool OnSelect(PlayerIndex playerIndex, out bool disabled)
        {
            return OnSelect(CurrentEntry, playerIndex, out disabled);
        }

        /// <summary>
        /// Handles when an entry was selected.
        /// out disabled is if the entry was selected, but didnt work due to its enabled state
        /// </summary>
        /// <returns>True if the entry was selected</returns>
        protected bool OnSelect(MenuEntry entry, PlayerIndex playerIndex, out bool disabled)
        {
            // A missing selection counts as disabled, so the caller plays the disabled sound.
            disabled = entry == null || !entry.IsEnabled;
            // Focus moves to the entry even when it is disabled or null.
            FocusManager.SetFocus(entry);
            return disabled ? false : entry.OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Handler for when the user has chosen an edit button
        /// </summary>
        protected virtual void OnEdit(PlayerIndex playerIndex)
        {
            var entry = CurrentEntry;
            if (entry == null) return;
            entry.OnEditEntry(playerIndex);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the list and each of its entries.
        /// </summary>
        public override void Update(MenuScreen menuScreen, bool hasFocus, GameTime gameTime)
        {
            base.Update(menuScreen, hasFocus, gameTime);
            UpdateList(menuScreen, hasFocus, gameTime);
        }

        /// <summary>
        /// Updates each entry, giving focus only to the selected one.
        /// </summary>
        protected virtual void UpdateList(MenuScreen menuScreen, bool hasFocus, GameTime gameTime)
        {
            // Update each nested MenuEntry object.
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                // Only the selected entry gets focus, and only while this list is active and its
                // parent has focus. All other entries still update.
                MenuEntries[i].Update(menuScreen, IsActive && hasFocus && i == MenuIndex, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(MenuScreen menuScreen, GameTime gameTime)
        {
            if (this.Background != null)
            {
                // The background fades along with the screen transition.
                Color color = Background.Value * menuScreen.TransitionAlpha;
                menuScreen.SpriteBatch.Draw(PrilerelResources.Blank, this.Bounds, null, GameScreen.Scale, color);
            }
            DrawList(menuScreen, gameTime);
        }

        /// <summary>
        /// Helps draw each entry
        /// </summary>
        protected virtual void DrawList(MenuScreen menuScreen, GameTime gameTime)
        {
            // Hidden entries are not drawn, but UpdateList still updates them.
            for (int i = 0; i < MenuEntries.Count(); ++i)
            {
                //Draw the menu entry itself
                if (this.MenuEntries[i].Visible)
                    MenuEntries[i].Draw(menuScreen, gameTime);
            }
        }

        #endregion

        
        #endregion
    }
}
