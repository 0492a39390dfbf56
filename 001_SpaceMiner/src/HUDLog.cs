/*
 * Scrollable fade dialog titled "Sensor HUD Log" with a B back button, capped at 15 entries with
 * selection scrolling. BuildLog runs once when content loads and again after each MoveUp or
 * MoveDown that the base dialog reports as done.
 */
using Microsoft.Xna.Framework;
using Prilerel.Screens.Menu;
using Color = Microsoft.Xna.Framework.Color;

namespace SpaceMiner
{
    namespace Screens
    {

        public class HUDLog : FadeDialog
        {
            public HUDLog()
                : base("Sensor HUD Log")
            {
                YPosition = -1;
                MaxEntries = 15;
                SelectionScroll = true;
            }

            public override void LoadContent()
            {
                AddDisplayButton("B","b-back");
                BuildLog();
                base.LoadContent();
            }

            protected override bool MoveDown()
            {
                // When the base refuses the move it returns false, nothing is rebuilt, and the
                // false is passed on.
                if (base.MoveDown())
                {
                    BuildLog();
                    return true;
                }
                return false;
            }

            protected override bool MoveUp()
            {
                if (base.MoveUp())
                {
                    BuildLog();
                    return true;
                }
                return false;
            }

            private void BuildLog()
            {
            }
        }

    }
}
