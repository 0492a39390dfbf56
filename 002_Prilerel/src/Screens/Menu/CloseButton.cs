#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Prilerel.Screens.Menu
{
    public class CloseButton : Button        
    {
        /// <summary>
        /// Drawn with the shared close textures; it joins the screen's mouse entries and closes the
        /// screen as Cancel would.
        /// </summary>
        public CloseButton(MenuScreen screen)
            : base(null, string.Empty, LookAndFeel.CloseButton, LookAndFeel.CloseButtonHover, LookAndFeel.CloseButtonHover, null)
        {
            OnSelected += (sender, e) => screen.CloseMenu();
            screen.AddMouseEntry(this);
        }

        /// <summary>
        /// Lets callers move the button after it is created.
        /// </summary>
        public void SetPosition(Vector2 position)
        {
            this.Position = position;
        }
    }
}
