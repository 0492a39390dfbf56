/*
 * Background for the awards screen that draws the award backplate with no title and puts the close
 * control at a scaled offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class AwardsBackground : ScreenBackground
    {
        public AwardsBackground()
            : base(StaticResources.AwardBackplate)
        {
            ShowTitle = false;
            CloseOffset = new Vector2(-64, 32) * Scale;
        }

        public override void SetBounds(int width, int height)
        {
            base.SetBounds(width, height);

            // The inner area ignores the width and height passed in. At Scale 2 it becomes (60,
            // 70, 704, 732).
            _innerBounds = new Rectangle(
                                        (int)(30 * Scale),
                                        (int)(35 * Scale),
                                        (int)(352 * Scale),
                                        (int)(366 * Scale));
        }
    }
}
