#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Prilerel.Screens.Menu
{
    public class CloseButton : Button        
    {
        /// <summary>
        /// Lets callers move the button after it is created.
        /// </summary>
        public void SetPosition(Vector2 position)
        {
            this.Position = position;
        }
    }
}
