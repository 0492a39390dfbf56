/*
 * Manages a two-button toggle between the public and the friends-only server list on a networking
 * dialog, and keeps the friend names used to filter hosts. When the network handler reports no
 * friend support, LoadContent, Update and Draw do nothing, SwitchList and FriendListSelected
 * return false, and IsFriend checks an empty list. LoadContent must run before Update or Draw,
 * because it creates the buttons. SwitchList moves the selection, Update passes each button
 * whether it is the selected one, and FriendListSelected reports which list is chosen.
 */
namespace SpaceMiner.Screens
{
    using System.Collections.Generic;
    using Prilerel.Network;
    using Prilerel.Screens;
    using Prilerel.Screens.Menu;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    public class FriendManager
    {
        private Button m_Non, m_All, m_Selected;
        private Image m_ArrowImage;

        private bool m_SupportsFriendList;
        private List<string> m_FriendList = new List<string>();

        public FriendManager()
        {
            // Friend support is read once, when the object is built.
            this.m_SupportsFriendList = PrilerelNetworkHandler.NetworkHandler.SupportsFriends;
        }

        public void LoadContent(BaseDialog menu, float x, float y)
        {
            if (!m_SupportsFriendList) return;

            // Load textures.
            var content = menu.Content;
            Texture2D allInActive = content.Load<Texture2D>("MenuTextures\\Networking\\public-inactive");
            Texture2D allHover = content.Load<Texture2D>("MenuTextures\\Networking\\public-hover");
            Texture2D allActive = content.Load<Texture2D>("MenuTextures\\Networking\\public-active");

            Texture2D nonInActive = content.Load<Texture2D>("MenuTextures\\Networking\\friends-inactive");
            Texture2D nonHover = content.Load<Texture2D>("MenuTextures\\Networking\\friends-hover");
            Texture2D nonActive = content.Load<Texture2D>("MenuTextures\\Networking\\friends-active");
            Texture2D arrow = content.Load<Texture2D>("ButtonTextures\\ltrt-switch");

            PlayerIndex controller = menu.ControllingPlayer ?? PlayerIndex.One;

            // Moves the row up by one button height plus 5, scaled, so the buttons sit above the
            // given y.
            y -= (int)((allInActive.Height + 5) * GameScreen.Scale);

            this.m_All = new Button(menu.Font, string.Empty,
                allInActive, allHover, allActive, allInActive);

            menu.AddButton(m_All, x, y);
            x += m_All.Width;

            // The public list starts selected.
            this.m_Selected = m_All;

            // Create Button - Not all servers.
            this.m_Non = new Button(menu.Font, string.Empty,
                nonInActive, nonHover, nonActive, nonInActive);

            // The friend list is fetched once here for the controlling player, or player one if
            // there is none. Later changes appear only when LoadContent runs again.
            this.m_FriendList = PrilerelNetworkHandler.NetworkHandler.GetFriendList(controller);

            menu.AddButton(m_Non, x, y);
            // Leaves a 32-unit gap before the switch arrow.
            x += m_Non.Width + 32F;

            m_ArrowImage = new Image { Texture = arrow, Position = new Vector2(x, y - 3) };
        }

        public bool SwitchList()
        {
            if (!m_SupportsFriendList) return false;

            // Switch selected button.
            this.m_Selected = this.m_All == this.m_Selected ? m_Non : m_All;

            return true;
        }

        public bool IsFriend(string host)
        {
            // Compares whole host strings with List.Contains, so names must match exactly.
            return m_FriendList.Contains(host);
        }

        public bool FriendListSelected()
        {
            return this.m_SupportsFriendList && this.m_Selected == this.m_Non;
        }



        public void Update(BaseDialog screen, GameTime gameTime)
        {
            if (!m_SupportsFriendList) return;
            Update(screen, m_Non, gameTime);
            Update(screen, m_All, gameTime);
        }

        void Update(BaseDialog screen, Button button, GameTime gameTime)
        {
            // A button shows as active only while it is the current selection.
            button.Update(screen, this.m_Selected == button, gameTime);
        }

        public void Draw(BaseDialog screen, GameTime gameTime)
        {
            if (!m_SupportsFriendList) return;
            m_All.Draw(screen, gameTime);
            m_Non.Draw(screen, gameTime);

            // The switch arrow is drawn only when the screen uses Xbox display, faded with the
            // screen transition.
            if (screen.XboxDisplay)
            {
                screen.SpriteBatch.DrawImage(m_ArrowImage, Color.White * screen.TransitionAlpha);
            }
        }
    }
}
