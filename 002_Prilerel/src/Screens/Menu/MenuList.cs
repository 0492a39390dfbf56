/*
 * Scrollable vertical list of menu entries built on BaseList, showing a window of at most
 * MaxEntries items, where zero means every entry is shown. MoveUp and MoveDown either move the
 * selection and drag the window along with it (SelectionScroll) or scroll the window alone, while
 * the selection index itself comes from BaseList. Update lays out the visible entries from the top
 * of Bounds and records that range. Draw then renders the background, the recorded entries and the
 * up and down arrows, so Update must run before Draw for the latest scroll to show.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// MenuList provides base gfx and input handling for Menu screens
    /// </summary>
    public class MenuList : BaseList
    {
        /// <summary>
        /// Start of the window as of the last Update; DrawList reads this rather than
        /// firstMenuEntry, so drawing matches the last layout.
        /// </summary>
        int topMenuEntry;
        int minAllowedIndex;
        /// <summary>
        /// Index of the top visible entry; MoveUp and MoveDown change it, and it stays 0 when
        /// MaxEntries is 0.
        /// </summary>
        int firstMenuEntry;
        int lastMenuEntry;
        int maxEntries;

        readonly Texture2D blank = LookAndFeel.Blank;

        public Color? Background { get; set; }

        public Texture2D Up { get; set; }

        public Texture2D Down { get; set; }

        Vector2 UpPosition { get; set; }

        Vector2 DownPosition { get; set; }

        public int MaxEntries
        {
            get { return maxEntries; }
            set { maxEntries = value; }
        }

        bool selectionScroll;
        public bool SelectionScroll
        {
            get { return selectionScroll; }
            set { selectionScroll = value; }
        }

        /// <summary>
        /// Constructs a new list.
        /// </summary>
        public MenuList(MenuScreen screen, int max)
            : base(screen, 20)
        {
            Up = LookAndFeel.UpArrow;
            Down = LookAndFeel.DownArrow;
            MaxEntries = max;
        }

        /// <summary>
        /// Adds a menu entry to the menu screen.
        /// </summary>
        public void Add(MenuEntry entry)
        {
            this.MenuEntries.Add(entry);
        }

        public override Rectangle Bounds
        {
            get { return base.Bounds; }
            set
            {
                base.Bounds = value;
                // The arrows sit flush with the right edge, 5 pixels inside the top and bottom;
                // set Bounds again after changing Up or Down so the positions use the new
                // textures' sizes.
                this.UpPosition = new Vector2(Bounds.Right - Up.Width, Bounds.Y + 5);
                this.DownPosition = new Vector2(Bounds.Right - Down.Width, Bounds.Bottom - Down.Height - 5);
            }
        }

        public int MinSelection
        {
            get { return minAllowedIndex; }
            set
            {
                minAllowedIndex = value;
                int old = MenuIndex;
                // Steps the selection down until it reaches the minimum, stopping if a step lands
                // back on the starting index so the loop ends after a full wrap.
                while (this.MenuIndex < minAllowedIndex)
                {
                    base.MoveDown();
                    if (old == this.MenuIndex)
                    {
                        break;
                    }
                }
            }
        }

        public override bool MoveUp()
        {
            if (this.MaxEntries == 0)
            {
                return base.MoveUp();
            }

            bool changed = false;
            if (this.SelectionScroll)
            {
                // At the minimum allowed entry the selection stays put and the code falls through
                // to scroll the view instead; a minimum of 0 lets the selection move and wrap from
                // the top.
                if (this.MenuIndex > this.MinSelection || this.MinSelection == 0)
                {
                    base.MoveUp();
                    if (this.MenuIndex < firstMenuEntry)
                    {
                        firstMenuEntry = this.MenuIndex;
                    }
                    else if (this.MenuIndex == MenuEntries.Count - 1) // wrapped
                    {
                        // Wrapping to the last entry shows the final page: 10 entries with
                        // MaxEntries 4 give a window starting at 6.
                        firstMenuEntry = Math.Max(this.MenuEntries.Count - maxEntries, 0);
                    }
                    return true;
                }
            }

            // Reached without SelectionScroll or at the minimum selection: only the view moves,
            // and the result says whether it did.
            if (this.firstMenuEntry > 0)
            {
                this.firstMenuEntry--;
                changed = true;
            }
            return changed;
        }

        public override bool MoveDown()
        {
            if (this.MaxEntries == 0)
            {
                return base.MoveDown();
            }

            bool changed = false;
            if (this.SelectionScroll)
            {
                base.MoveDown();
                // Index 0 after a move means the selection wrapped, so the window resets to the
                // top and the selection steps past entries below the minimum, stopping if a step
                // makes no forward progress.
                if (MenuIndex == 0)
                {
                    firstMenuEntry = 0;
                    while (this.MenuIndex < minAllowedIndex)
                    {
                        int before = this.MenuIndex;
                        base.MoveDown();
                        if (this.MenuIndex <= before)
                        {
                            break;
                        }
                    }
                }
                else if (firstMenuEntry + maxEntries == this.MenuIndex)
                {
                    // The selection has just moved one past the last row of the window, so the
                    // window slides down by one: first 0, max 4 and index 4 give first 1.
                    firstMenuEntry++;
                }
                return true;
            }

            // Scrolls only while entries remain below the window.
            if (this.firstMenuEntry + maxEntries < this.MenuEntries.Count)
            {
                this.firstMenuEntry++;
                changed = true;
            }
            return changed;
        }

        private int LastEntry
        {
            get
            {
                // Exclusive end of the visible range; with no limit every entry is visible.
                if (this.maxEntries == 0)
                {
                    return MenuEntries.Count;
                }
                return Math.Min(MenuEntries.Count, firstMenuEntry + maxEntries);
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            // Entries are stacked from the top-left of Bounds, each placed below the previous one
            // by its own Height; only the visible window is positioned and updated.
            Vector2 position = new Vector2(Bounds.X, Bounds.Y);
            for (int i = firstMenuEntry; i < LastEntry; ++i)
            {
                MenuEntry entry = this.MenuEntries[i];
                entry.Position = position;
                entry.Update(MenuScreen, i == MenuIndex, gameTime);
                position.Y += entry.Height;
            }
            this.topMenuEntry = firstMenuEntry;
            this.lastMenuEntry = LastEntry;
        }

        protected virtual void DrawScroll()
        {
            if (this.firstMenuEntry > 0)
            {
                // draw the up arrow
                MenuScreen.SpriteBatch.Draw(Up, UpPosition, Color.White * MenuScreen.TransitionAlpha);
            }
            // The down arrow needs a limit, since with MaxEntries 0 the window already holds every
            // entry.
            if (this.MaxEntries > 0 && this.firstMenuEntry + this.MaxEntries < this.MenuEntries.Count)
            {
                // draw the down arrow
                MenuScreen.SpriteBatch.Draw(Down, DownPosition, Color.White * MenuScreen.TransitionAlpha);
            }
        }

        public void Draw(GameTime gameTime)
        {
            if (Background.HasValue)
            {
                // Drawn first so the entries and arrows appear over it, and faded with the
                // screen's transition.
                MenuScreen.SpriteBatch.Draw(this.blank, Bounds, Background.Value * this.MenuScreen.TransitionAlpha);
            }
            DrawList(gameTime);
            DrawScroll();
        }

        protected virtual void DrawList(GameTime gameTime)
        {
            for (int i = topMenuEntry; i < lastMenuEntry; i++)
            {
                MenuEntry entry = this.MenuEntries[i];
                entry.Draw(MenuScreen, gameTime);
            }
        }
    }
}
