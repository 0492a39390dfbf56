/*
 * Draws one row of the join-session menu. Each row shows the session's join tag, a mode label at a
 * fixed column, the current player count near the right edge and a ping string to its left. Widths
 * are measured once in the constructor, so every row lines up the same way. Update refreshes the
 * player count before each draw.
 */
namespace SpaceMiner.Screens
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Prilerel;
    using Prilerel.Network;
    using Prilerel.Screens;
    using Prilerel.Screens.Menu;
    using SpaceMiner.GameObjects;
    using System.Text;

    public class JoinEntry : Text
    {
        /// <summary>
        /// Gap between the ping string and the player count.
        /// </summary>
        private const int PingBarSep = 16;

        private readonly float m_HostWidth;
        private readonly float m_GamerWidth;
        private readonly float m_DefWidth;
        private int m_PingWidth;
        private float m_PingTen;
        public NetworkSessionInfo Session { get; private set; }

        // Formatting (gamer score, ping) properties.
        private readonly StringBuilder m_PingString = new StringBuilder(3);
        /// <summary>
        /// Starts as the MaxGamers text so the measured width below fits the widest count and the
        /// count column stays right-aligned; Update then holds the session's player count in it.
        /// </summary>
        private readonly StringBuilder m_GamerString = new StringBuilder(PrilerelNetworkHandler.MaxGamers.ToString());
        /// <summary>
        /// Kept when the session reports no game-mode property.
        /// </summary>
        private readonly string m_ModeString = "Normal";

        public JoinEntry(SpriteFont font, NetworkSessionInfo session, float width)
            : base(font, session.JoinTag)
        {
            this.Session = session;

            // Get mode string.
            int? diff = session.Properties(SessionProperties.Setting_GameMode);
            if (diff.HasValue)
            {
                this.m_ModeString = PlayerOptions.GetDifficultyMode(diff.Value);
            }

            this.m_HostWidth = width;
            this.m_GamerWidth = this.Font.MeasureString(this.m_GamerString).X;

            // The mode column sits one 20-'M' width from the row start, wide enough for that many
            // broad glyphs in the join tag.
            this.m_DefWidth = this.Font.MeasureString("MMMMMMMMMMMMMMMMMMMM").X;

            this.Width = width;
            
        }

        public override void Update(MenuScreen screen, bool hasFocus, GameTime gameTime)
        {
            // Call base.
            base.Update(screen, hasFocus, gameTime);
            // Clears and refills the same builder each update instead of creating a new string.
            this.m_GamerString.Length = 0;
            this.m_GamerString.AppendNumber(this.Session.CurrentGamerCount);
        }

        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.SpriteBatch;
            Color color = this.TextColor;
            Vector2 pos = this.Position;
            float alpha = screen.TransitionAlpha;

            spriteBatch.DrawShadowString(this.Font,this.Text, pos, MenuEntry.Scale, color, alpha);

            // Draw mode string.
            if (this.m_ModeString != null)
            {
                spriteBatch.DrawShadowString(this.Font, this.m_ModeString, pos + new Vector2(this.m_DefWidth, 0), MenuEntry.Scale, color, alpha);
            }

            // Draw number of players string.
            pos.X += this.m_HostWidth - this.m_GamerWidth;
            spriteBatch.DrawShadowString(this.Font, this.m_GamerString, pos, MenuEntry.Scale, color, alpha);

            // Draw ping bar string.
            pos.X -= this.m_PingTen + JoinEntry.PingBarSep;
            spriteBatch.DrawShadowString(this.Font ,this.m_PingString, pos, MenuEntry.Scale, color, alpha);
        }
    }
}
