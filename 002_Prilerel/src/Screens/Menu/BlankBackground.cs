/*
 * Gives a background with no texture and the title hidden, and cloning simply builds a new one.
 */
namespace Prilerel.Screens.Menu
{
    public class BlankBackground : BaseBackground
    {
        public BlankBackground() : base(null)
        {
            ShowTitle = false;
        }

        public override BaseBackground Clone()
        {
            return new BlankBackground();
        }
    }
}
