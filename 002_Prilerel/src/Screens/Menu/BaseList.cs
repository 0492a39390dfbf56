/*
 * Holds the ordered entries of one menu together with a cursor into them, on behalf of the owning
 * menu screen. Callers fill the publicly exposed entry list. MoveUp and MoveDown step the cursor
 * with wraparound, and SelectedEntry reads the entry under it. Subclasses can override Bounds and
 * the moves and can set the cursor directly.
 */
namespace Prilerel.Screens.Menu
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Lidgren.Network;
    using Prilerel;

    public abstract class BaseList
    {
        private bool isActive;
        private Rectangle bounds;
        private List<MenuEntry> menuEntries;
        private int menuIndex;
        private MenuScreen menuScreen;

        /// <summary>
        /// The count only sets the list's initial capacity, so the list starts empty. Every new
        /// list starts active.
        /// </summary>
        protected BaseList(MenuScreen menuScreen, int count)
        {
            this.MenuScreen = menuScreen;
            this.MenuEntries = new List<MenuEntry>(count);
            this.IsActive = true;
        }

        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
            }
        }

        /// <summary>
        /// An empty list yields null. Otherwise this relies on MenuIndex lying within the list's
        /// range.
        /// </summary>
        public MenuEntry SelectedEntry()
        {
            if (this.MenuEntries.Count > 0)
            {
                return this.MenuEntries[this.MenuIndex];
            }
            return null;
        }

        public virtual Rectangle Bounds
        {
            get
            {
                return this.bounds;
            }
            set
            {
                this.bounds = value;
            }
        }

        public List<MenuEntry> MenuEntries
        {
            get
            {
                return this.menuEntries;
            }
            private set
            {
                this.menuEntries = value;
            }
        }

        protected int MenuIndex
        {
            get
            {
                return this.menuIndex;
            }
            set
            {
                this.menuIndex = value;
            }
        }

        protected MenuScreen MenuScreen
        {
            get
            {
                return this.menuScreen;
            }
            private set
            {
                this.menuScreen = value;
            }
        }

        /// <summary>
        /// With fewer than two entries there is nowhere to move, so the index stays put and false
        /// is returned. With three entries, index 0 drops to -1 and wraps to 2.
        /// </summary>
        public virtual bool MoveUp()
        {
            if (this.MenuEntries.Count < 2)
            {
                return false;
            }
            if (--this.MenuIndex < 0)
            {
                this.MenuIndex = this.MenuEntries.Count - 1;
            }
            return true;
        }

        /// <summary>
        /// With three entries, index 2 rises to 3, equals Count, and wraps to 0.
        /// </summary>
        public virtual bool MoveDown()
        {
            if (this.MenuEntries.Count < 2)
            {
                return false;
            }
            if (++this.MenuIndex == this.MenuEntries.Count)
            {
                this.MenuIndex = 0;
            }
            return true;
        }
    }
}
