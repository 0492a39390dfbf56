/*
 * A background that draws the ComputerScreen texture cut into nine source rectangles and hides the
 * title; Clone returns a fresh instance with the same setup.
 */
using Microsoft.Xna.Framework;
using Prilerel.Screens.Menu;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner
{
    public class ComputerBackground : BaseBackground
    {

        /// <summary>
        /// Three columns 28, 581 and 28 pixels wide by three rows 27, 147 and 27 high tile a 637 by
        /// 201 region into corners, edges and center.
        /// </summary>
        private static readonly Rectangle[] sourceRect = new Rectangle[]
		{
			new Rectangle(0, 0, 28, 27),
			new Rectangle(28, 0, 581, 27),
			new Rectangle(28 + 581, 0, 28, 27),
			new Rectangle(0, 27, 28, 147),
			new Rectangle(28, 27, 581, 147),
			new Rectangle(28 + 581, 27, 28, 147),
			new Rectangle(0, 27 + 147, 28, 27),
			new Rectangle(28, 27 + 147, 581, 27),
			new Rectangle(28 + 581, 27 + 147, 28, 27)
		};

        public ComputerBackground()
            : base(StaticResources.ComputerScreen)
        {
            SetSourceBounds(ComputerBackground.sourceRect);
            ShowTitle = false;
        }

        public override BaseBackground Clone()
        {
            return new ComputerBackground();
        }

    }
}
