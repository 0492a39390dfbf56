/*
 * Singleton layout that stacks menu entries top-down inside bounds. Entries start gap pixels in
 * from the top-left corner and are separated by the same gap.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Prilerel.Screens.Menu
{
    public class StandardLayout : IMenuLayout
    {
        public static readonly StandardLayout Layout = new StandardLayout();

        private StandardLayout()
        {
        }

        public void LayoutMenu(IList<MenuEntry> menuEntries, Rectangle bounds)
        {
            this.LayoutMenu(menuEntries, bounds, 10);
        }

        public void LayoutMenu(IList<MenuEntry> menuEntries, Rectangle bounds, int gap)
        {
            var position = new Vector2(bounds.X + gap, bounds.Y + gap);
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];
                if (menuEntry == null) continue;
                // An entry that would cross the bottom is hidden and takes no space, so a later,
                // shorter entry may still fit; nothing here makes an entry visible again. Example:
                // Y 0, height 100, gap 10, entries 40 high: entries sit at 10 and 60, and the
                // third (110 + 40 > 100) is hidden.
                if (position.Y + menuEntry.Height > bounds.Bottom) menuEntry.Visible = false;
                
                if (!menuEntry.Visible) continue;
                menuEntry.Position = position;
                position.Y += menuEntry.Height + gap;
            }
        }
    }
}
