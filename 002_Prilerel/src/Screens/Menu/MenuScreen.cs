/*
 * Base class for menu screens. It keeps an ordered list of MenuEntries with one selected index,
 * overlay MenuLists, always-present MouseEntries and a table of named context actions. HandleInput
 * stops at the first of these that reports handling input: the top MenuList, the mouse, and, with
 * a controlling player, the current entry and the focus manager. After those it applies
 * directional moves, then select or edit, then one of cancel, delete or cursor buttons. Update
 * gives only the selected entry an active flag, and Draw renders background, screen, menu and
 * mouse entries in one SpriteBatch pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel.Audio;
using Prilerel.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Prilerel.Screens.Menu
{
    public abstract partial class MenuScreen : GameScreen
    {
        #region Fields

        protected const string MenuFolder = "MenuTextures";
        /// <summary>
        /// Total game time in milliseconds of the last mouse-driven move sound, used to space such
        /// sounds more than 100 ms apart.
        /// </summary>
        double lastMouseMenuChange;

        protected List<MenuEntry> MenuEntries = new List<MenuEntry>(20);
        /// <summary>
        /// Only the last list gets input in HandleInput. Every list is updated and drawn after the
        /// entries.
        /// </summary>
        protected List<MenuEntryList> MenuLists = new List<MenuEntryList>();

        bool menuActive = true;
        /// <summary>
        /// When false, the mouse no longer finds MenuEntries and directional, select and edit input
        /// is skipped. Cancel, delete and cursor buttons still work.
        /// </summary>
        protected bool MenuActive { get { return menuActive; } set { menuActive = value; } }

        public float FadeBackground { get; set; }

        int menuIndex = -1;
        protected int MenuIndex
        {
            get { return menuIndex; }
            // Clamped to the range -1 to Count-1, where -1 means nothing selected. With 3 entries,
            // 5 becomes 2 and -4 becomes -1; with no entries every value becomes -1.
            set { menuIndex = (int)MathHelper.Clamp(value, -1, MenuEntries.Count() - 1); }
        }

        /// <summary>
        /// While true, HandleInput returns at once, so no navigation, selection or cancel happens.
        /// </summary>
        protected bool IgnoreInput { get; set; }
        public bool DisableExit { get; set; }

        int curMouseEntry = -1;

        protected readonly List<MenuEntry> MouseEntries = new List<MenuEntry>(20);

        #endregion

        /// <summary>
        /// Storage for some generic menu action that could be optionally added. This allows lightweight menu generation.
        /// </summary>
        private readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();

        /// <summary>
        /// Reference to the MenuManger for this screen.
        /// </summary>
        protected MenuManager MenuManager
        {
            get { return LookAndFeel.MenuManager; }
        }

        /// <summary>
        /// IgnoreMouse starts true so a stationary cursor cannot change the selection until the
        /// mouse moves. Screen sounds are stopped when the screen is constructed.
        /// </summary>
        protected MenuScreen()
        {
            MenuActive = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            Font = LookAndFeel.MenuFont;
            AudioManager.StopScreenSounds();
            IgnoreMouse = true;
        }

        public override void LoadContent()
        {
            // SetDefaultIndex runs here against the entries already added. With an empty list the
            // clamp turns the default into -1.
            SetDefaultIndex();
            base.LoadContent();
        }

        protected virtual void SetDefaultIndex()
        {
            MenuIndex = 0;
        }

        /// <summary>
        /// Used to respond to a menu action (ie: A Button).
        /// </summary>
        /// <param name="button"></param>
        public virtual void HandleClick(Button button)
        {
        }

        #region Update and Draw

        /// <summary>
        /// The menu entry which is selected.
        /// </summary>
        public MenuEntry CurrentEntry
        {
            // Returns null for -1. The setter turns an entry not in the list into -1 through
            // IndexOf.
            get { return MenuIndex >= 0 && MenuIndex < MenuEntries.Count ? MenuEntries[MenuIndex] : null; }
            set { MenuIndex = MenuEntries.IndexOf(value); }
        }

        /// <summary>
        /// Adds a menu entry to the menu screen.
        /// </summary>
        /// <param name="entry">The entry to add.</param>
        public MenuEntry Add(MenuEntry entry)
        {
            // Appends without touching MenuIndex, so an empty menu keeps -1 until SetDefaultIndex
            // or a move selects something.
            MenuEntries.Add(entry);
            return entry;
        }

        /// <summary>
        /// Removes a menu entry by index. This is the prefered way to remove a menu entry since removing by entry has to search for it each time.
        /// </summary>
        /// <param name="index">The index of the menu entry to remove.</param>
        public bool Remove(int index)
        {
            var removed = false;
            if (index >= 0 && index < MenuEntries.Count)
            {
                var entry = MenuEntries.ElementAt(index);
                removed = Remove(entry);
            }
            return removed;
        }

        /// <summary>
        /// Removes a specific menu entry.
        /// </summary>
        /// <param name="entry">The menu entry to remove.</param>
        public bool Remove(MenuEntry entry)
        {
            var index = MenuEntries.IndexOf(entry);
            if (index == -1)
            {
                return false;
            }
            MenuEntries.Remove(entry);
            // Only an index past the end is corrected. With 3 entries and index 2 selected,
            // removing any entry leaves Count 2, so MenuIndex becomes 1. Removing an entry before
            // the selection keeps the index, so the selection lands on the next entry.
            if (MenuIndex >= MenuEntries.Count())
            {
                MenuIndex--;
            }
            return true;
        }

        #endregion

        #region Input Handling

        /// <summary>
        /// Responds to user input, changing menu selections as necessary.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (IgnoreInput) return;

            // If the most recently added MenuList handles the input, nothing below runs.
            if (MenuLists.Count > 0 && MenuLists[MenuLists.Count - 1].HandleInput(this, gameTime, input))
                return;

            // Mouse handling claims input on a right click, or when the mouse moved over an entry.
            if (HandleMouse(gameTime, input))
                return;

            if (MenuActive)
            {
                PlayerIndex playerIndex;
                // The current entry and FocusManager get first chance at input only when a
                // controlling player is set.
                if (ControllingPlayer.HasValue)
                {
                    playerIndex = ControllingPlayer.Value;

                    var entry = CurrentEntry;
                    if (entry != null && entry.HandleInput(this, gameTime, input))
                        return;

                    if (FocusManager.HandleInput(this, gameTime, input))
                        return;
                }

                bool menuUpdated = false;

                // At most one direction is taken per update, checked in the order up, down, left,
                // right.
                if (input.IsMenuUpHeld(ControllingPlayer))
                {
                    menuUpdated = MoveUp();
                }
                else if (input.IsMenuDownHeld(ControllingPlayer))
                {
                    menuUpdated = MoveDown();
                }
                else if (input.IsMenuLeftHeld(ControllingPlayer))
                {
                    menuUpdated = MoveLeft();
                }
                else if (input.IsMenuRightHeld(ControllingPlayer))
                {
                    menuUpdated = MoveRight();
                }

                if (menuUpdated)
                {
                    PlayMenuMovedSound();
                    // After a keyboard or pad move the mouse is ignored until it moves, so a
                    // cursor resting on another entry cannot pull the selection back.
                    IgnoreMouse = true;
                }

                bool disabled;
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                {
                    // Plays the select sound on success and the disabled sound for a missing or
                    // disabled entry. It stays silent when an enabled entry declines the select.
                    if (OnSelect(playerIndex, out disabled))
                        AudioManager.PlaySound(LookAndFeel.MenuSelect);
                    else if (disabled)
                        AudioManager.PlaySound(LookAndFeel.MenuDisabledSelect);
                }
                else if (input.IsMenuEdit(ControllingPlayer, out playerIndex))
                {
                    OnEdit(playerIndex);
                }
            }
            PlayerIndex index;
            // These checks run even when MenuActive is false, and only the first that matches
            // fires.
            if (input.IsMenuCancel(ControllingPlayer, out index))
                OnCancel(index);
            else if (input.IsDeleteMenu(index))
                OnXPressed(index);
            else if (input.IsCursorLeft(ControllingPlayer, out index))
                OnBumperLeft(index);
            else if (input.IsCursorRight(ControllingPlayer, out index))
                OnBumperRight(index);
        }

        protected void PlayMenuMovedSound(GameTime gameTime)
        {
            if (!MouseMoved)
                return;

            var time = gameTime.TotalGameTime.TotalMilliseconds;
            // Mouse changes at 1000 ms and 1120 ms play a sound, but one at 1050 ms is silent.
            // Without mouse movement, nothing plays.
            if (time - lastMouseMenuChange > 100)
            {
                PlayMenuMovedSound();
                lastMouseMenuChange = time;
            }
        }

        protected virtual void PlaySelectedSound()
        {
            AudioManager.PlaySound(LookAndFeel.MenuSelect);
        }

        protected virtual void PlayMenuMovedSound()
        {
            AudioManager.PlaySound(LookAndFeel.MenuMove);
        }

        protected virtual bool MoveUp()
        {
            // The prefix result is the unclamped value passed to the setter. From index 0 it is -1
            // and from -1 it is -2, so both wrap to the last entry. The method returns true even
            // for an empty list.
            if (--MenuIndex < 0)
                MenuIndex = MenuEntries.Count - 1;

            return true;
        }

        protected virtual bool MoveDown()
        {
            // Wraps the same way through the unclamped result. With 4 entries at index 3 the
            // result is 4, equal to Count, so the selection goes to 0.
            if (++MenuIndex == MenuEntries.Count)
                MenuIndex = 0;

            return true;
        }

        protected virtual bool MoveLeft()
        {
            MenuEntry current = CurrentEntry;
            // Follows the entry's Left link. A missing or self link returns false, so no move
            // sound plays. A link to an entry outside MenuEntries gives IndexOf -1 and clears the
            // selection.
            if (current != null && current.Left != null)
            {
                if (current.Left != current)
                {
                    MenuIndex = MenuEntries.IndexOf(current.Left);
                    return true;
                }
            }

            return false;
        }

        protected virtual bool MoveRight()
        {
            MenuEntry current = CurrentEntry;

            if (current != null && current.Right != null)
            {
                if (current.Right != current)
                {
                    MenuIndex = MenuEntries.IndexOf(current.Right);
                    return true;
                }
            }
            return false;
        }

        protected virtual bool OnSelect(PlayerIndex playerIndex, out bool disabled)
        {
            return OnSelect(CurrentEntry, playerIndex, out disabled);
        }

        protected bool OnSelect(MenuEntry entry, PlayerIndex playerIndex, out bool disabled)
        {
            // Focus is set before the enabled check, so a disabled or null entry still becomes the
            // focus target. Only an enabled entry gets OnSelectEntry, and its result decides the
            // select sound.
            disabled = entry == null || !entry.IsEnabled;
            FocusManager.SetFocus(entry);
            if (!disabled)
                return entry.OnSelectEntry(playerIndex);

            return false;
        }

        protected virtual void OnEdit(PlayerIndex playerIndex)
        {
            bool fromFocus = false;
            // Without a selection, the focused entry is used instead. An entry's Tab, if it is in
            // MenuEntries, becomes both selection and focus. Without a Tab, OnEditEntry runs only
            // for an entry taken from the selection, not from focus.
            MenuEntry entry = CurrentEntry;
            if (entry == null)
            {
                entry = FocusManager.CurrentFocus as MenuEntry;
                if (entry == null)
                    return;

                fromFocus = true;
            }

            if (entry.Tab != null)
            {
                int tabIndex = MenuEntries.IndexOf(entry.Tab);
                if (tabIndex != -1)
                {
                    MenuIndex = tabIndex;
                    FocusManager.SetFocus(entry.Tab);
                    PlaySelectedSound();
                }
            }
            else if (!fromFocus)
            {
                entry.OnEditEntry(playerIndex);
            }
        }

        public void CloseMenu()
        {
            // Goes through OnCancel so DisableExit and any override still apply. With no
            // controlling player, player one is used.
            OnCancel(ControllingPlayer ?? PlayerIndex.One);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            if (!DisableExit)
                ExitScreen();
        }

        protected virtual void OnXPressed(PlayerIndex playerIndex)
        {
        }

        protected virtual void OnBumperLeft(PlayerIndex playerIndex)
        {
        }

        protected virtual void OnBumperRight(PlayerIndex playerIndex)
        {
        }

        #endregion

        /// <summary>
        /// Add an option to the right-client menu.
        /// </summary>
        /// <param name="key">Context menu entry</param>
        /// <param name="action">Specified action</param>
        public void AddContext(string key, Action action) { actions[key] = action; }

        /// <summary>
        /// Shows the enumeration of context menu options at the given position on screen.
        /// </summary>
        /// <param name="position">Position for the context menu</param>
        /// <returns>Returns TRUE if context was shown</returns>
        protected bool ShowContext(Vector2 position)
        {
            // With no context items, no ContextMenu screen is added and the result is false, which
            // HandleMouse stores in HasContext.
            var context = GetContextMenu(CurrentEntry).ToList();
            if (!context.Any()) return false;

            var menu = new ContextMenu(this, position);
            menu.AddText(context);
            AddScreen(menu, false);
            return true;
        }

        /// <summary>
        /// Gets the context menu to show based on the given menu entry parameter.
        /// </summary>
        /// <param name="entry">Entry to show context for</param>
        /// <returns>Enumeration of context menu items</returns>
        protected virtual IEnumerable<string> GetContextMenu(MenuEntry entry)
        { 
            // The default ignores the entry and offers every key added with AddContext.
            return actions.Keys;
        }

        /// <summary>
        /// Perform the action associated with the given context menu text.
        /// </summary>
        /// <param name="text"></param>
        public void SelectContext(string text)
        {
            // Clears HasContext before running the action. Text with no matching action runs
            // nothing.
            HasContext = false;
            if (actions.ContainsKey(text))
                actions[text]();
        }

        /// <summary>
        /// Add a menuEntry to the "Mouse" menu entry. As "Mouse" menu entry is always there
        /// this menuEntry will also always visible and active at mouse move.
        /// </summary>
        /// <param name="menuEntry"></param>
        public void AddMouseEntry(MenuEntry menuEntry)
        {
            MouseEntries.Add(menuEntry);
        }

        public override void Draw(GameTime gameTime)
        {
            // All four layers share one Begin/End, in the order fade, screen, menu, mouse entries.
            SpriteBatch.Begin();

            SpriteBatch.FadeBackground(Viewport, Color.Black * TransitionAlpha, FadeBackground);
            DrawScreen(gameTime);
            DrawMenu(gameTime);
            DrawMouseMenu(gameTime);

            SpriteBatch.End();
        }

        protected virtual void DrawScreen(GameTime gameTime)
        {
        }

        protected virtual void DrawMenu(GameTime gameTime)
        {
            foreach (var entry in MenuEntries)
                entry.Draw(this, gameTime);

            for (int i = 0; i < MenuLists.Count; i++)
                MenuLists[i].Draw(this, gameTime);
        }

        protected virtual void DrawMouseMenu(GameTime gameTime)
        {
            // Mouse entries are drawn only when Visible, but UpdateMouseMenu updates all of them.
            foreach (var entry in MouseEntries)
                if (entry.Visible)
                    entry.Draw(this, gameTime);
        }


        /// <summary>
        /// While a context menu is open, Update passes coveredByOtherScreen as false, so this
        /// screen keeps updating beneath it.
        /// </summary>
        public bool HasContext { get; set; }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen && !HasContext);
        }

        protected override void Update(GameTime gameTime)
        {
            // On a storage IO failure, every entry and list update is skipped.
            if (StorageContainerIO.IOFailure)
            {
                return;
            }

            UpdateMenu(gameTime);
            UpdateMouseMenu(gameTime);
        }

        protected virtual void UpdateMenu(GameTime gameTime)
        {
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                // An entry is active only when it is at MenuIndex and the screen IsActive. Lists
                // are always passed true.
                MenuEntries[i].Update(this, IsActive && (i == MenuIndex), gameTime);
            }
            for (int i = 0; i < MenuLists.Count; i++)
            {
                MenuLists[i].Update(this, true, gameTime);
            }
        }

        protected virtual void UpdateMouseMenu(GameTime gameTime)
        {
            // The active flag follows curMouseEntry, set by the mouse handling, not MenuIndex.
            for (int i = 0; i < MouseEntries.Count; i++)
                MouseEntries[i].Update(this, IsActive && (i == curMouseEntry), gameTime);
        }
    }
}
