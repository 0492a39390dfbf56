using System;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Prilerel.Network
{
    /// <summary>
    /// XNA implementation of NetworkSessionList
    /// </summary>
    public class NetworkSessionList_XNA : NetworkSessionList
    {
        /// <summary>
        /// Generates list of NetworkSessionInfo_XNA structures from XNA AvailableNetworkSessionCollection.
        /// </summary>
        public NetworkSessionList_XNA(AvailableNetworkSessionCollection sessions)
        {
            // The collection is kept so it can be disposed together with this list.
            _availableSessions = sessions;

            //If we have any matched network sessions.
            if (sessions != null)
            {
                //Convert all found sessions to NetworkSessionInfo_XNA structures and pack it into one list.
                foreach (AvailableNetworkSession session in sessions)
                {
                    Add(new NetworkSessionInfo_XNA(session));
                }
            }
        }

        public override void Dispose()
        {
            //Dispose the matched network sessions.
            if (!_isDisposed && _availableSessions != null)
            {
                _availableSessions.Dispose();
            }

            base.Dispose();
        }

        private readonly AvailableNetworkSessionCollection _availableSessions;
    }
}
