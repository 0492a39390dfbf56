/*
 * Lays out a dialog's buttons as a vertical column centred within the inner bounds, then places
 * the visible ones again on each update. LoadContent runs the layout after the base content has
 * loaded, and UpdateMenu stacks entries downward from ButtonPosition by their height plus
 * ButtonGap.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu
{
    public abstract class ButtonDialog : ScrollDialog
    {
        protected Vector2 ButtonPosition { get; set; }
        protected float ButtonGap { get; set; }
        protected int ButtonOffset { get; set; }

        protected ButtonDialog(string title) : base(title) { }

        public override void LoadContent()
        {
            base.LoadContent();

            LayoutMenu();
        }

        protected virtual void LayoutMenu()
        {
            if (MenuEntries.Any() == false)
                return;

            var entry = MenuEntries[0];

            var x = CenterHorizontal(entry);

            // get total height, then center
            var labelHeight = entry.Height;
            var height = InnerBounds.Height - ButtonOffset;
            var entries = LastEntry;
            var totalLabelHeight = entries * labelHeight;
            // The gap is the spare height split into entries+1 slots and capped at 16. For
            // example, a height of 300 with 4 entries of 30 gives 180/5 = 36, which is capped to
            // 16. The start y is then (300-(120+48))/2 = 66 below the offset.
            ButtonGap = Math.Min(16, (height - (totalLabelHeight)) / (entries + 1));
            var y = InnerBounds.Y + ButtonOffset + (height - (totalLabelHeight + (ButtonGap * (entries - 1)))) / 2;

            ButtonPosition = new Vector2(x, y);
        }

        protected override void UpdateMenu(GameTime gameTime)
        {
            var buttonPosition = ButtonPosition;
            for (int i = ScrollIndex; i < LastEntry; i++)
            {
                var menuEntry = MenuEntries[i];
                menuEntry.Update(this, i == MenuIndex, gameTime);

                // CloseButton entries are still updated but take no slot in the column, so they
                // keep their own position.
                if (MenuEntries[i] is CloseButton)
                    continue;

                menuEntry.Position = buttonPosition;

                buttonPosition.Y += menuEntry.Height + ButtonGap;
            }
        }
    }
}
