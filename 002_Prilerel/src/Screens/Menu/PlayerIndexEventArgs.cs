using Microsoft.Xna.Framework;
using System;

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// Carries which controller raised a menu event so handlers can act for that player.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        /// <summary>
        /// The player who triggered the entry event.
        /// </summary>
        public PlayerIndex PlayerIndex { get; private set; }

    }
}
