/*
 * A base for small popup dialogs that leave the game running behind them. The constructor sets the
 * small font, the Hud color for title and text, and the popup and close flags. The overrides
 * supply a PopupBackground and a blue-tinted x button that closes the menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public abstract class BlueDialog : BaseDialog
    {
        protected Color TextColor { get; set; }
        
        protected BlueDialog(string text) : base(text)
        {
            base.Font = GameFonts.SmallFont;        
            // TextColor gets the Hud color first and TitleColor takes the same value, so
            // subclasses start with title and body in one color.
            base.TitleColor = TextColor = LookAndFeel.Hud;
            base.IsPopup = true;
            base.KeepRunningGame = true;
            base.ShowClose = true;
        }
        
        protected override BaseBackground GetBackground()
        {
            return new PopupBackground();
        }
        
        protected override void AddCloseButton(ContentManager content)
        {
            var closeButton = MouseButton.LoadStateButton(this, content, "MenuTextures", "x", "x-hover");
            closeButton.Color = GlobalHelpers.HudBlueColor;
            closeButton.Position = base.Background.ClosePosition;
            closeButton.Selected = base.CloseMenu;
        }
    }
}
