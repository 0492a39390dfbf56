/*
 * Each request for the main menu initialises the options, starts the title music and returns a new
 * MainMenu.
 */
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.IO;
using Prilerel.Audio;

namespace SpaceMiner.Screens
{
    /// <summary>Main manager for the dynamic menu system</summary>
    public class XM_MenuManager : MenuManager
    {
        public override MenuScreen GetMainMenu()
        {
            OptionsIO.InitializeOptions();
            AudioManager.PlayTitleMusic();

            return new MainMenu();
        }
    }
}
