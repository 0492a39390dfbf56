/*
 * Base for the help dialogs: sets up a 550 by 400 button dialog and adds a B back button before
 * the base content loads.
 */
using Prilerel.Screens.Menu;
using Prilerel.Screens;
using Prilerel;

namespace SpaceMiner
{
    public class DaisyDialog : ButtonDialog
    {
        protected DaisyDialog(string title)
            : base(title)
        {
            SetWidth(550);
            SetHeight(400);
            YPosition = -1;
        }
        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");
            base.LoadContent();
        }
    }
}
