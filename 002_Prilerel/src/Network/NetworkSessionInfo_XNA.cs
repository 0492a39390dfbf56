using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Prilerel.Network
{
    /// <summary>
    /// Wraps an 'AvailableNetworkSession' found by the XNA network backend so 
    /// it can be shown by the generic network listing.
    /// </summary>
    public class NetworkSessionInfo_XNA : NetworkSessionInfo
    {
        /// <summary>
        /// The network session object this object wraps.
        /// </summary>
        public AvailableNetworkSession Session { get; private set; }

        /// <summary>
        /// Provides the count of players currently in game, or 3 if no 
        /// session is wrapped.
        /// </summary>
        public override int CurrentGamerCount
        {
            get { return (Session == null ? 3 : Session.CurrentGamerCount); }
        }

        /// <summary>
        /// Reads the gamertag from the session, so this overload needs a non-null session.
        /// </summary>
        public NetworkSessionInfo_XNA(AvailableNetworkSession session)
            : this(session.HostGamertag, session)
        {}

        /// <summary>
        /// Lets the caller supply the host gamertag separately; a null session here makes
        /// CurrentGamerCount report 3.
        /// </summary>
        internal NetworkSessionInfo_XNA(string hostGamertag, AvailableNetworkSession session)
        {
            HostGamertag = hostGamertag;
            Session = session;
        }

        /// <summary>
        /// Checks for a custom network session property matching 
        /// the 'key' and 'value' parameters to validate a given listed network 
        /// session.
        /// </summary>
        public override bool Properties(int key, int value)
        {
            NetworkSessionProperties props = this.Session.SessionProperties;
            // A property the session does not set compares as unset, so it never matches any
            // value, zero included.
            return (props != null && props[key] == value);
        }

        /// <summary>
        /// Returns the session property, if any is found.
        /// </summary>
        public override int? Properties(SessionProperties key)
        {
            NetworkSessionProperties props = this.Session.SessionProperties;
            // Returns null both when the session has no property collection and when that key is
            // unset, so callers cannot tell the two apart.
            return (props != null ? props[(int)key] : null);
        }
    }
}
