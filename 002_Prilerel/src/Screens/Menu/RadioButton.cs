/*
 * Builds radio-button menu items that select through a shared ButtonGroup, which keeps at most one
 * item selected.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// A selectable menu item that never unselects
    /// </summary>
    public class RadioButton : SelectionItem
    {
        public ButtonGroup Group { get; set; }

        public RadioButton(SpriteFont font, string text)
            : base(font, text, @"MenuTextures\Dialog\radiobutton")
        {
        }

        /// <summary>
        /// With no Group set, choosing the button changes nothing here.
        /// </summary>
        protected override void HandleSelection()
        {
            if (Group != null)
            {
                Group.Select(this);
            }
        }
    }

    /// <summary>
    /// Represents a group of radio buttons
    /// </summary>
    public class ButtonGroup
    {
        public SelectionItem SelectedItem { get; private set; }

        /// <summary>
        /// The previous item is cleared before the new one is marked, so selecting the same item
        /// again leaves it selected, and passing null leaves nothing selected.
        /// </summary>
        public void Select(SelectionItem item)
        {
            if (SelectedItem != null)
            {
                SelectedItem.Selected = false;
            }
            SelectedItem = item;
            if (SelectedItem != null)
            {
                SelectedItem.Selected = true;
            }
        }
    }
}
