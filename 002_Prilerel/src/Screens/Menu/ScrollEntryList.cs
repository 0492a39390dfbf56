using System;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// This is an entry list that needs scroll buttons
    /// along with the supporting functions.
    /// </summary>
    public class ScrollEntryList : ButtonEntryList
    {
        /// <summary>
        /// Specifies the top most menu entry to display
        /// </summary>
        private int _scrollIndex;

        private int _minSelection;

        protected Microsoft.Xna.Framework.Graphics.Texture2D UpArrow { get; set; }
        protected Microsoft.Xna.Framework.Graphics.Texture2D DownArrow { get; set; }
        /// <summary>
        /// Specifies the clickable rectangle of the
        /// up arrow button
        /// </summary>
        protected Rectangle UpRect { get; set; }
        
        /// <summary>
        /// Specifies the clickable rectangle of the
        /// down arrow button
        /// </summary>
        protected Rectangle DownRect { get; set; }
        /// <summary>
        /// Specifies the maximum number of entries to display at once
        /// </summary>
        public int MaxEntries { get; set; }
        
        /// <summary>
        /// Specifies the top most menu entry to display
        /// </summary>
        protected int ScrollIndex
        {
            // Setting the scroll index marks the list to recompute which entries are visible on
            // the next update.
            get => _scrollIndex;
            private set
            {
                _scrollIndex = value;
                _requireListRefresh = true;
            }
        }
        
        /// <summary>
        /// When set to true, menu selection wraps around
        /// with the MoveUp and MoveDown functions
        /// </summary>
        public bool ScrollThrough { get; set; }

        private bool _requireListRefresh = true;

        public ScrollEntryList(Microsoft.Xna.Framework.Graphics.SpriteFont font)
            : base(font)
        {
            UpArrow = LookAndFeel.UpArrow;
            DownArrow = LookAndFeel.DownArrow;
        }

        protected int MinSelection
        {
            get => _minSelection;
            set
            {
                _minSelection = value;

                // since the selected item might be above the minimum selection
                // force that the menu always descend menu items until a
                // selectable item is reached or until all items above the index have been unselectable
                var startIndex = MenuIndex;
                // Moves the selection down until it reaches the minimum; stops if it comes back to
                // the start index, so a list with no selectable items there cannot loop forever.
                while (MenuIndex < _minSelection)
                {
                    base.MoveDown();

                    if (startIndex == MenuIndex)
                    {
                        break;
                    }
                }
            }
        }

        public override Rectangle Bounds
        {
            get => base.Bounds;
            set
            {
                base.Bounds = value;
                
                // The arrow hit areas follow any change of bounds.
                SetScrollArrows(value);
            }
        }

        /// <summary>
        /// Support function that sets the rectangles to be
        /// clickable that are associate with the 2 arrows
        /// used to scroll through lists when applicable.
        /// </summary>
        /// <param name="bounds">Total list bounds</param>
        public void SetScrollArrows(Rectangle bounds)
        {
            // Arrows sit at the right edge, inset 5 scaled units from the top and bottom.
            Vector2 tempUpPosition = new Vector2(bounds.Right - (UpArrow.Width * MenuEntry.Scale),
                bounds.Y + (5 * MenuEntry.Scale));
            Vector2 tempDownPosition = new Vector2(bounds.Right - (DownArrow.Width * MenuEntry.Scale),
                bounds.Bottom - (DownArrow.Height + 5) * MenuEntry.Scale);
            UpRect = new Rectangle((int)tempUpPosition.X, (int)tempUpPosition.Y,
                (int)(UpArrow.Width * MenuEntry.Scale), (int)(UpArrow.Height * MenuEntry.Scale));
            DownRect = new Rectangle((int)tempDownPosition.X, (int)tempDownPosition.Y,
                (int)(DownArrow.Width * MenuEntry.Scale), (int)(DownArrow.Height * MenuEntry.Scale));
        }

        protected override bool HandleMouseMenu(MenuScreen menuScreen, Microsoft.Xna.Framework.GameTime gameTime, InputState input, Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            var found = base.HandleMouseMenu(menuScreen, gameTime, input, playerIndex);
            // The arrows are tested only when no entry handled the mouse.
            if (!found && input.IsMouseButtonLeftClicked())
            {
                found = CheckForUpPressed() || CheckForDownPressed();
            }

            return found;
        }

        private bool CheckForUpPressed()
        {
            // A click on the arrow counts as handled only when the selection actually moved.
            return UpRect.Contains(MousePos) && MoveUp();
        }

        private bool CheckForDownPressed()
        {
            return DownRect.Contains(MousePos) && MoveDown();
        }

        protected override bool MoveUp()
        {
            var menuIndexChanged = base.MoveUp();

            if (!menuIndexChanged)
            {
                return false;
            }

            // When the selection rises above the window, the window follows it up.
            if (MenuIndex < ScrollIndex)
            {
                ScrollIndex = MenuIndex;
            }
            else if (MenuIndex == (MenuEntries.Count - 1)) // jump from first entry to last?
            {
                // After wrapping to the last entry, the window shows the final MaxEntries entries.
                ScrollIndex = MaxEntries == 0 ? 0 : MenuEntries.Count - MaxEntries;
            }

            return true;
        }

        protected override bool MoveDown()
        {
            var menuIndexChanged = base.MoveDown();

            if (!menuIndexChanged)
            {
                return false;
            }

            // When the selection steps just past the window, the window moves down one so it is
            // the last visible entry.
            if (MenuIndex == (ScrollIndex + MaxEntries))
            {
                ScrollIndex = MenuIndex - (MaxEntries - 1);
            }
            else if (MenuIndex == 0) // jump from last entry to first?
            {
                // After wrapping from the last entry to the first, the window returns to the top.
                ScrollIndex = 0;
            }

            return true;
        }

        /// <summary>
        /// End index, exclusive; with MaxEntries 0 every entry is shown.
        /// </summary>
        protected int LastEntry => MaxEntries == 0 ? MenuEntries.Count : Math.Min(MenuEntries.Count, ScrollIndex + MaxEntries);

        protected override void DrawList(MenuScreen menuScreen, Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.DrawList(menuScreen, gameTime);
            DrawScroll(menuScreen);
        }

        protected virtual void DrawScroll(MenuScreen menuScreen)
        {
            // Arrows are drawn only when entries overflow the window or wrap-around scrolling is
            // on.
            if (!ScrollThrough && (MaxEntries <= 0 || MenuEntries.Count <= MaxEntries))
                return;

            var spriteBatch = menuScreen.SpriteBatch;
            var color = Color.White * menuScreen.TransitionAlpha;
            
            Extensions.Draw(spriteBatch, UpArrow, UpRect, null, MenuEntry.Scale, color);
            Extensions.Draw(spriteBatch, DownArrow, DownRect, null, MenuEntry.Scale, color);
        }
        
        protected override void UpdateList(MenuScreen menuScreen, bool hasFocus, Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (_requireListRefresh)
            {
                var lastIndex = LastEntry;
                
                // Entries outside [ScrollIndex, LastEntry) are hidden before the list is re-laid
                // out.
                for (var i = 0; i < MenuEntries.Count; ++i)
                {
                    var show = i >= ScrollIndex && i < lastIndex;
                    MenuEntries[i].Visible = show;
                }

                RefreshList(false);
                
                _requireListRefresh = false;
            }
            
            base.UpdateList(menuScreen, hasFocus, gameTime);
        }
    }
}
