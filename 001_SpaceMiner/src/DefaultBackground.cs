/*
 * Standard menu background cut from slices of the menu texture, with a title position, a close
 * offset, a widened inner area and fallback sizes for zero dimensions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class DefaultBackground : BaseBackground
    {
        public DefaultBackground()
            : base(StaticResources.MenuBackground)
        {
            // Plates is a static field, so its initializer has already run before this constructor
            // passes it on.
            SetSourceBounds(Plates);
            TitlePosition = new Vector2(30, 15) * Scale;
            CloseOffset = new Vector2(-54, 9) * Scale;
        }

        /// <summary>
        /// Returns a fresh instance built from the defaults. No state of this instance is carried
        /// over.
        /// </summary>
        public override BaseBackground Clone()
        {
            return new DefaultBackground();
        }

        public override void SetBounds(int width, int height)
        {
            base.SetBounds(width, height);
            // Adds 30 scaled units to the width the base computed. At Scale 2 that is 60 pixels.
            _innerBounds.Width += (int)(30*Scale);
        }
		
		#region Private

		/// <summary>
		/// Nine source rectangles laid out in a 3×3 grid. The columns start at x 0, 22 and 272 with
		/// widths 22, 250 and 59. The rows start at y 0, 59 and 354 with heights 55, 289 and 23.
		/// </summary>
		private static readonly Rectangle[] Plates = new[]
                                                     {
                                                        new Rectangle(0, 0, 22, 55),
                                                             new Rectangle(22, 0, 250, 55),
                                                                  new Rectangle(272, 0, 59, 55),

                                                         new Rectangle(0, 59, 22, 289),
                                                              new Rectangle(22, 59, 250, 289),
                                                                   new Rectangle(272, 59, 59, 289),

                                                         new Rectangle(0, 354, 22, 23),
                                                              new Rectangle(22, 354, 250, 23),
                                                                   new Rectangle(272, 354, 59, 23),
                                                     };

		#endregion

		/// <summary>
		/// Only zero values are replaced. Width falls back to the scaled backplate width and height
		/// to the scaled value of 380.
		/// </summary>
		protected override void SetDefault(ref int width, ref int height)
        {
            if (width == 0)
                width = ScaleValue(Backplate.Width);

            if (height == 0)
                height = ScaleValue(380);
        }
    }
}
