/*
 * Shows a connecting message while a join request runs, then either starts gameplay or reports
 * failure. The constructor hands OnJoin to the network handler as its callback, and OnJoin only
 * records the result in two flags that Update polls each frame. Until the callback arrives, Update
 * checks for a join timeout. ExitScreen stops the network and resets the local gamer whenever it
 * runs without a callback result.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Network;
using Prilerel.Network.PC;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    /// <summary>
    /// Shows a message while attempting to connect to the game, and loads
    /// the gameplay screen on success
    /// </summary>
    public class ConnectingScreen : MessageBox
    {
        private bool m_hasConnected;
        /// <summary>
        /// Set by OnJoin, and m_hasConnected has no meaning until then. While this is false,
        /// ExitScreen tears the network down.
        /// </summary>
        private bool m_callbackAvailable;

        public ConnectingScreen(NetworkSessionInfo session)
            : base("Connecting", 
            string.Format("Connecting to {0}", session.JoinTag),
            null, LookAndFeel.TitleYPos)
        {
            SetWidth(500);
            SetHeight(200);
            m_callbackAvailable = false;

            PrilerelNetworkHandler.NetworkHandler.JoinGame(session,
                    OnJoin);
        }
        public void OnJoin(bool joined)
        {
            m_hasConnected = joined;
            m_callbackAvailable = true;
        }
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!m_callbackAvailable)
            {
                // Passed this frame's elapsed seconds. On a timeout the screen shows an error and
                // exits, which also stops the network because no callback arrived.
                if (PrilerelNetworkHandler.NetworkHandler.
                        HasJoinTimedOut((float)gameTime.ElapsedGameTime.TotalSeconds))
                {
                    DisplayOk(String.Empty, "Failed to join game. Connection timed out.", YPosition);
                    ExitScreen();
                }
                return;
            }
            if (m_hasConnected)
            {
                var loadScreen = new GameplayScreen(ScreenManager, ControllingPlayer.Value, false);
                LoadingScreen.LoadJoin(loadScreen);
            }
            else
            {
                // Cleared before ExitScreen so that a failed join also gets the network stop and
                // gamer reset there.
                m_callbackAvailable = false;
                DisplayOk(String.Empty, "Failed to join game.", YPosition);
                ExitScreen();
            }
        }
        public override void ExitScreen()
        {
            if (!m_callbackAvailable)
            {
                var pcHanderl = PrilerelNetworkHandler.NetworkHandler as NetworkHandler_PC;
                if (pcHanderl != null)
                {
                    pcHanderl.StopNetwork();
                    pcHanderl.ResetTHISGamer();
                }
                var xnaHandler = PrilerelNetworkHandler.NetworkHandler as NetworkHandler_XNA;
                if (xnaHandler != null)
                {
                    // Falls back to PlayerIndex.One when no controlling player is set.
                    PlayerIndex pi = GlobalHelpers.ControllingPlayer ?? PlayerIndex.One;
                    xnaHandler.StopNetwork();
                    xnaHandler.ResetTHISGamer(pi);
                }
            }
            base.ExitScreen();
        }
    }
}
