/*
 * Networking menu background: loads its titled texture, then sets the close offset and the inner
 * content rectangle, both multiplied by the background's Scale.
 */
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens.Backgrounds
{
    public class MultiplayerBackground : LoadedScreenBackground
    {
        public MultiplayerBackground() : base("MenuTextures\\Networking\\background-with-title-text")
        {
            CloseOffset = new Vector2(-79, +113) * Scale;
        }

        public override void SetBounds(int width, int height)
        {
            base.SetBounds(width, height);
            _innerBounds = new Rectangle(57, 172, 823, 218).Scale(Scale);
        }
    }
}
