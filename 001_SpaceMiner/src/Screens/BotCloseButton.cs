/*
 * Creates a close button on a menu screen that closes that menu when selected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SpaceMiner.Screens
{
    using Prilerel.Screens;
    using Prilerel.Screens.Menu;

    public class BotCloseButton
    {
        public static void Load(MenuScreen screen, ContentManager content, Vector2 position)
        {
            MouseButton entry = MouseButton.LoadStateButton(screen, content, "BotScreen", new string[] { "Alien_UI_Unselected_X", "Alien_UI_Hover_X" });
            entry.OnSelected += delegate (object sender, PlayerIndexEventArgs e)
            {
                screen.CloseMenu();
            };
            // Position is given unscaled and multiplied by GameScreen.Scale, so callers pass
            // base-layout coordinates.
            entry.Position = position * GameScreen.Scale;
        }
    }
}
