/*
 * Shows a text entry dialog for one player by adding a TextboxDialog, built from the title,
 * description, default text and onTextEntered callback, to the screen manager.
 */
using Microsoft.Xna.Framework;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace Prilerel
{
    public class KeyboardHelper
    {
        public static void GetKeyboardInput(ScreenManager screenManager, PlayerIndex playerIndex, string title,
            string description, string defaultText, System.Action<string> onTextEntered)
        {
            var menu = new TextboxDialog(title, description, defaultText, onTextEntered);
            screenManager.AddScreen(menu, playerIndex);
        }
    }
}
