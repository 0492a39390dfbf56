/*
 * Screen background that loads the alien control panel image and keeps a fixed inner rectangle
 * scaled to the current screen size.
 */
using Prilerel;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class BotBackground : LoadedScreenBackground
    {
        public BotBackground()
            : base(@"BotScreen\Alien_Control_Panel")
        {
        }

        public override void SetBounds(int width, int height)
        {
            base.SetBounds(width, height);
            // The inner rectangle is given in unscaled image pixels and is rescaled on every
            // bounds change.
            _innerBounds = new Microsoft.Xna.Framework.Rectangle(205, 141, 162, 396).Scale(Scale, false);
        }
    }
}
