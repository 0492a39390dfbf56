/*
 * A dialog background cut from the StaticResources.Dialog texture as a nine-part grid, with a
 * centered small-font title. Its inner area and close-button offset are adjusted each time it is
 * sized.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
	public class PopupBackground : BaseBackground
	{
        /// <summary>
        /// The columns are 25, 480 and 40 pixels wide and the rows are 40, 162 and 40 high. The
        /// parts are listed corner, edge, corner row by row, with the center fifth.
        /// </summary>
        private static readonly Rectangle[] bounds = new[] {
           new Rectangle(0 , 0  , 25, 40 ),
           new Rectangle(25, 0  , 480,  40),
           new Rectangle(505, 0  , 40, 40 ),
           new Rectangle(0 , 40 , 25, 162),
           new Rectangle(25, 40 , 480, 162),
           new Rectangle(505, 40 , 40, 162),
           new Rectangle(0 , 202, 25, 40 ),
           new Rectangle(25, 202, 480, 40 ),
           new Rectangle(505, 202, 40, 40 ),           
        };

        public PopupBackground()
            : base(StaticResources.Dialog)
        {
            SetSourceBounds(bounds);
            TitleFont = GameFonts.SmallFont;
            CenterTitle = true;
        }

        public override void SetBounds(int width, int height)
        {
            base.SetBounds(width, height);
            // This runs after the base sizing, so the inner area is widened by 31 and the close
            // offset is scaled from the freshly set bounds.
            _innerBounds.Width += 31;
            CloseOffset = new Vector2(-40f, 10f) * Scale;
        }

        public override BaseBackground Clone()
        {
            return new PopupBackground();
        }
	}
}
