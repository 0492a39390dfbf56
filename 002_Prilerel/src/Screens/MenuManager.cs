using Prilerel.Screens.Menu;

namespace Prilerel.Screens
{
    /// <summary>
    /// Builds the menus the engine opens by itself, such as the main menu after start-up. The
    /// engine has no main menu of its own: a game sets LookAndFeel.MenuManager to a manager that
    /// overrides GetMainMenu.
    /// </summary>
    public class MenuManager
    {
        public virtual MenuScreen GetMainMenu()
        {
            return null;
        }
    }
}
