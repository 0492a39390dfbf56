/*
 * Shows one networked player as a row in a host menu: a cleaned name on the left and, 300 pixels
 * to the right, a tag for the player's observer mode. The mode is read from the PlayerBase
 * attached to the gamer's Tag. That read happens only on the first Update and after the
 * parameterless Update() raises a flag, so the row refreshes only once Update() has been called.
 * Names that pass IsDeveloper get a suffix and are drawn in red unless focused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Helpers;
using Prilerel.Network;
using Prilerel.GameObjects;
using Text = Prilerel.Screens.Menu.Text;
using MenuEntry = Prilerel.Screens.Menu.MenuEntry;
using MenuScreen = Prilerel.Screens.Menu.MenuScreen;
using Extensions = Prilerel.Screens.Extensions;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    /// <summary>
    /// Helper class represents a player in the MultiplayerHostMenu.
    /// </summary>
    public class HostEntry : Text
    {
        #region Private Fields
        
        private const string MuteString = "[Observer]";
        private const string ObserverLockString = "[Observer Mode Permanently Off]";
        private const string HostString = "[Host Mode]";
        
        private readonly GamerInfo info;
        private bool isDevl = false;
        private ObserverMode playerObserverMode;
        private bool forceUpdate = true;

        #endregion // Fields


        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public HostEntry(SpriteFont font, GamerInfo gamer) : base(font, string.Empty)
        {
            info = gamer;
            // The name is cleaned against the entry's font, falling back to GameFonts.MediumFont
            // when none was supplied.
            var cleanName = Font != null ? StringCleaner.GetCleanString(gamer.Name, Font) : StringCleaner.GetCleanString(gamer.Name, GameFonts.MediumFont);
            if (cleanName.IsDeveloper())
            {
                isDevl = true;
                cleanName = string.Format("{0} [Ironvale]", cleanName);
            }

            Text = cleanName;
        }
        #endregion

        #region Update and Draw
        
        /// <summary>
        /// Updates the MenuEntry.
        /// </summary>
        public override void Update(MenuScreen screen, bool hasFocus, GameTime gameTime)
        {
            // forceUpdate starts true, so the mode is read on the first update and then cached
            // until Update() sets the flag again.
            if (forceUpdate)
            {
                playerObserverMode = GetPlayerMode();
                forceUpdate = false;
            }
            base.Update(screen, hasFocus, gameTime);
        }

        /// <summary>
        /// Forces an update of the HostEntry.
        /// </summary>
        public void Update()
        {
            forceUpdate = true;
        }

        private ObserverMode GetPlayerMode()
        {
            var gamer = info.Gamer;
            var player = gamer.Tag as PlayerBase;
            // A gamer whose Tag is not a PlayerBase counts as Disable. That shows the host tag for
            // the host and the permanently-off tag for anyone else.
            if (player == null)
            {
                return ObserverMode.Disable;
            }
            return player.ObservationMode;
        }


        /// <summary>
        /// Draws the MenuEntry.
        /// </summary>
        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            Color color = isDevl ? Color.Red : LookAndFeel.Normal;
            // Focus highlighting overrides the developer red.
            if (HasFocus) color = LookAndFeel.Highlight;
            Vector2 pos = this.Position;
            SpriteBatch sb = screen.SpriteBatch;
            sb.DrawShadowString(Font, Text, pos, Scale, color, screen.TransitionAlpha);

            pos.X += 300.0f;
            // Force mode draws no tag at all.
            if (playerObserverMode != ObserverMode.Force)
            {
                var str = GetModeString(playerObserverMode);
                sb.DrawShadowString(Font, str, pos, color, screen.TransitionAlpha);
            }
        }


        private string GetModeString(ObserverMode observerMode)
        {
            // Only the host with observer mode disabled gets the host tag. Otherwise Enable shows
            // the observer tag, and any other mode shows the permanently-off tag.
            if (info.Gamer.IsHost && playerObserverMode == ObserverMode.Disable)
            {
                return HostString;
            }
            return observerMode == ObserverMode.Enable ? MuteString : ObserverLockString;
        }
        #endregion
    }
}
