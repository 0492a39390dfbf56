/*
 * Shows a window of at most a fixed number of menu entries from a longer list and scrolls it as
 * the selection moves. The selection is kept as a row within the window plus the index of the
 * first visible entry, and their sum is the absolute index. MoveUp, MoveDown, Remove and assigning
 * Items all go through MoveOneEntry, which steps with SlideUp or SlideDown until it lands on a
 * selectable entry. A change only sets a flag, and Draw then repositions and updates the visible
 * entries before drawing them. Draw also paints the up and down arrows, whose fixed rectangles
 * HandleInput hit-tests for mouse clicks.
 */
namespace SpaceMiner.Screens
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Prilerel;
    using Prilerel.Screens;
    using Prilerel.Screens.Menu;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ScrollList : MenuEntry
    {
        /// <summary>
        /// Window size given at construction; _numberOfDisplayedItems is this value capped by the
        /// item count.
        /// </summary>
        private readonly int _visibleItems;
        private readonly List<MenuEntry> _items = new List<MenuEntry>();
        private int _numberOfDisplayedItems;
        /// <summary>
        /// Row of the selection within the window, from 0 to _numberOfDisplayedItems - 1.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Absolute index of the top row; CurrentIndex adds the two, so with 3 and 2 the selected
        /// item is item 5.
        /// </summary>
        private int _firstVisibleItemIndex;
        /// <summary>
        /// Set whenever the window or the selection moves; Draw clears it by stacking the visible
        /// entries again.
        /// </summary>
        private bool _needUpdate;

        /// <summary>
        /// The list draws no text of its own, so a null font and empty text go to the base.
        /// </summary>
        public ScrollList(int visibleItems) : base((SpriteFont)null, string.Empty)
        {
            _visibleItems = visibleItems;
        }

        public MenuEntry SelectedItem
        {
            // Null for an empty list; otherwise the entry at the absolute index.
            get { return _items.Count == 0 ? null : _items[this.CurrentIndex]; }
        }

        private int CurrentIndex
        {
            get { return _firstVisibleItemIndex + _currentIndex; }
        }

        public int IndexOf(MenuEntry entry)
        {
            return _items.IndexOf(entry);
        }

        public IEnumerable<MenuEntry> Items
        {
            get { return _items; }
            set
            {
                // Assigning resets the window to the top. The non-increasing MoveOneEntry pass
                // then keeps row 0 if the first item can be selected, and otherwise moves down to
                // the first one that can.
                _items.Clear();
                if (value != null)
                {
                    _items.AddRange(value);
                }
                _currentIndex = _firstVisibleItemIndex = 0;
                _numberOfDisplayedItems = Math.Min(_visibleItems, _items.Count());
                if (_numberOfDisplayedItems > 0)
                {
                    this.MoveOneEntry(ScrollDirection.Down, false);
                }
                _needUpdate = true;
            }
        }

        protected override void UpdateEntry()
        {}
        
        public bool SetPosition(Vector2 mousePos, out bool changed)
        {
            changed = false;
            // Only visible entries are hit-tested. The loop stops at the first selectable entry
            // under the mouse, so entryIndex equals count when none matched.
            int count = Math.Min(_firstVisibleItemIndex + _visibleItems, _items.Count);
            int entryIndex;
            for (entryIndex = _firstVisibleItemIndex; entryIndex < count; entryIndex++)
            {
                var entry = _items[entryIndex];
                if (!entry.CanSelect || !entry.Contains(mousePos)) continue;
                break;
            }

            if (entryIndex == count) return false;
            // On a disabled list, a hit still reports the mouse as over it but does not move the
            // selection.
            if (!IsEnabled) return true;
            var index = entryIndex - _firstVisibleItemIndex;
            if (_currentIndex != index)
            {
                _needUpdate = true;
                _currentIndex = index;
                changed = true;
            }
            return true;
        }

        public bool MoveUp()
        {
            if (!_items.Any()) return false;
            if (_currentIndex == 0 && _firstVisibleItemIndex == 0)
            {
                return false;
            }

            var currentIndex = this.CurrentIndex;
            int firstVisibleItemIndex = _firstVisibleItemIndex;
            // Moves up to the previous selectable entry. The following non-increasing pass only
            // steps back down if the move stopped on an unselectable entry at the top of the list.
            // The return value reports whether anything moved.
            this.MoveOneEntry(ScrollDirection.Up, true);
            this.MoveOneEntry(ScrollDirection.Down, false);
            _needUpdate = ((currentIndex != this.CurrentIndex) || (firstVisibleItemIndex != _firstVisibleItemIndex));
            return _needUpdate;
        }

        public bool MoveDown()
        {
            if (!_items.Any()) return false;
            // Already on the last item, so there is nothing below.
            if (this.CurrentIndex + 1 == _items.Count) return false;
            int currentIndex = this.CurrentIndex;
            // Mirror of MoveUp: the upward pass only acts if the downward one stopped on an
            // unselectable entry.
            this.MoveOneEntry(ScrollDirection.Down, true);
            this.MoveOneEntry(ScrollDirection.Up, false);
            _needUpdate = currentIndex != this.CurrentIndex;
            return _needUpdate;
        }

        private void MoveOneEntry(ScrollDirection dir, bool increase)
        {
            // Works on copies and writes them back at the end. With increase false, the first pass
            // only checks the current entry, and later passes slide one step in dir. num counts
            // passes where the slide changed nothing, so the loop ends after two such passes at
            // the end of the list even if no selectable entry was found. SlideUp reaching the top
            // ends the loop at once.
            var newCurrentIndex = _currentIndex;
            var newFirstVisibleItemIndex = _firstVisibleItemIndex;

            bool firstPass = true;
            int num = 0;
            int numOfFirstItem, numOfCurrentItem;
            while (true)
            {
                numOfFirstItem = newFirstVisibleItemIndex;
                numOfCurrentItem = newCurrentIndex;
                if (increase || !firstPass)
                {
                    if (dir == ScrollDirection.Down) SlideDown(ref newCurrentIndex, ref newFirstVisibleItemIndex);
                    else if (SlideUp(ref newCurrentIndex, ref newFirstVisibleItemIndex)) break;
                }
                firstPass = false;

                if (numOfFirstItem == newFirstVisibleItemIndex && numOfCurrentItem == newCurrentIndex) num++;
                if (_items[newCurrentIndex + newFirstVisibleItemIndex].CanSelect || num >= 2) break;
            }
            _currentIndex = newCurrentIndex;
            _firstVisibleItemIndex = newFirstVisibleItemIndex;
        }

        private void SlideDown(ref int currentIndex, ref int firstVisibleItemIndex)
        {
            // Moves the row down inside the window and undoes the step if it would pass the last
            // item.
            if (++currentIndex < _numberOfDisplayedItems)
            {
                if (currentIndex + firstVisibleItemIndex >= _items.Count())
                {
                    currentIndex--;
                }
                return;
            }
            // At the bottom row the window scrolls instead: with 10 items, 6 rows, row 5 and top
            // 0, the row stays 5 and the top becomes 1. At top 4 the step would reach item 10, so
            // it is undone.
            currentIndex = _numberOfDisplayedItems - 1;
            if (++firstVisibleItemIndex + currentIndex >= _items.Count())
            {
                firstVisibleItemIndex--;
            }
        }

        private bool SlideUp(ref int currentIndex, ref int firstVisibleItemIndex)
        {
            // Returns true only when row and top were both already 0, meaning the top of the list
            // was reached. Otherwise the row moves up, or on row 0 the window scrolls up.
            if (--currentIndex >= 0) return false;
            currentIndex = 0;
            if (--firstVisibleItemIndex >= 0) return false;
            firstVisibleItemIndex = 0;
            return true;
        }

        private void UpdateDisplayedEntries(MenuScreen menuScreen, GameTime gameTime)
        {
            // Visible entries are stacked downward from the list's own position, each below the
            // previous one by its height. Each entry is updated with whether it holds the
            // selection.
            var gamerOffset = Position.Y;
            var fin = Math.Min(_firstVisibleItemIndex + _visibleItems, _items.Count);
            for (int i = _firstVisibleItemIndex; i < fin; i++)
            {
                _items[i].Update(menuScreen, i == _currentIndex + _firstVisibleItemIndex, gameTime);
                _items[i].Position = new Vector2(Position.X, gamerOffset); // we don't want items to scroll left or right, they end up in the position of the scroll list
                gamerOffset += _items[i].Height;
            }
            _needUpdate = false;
        }

		public bool Remove(MenuEntry entry)
        {
            // The index is taken before removal so it can be compared with the selection
            // afterwards.
            int index = _items.IndexOf(entry);
            if (!_items.Remove(entry))  return false;
            _numberOfDisplayedItems = Math.Min(_items.Count(), _visibleItems);
            // When the selected entry itself is removed, the selection moves up to a selectable
            // entry, and down again if that one is disabled.
            if (index == this.CurrentIndex)
            {
                this.MoveOneEntry(ScrollDirection.Up, true);
                if (this.CurrentIndex < _items.Count() && !_items[this.CurrentIndex].IsEnabled)
                {
                    this.MoveOneEntry(ScrollDirection.Down, true);
                }
            }
            else if (index < this.CurrentIndex)
            {
                // An entry above the selection was removed, so the selected entry moved up by one.
                if (_firstVisibleItemIndex > 0) _firstVisibleItemIndex--;
                else _currentIndex--;
            }
            _needUpdate = true;
            return true;
        }
        
        public override bool HandleInput(MenuScreen screen, GameTime gameTime, InputState input)
        {
            bool handled = false;
            if (input.IsMouseButtonLeftClicked())
            {
                if (_firstVisibleItemIndex > 0) //There is overflow up so show the clickable arrow
                {
                    Texture2D upArrow = LookAndFeel.UpArrow;
                    // Uses the same rectangles Draw uses for the arrows, scaled by
                    // MenuEntry.Scale. A hit moves the selection one step and consumes the input.
                    Rectangle rectangle = new Rectangle(459, 190, upArrow.Width, upArrow.Height).Scale(MenuEntry.Scale, false);
                    if (rectangle.Contains(input.GetMousePosition()))
                    {
                        this.MoveUp();
                        return true;
                    }
                }
                var count = Math.Min(_firstVisibleItemIndex + _visibleItems, _items.Count);
                // The down arrow exists only when entries remain below the window.
                if (count < _items.Count)
                {
                    Texture2D downArrow = LookAndFeel.DownArrow;
                    Rectangle rectangle2 = new Rectangle(459, 545, downArrow.Width, downArrow.Height).Scale(MenuEntry.Scale, false);
                    if (rectangle2.Contains(input.GetMousePosition()))
                    {
                        this.MoveDown();
                        return true;
                    }
                }
            }
            // Clicks anywhere else, and all other input, are left unhandled here.
            return handled;
        }

        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            if (!_items.Any()) return;
            // Positions and selection states are refreshed only after something has changed.
            if (_needUpdate) UpdateDisplayedEntries(screen, gameTime);
            var num = Math.Min(_firstVisibleItemIndex + _visibleItems, _items.Count);
            for (var i = _firstVisibleItemIndex; i < num; i++)
            {
                _items[i].Draw(screen, gameTime);
            }

            Texture2D texture;
            Rectangle dest;
            if (_firstVisibleItemIndex > 0) //There is overflow up so show the clickable arrow
            {
                texture = LookAndFeel.UpArrow;
                dest = new Rectangle(459, 190, texture.Width, texture.Height);
                screen.SpriteBatch.Draw(texture, dest, null, MenuEntry.Scale, Color.White * screen.TransitionAlpha);
            }

            num = Math.Min(_firstVisibleItemIndex + _visibleItems, _items.Count);
            if (num < _items.Count) //There is overflow down so show the clickable arrow
            {
                texture = LookAndFeel.DownArrow;
                dest = new Rectangle(459, 545, texture.Width, texture.Height);
                screen.SpriteBatch.Draw(texture, dest, null, MenuEntry.Scale, Color.White * screen.TransitionAlpha);
            }
        }

        private enum ScrollDirection
        {
            Up,
            Down
        }
    }
}
