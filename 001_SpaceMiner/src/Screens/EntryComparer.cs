/*
 * Adapts MenuEntry's own CompareTo into a Comparer for sorting the crafting menu's entry lists.
 */
using System.Collections.Generic;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class EntryComparer : Comparer<MenuEntry>
    {
        public override int Compare(MenuEntry x, MenuEntry y)
        {
            return x.CompareTo(y);
        }
    }
}
