using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// Defines an interface for laying out menus.
    /// </summary>
    public interface IMenuLayout
    {
        /// <summary>
        /// The overload without gap lets the layout choose its own spacing between entries.
        /// </summary>
        void LayoutMenu(IList<MenuEntry> menuEntries, Rectangle bounds);
        void LayoutMenu(IList<MenuEntry> menuEntries, Rectangle bounds, int gap);
    }
}
