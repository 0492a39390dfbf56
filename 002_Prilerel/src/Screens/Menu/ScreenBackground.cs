/*
 * Wraps one texture as a background. It passes the whole texture rectangle as the fifth of nine
 * source bounds and leaves the other eight empty.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu
{
    public class ScreenBackground : BaseBackground
    {
        public ScreenBackground(Texture2D screen) : base(screen)
        {
            SetSourceBounds(Rectangle.Empty,
                            Rectangle.Empty,
                            Rectangle.Empty,
                            Rectangle.Empty,
                            new Rectangle(0, 0, screen.Width, screen.Height),
                            Rectangle.Empty,
                            Rectangle.Empty,
                            Rectangle.Empty,
                            Rectangle.Empty);
        }

        public override BaseBackground Clone()
        {
            // The clone is given the same current Backplate texture object.
            return new ScreenBackground(Backplate);
        }
    }
}
