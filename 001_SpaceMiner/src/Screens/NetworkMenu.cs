/*
 * Shared base for the network menus: a scrolling dialog with a dimmed background, a tinted panel
 * behind the scroll area, and controller hints stacked down the right edge of that area.
 * LoadContent fixes the scroll bounds before the base loads, so subclasses such as HostMenu can
 * read ScrollBounds.Value once base.LoadContent returns.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using Prilerel;
using Prilerel.Helpers;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.Network.IO;
using static Prilerel.Network.PrilerelNetworkHandler;
using SpaceMiner.Screens.Backgrounds;


namespace SpaceMiner.Screens
{
    public abstract class NetworkMenu : ScrollDialog
    {
        #region Fields

        Texture2D _scrollbg;

        #endregion

        #region Initialization

        public NetworkMenu()
            : base(String.Empty)
        {
            // Fades the screen beneath to half opacity and uses the small font for dense lists.
            this.FadeBackground = 0.5f;
            this.Font = GameFonts.TinyFont;
        }

        #endregion

        #region Load

        public override void LoadContent()
        {
            this.SetScrollBounds();

            base.LoadContent();

            this._scrollbg = base.Content.Load<Texture2D>("black");
        }

        /// <summary>
        /// Xbox uses fixed pixel bounds; elsewhere the panel is wider and scaled by
        /// GameScreen.Scale. Subclasses can override this for other layouts.
        /// </summary>
        protected virtual void SetScrollBounds()
        {
            if (this.XboxDisplay)
            {
                this.ScrollBounds = new Rectangle(66, 234, 722, 370);
            }
            else
            {
                this.ScrollBounds = new Rectangle(66, 234, 820, 370).Scale(GameScreen.Scale, false);
            }
        }

        #endregion

        #region Background

        protected override BaseBackground GetBackground()
        {
            return new MultiplayerBackground();
        }

        #endregion

        #region Draw

        protected override void LayoutDisplayButtons()
        {
            var buttons = this.ButtonList.Values.ToList();

            // With no buttons, there is nothing to place.
            if (!buttons.Any())
            {
                return;
            }

            Rectangle scrollBounds = this.ScrollBounds.Value;
            // Every step uses the first button's image height plus a 5-pixel gap, starting 5 below
            // the top. Example: a top of 234 and a height of 40 put the buttons at 239, 284 and
            // 329.
            Texture2D first = buttons[0].Image;
            int spacing = 5;

            int y = scrollBounds.Top + spacing;
            int x = scrollBounds.Right;

            foreach (ButtonInfo button in buttons)
            {
                button.Position = new Vector2(x, y);
                y += first.Height + spacing;
            }
        }

        protected override void DrawMenu(GameTime gameTime)
        {
            // The panel is drawn before the base menu so the entries appear on top of it, at 30%
            // of the transition alpha.
            if (this.ScrollBounds.HasValue)
                this.SpriteBatch.Draw(this._scrollbg, this.ScrollBounds.Value, Color.White * this.TransitionAlpha * .3f);

            base.DrawMenu(gameTime);
        }
        #endregion
    }
}
