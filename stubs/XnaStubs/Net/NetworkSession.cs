// Stands in for XNA 4's Microsoft.Xna.Framework.Net.NetworkSession, which MonoGame lacks: an Xbox LIVE or System Link game session. Without Xbox LIVE a session holds only this machine's signed-in gamer: Find finds no sessions, so none can be joined, and no one else joins one made here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSession : IDisposable
    {
        readonly List<LocalNetworkGamer> _localGamers = new List<LocalNetworkGamer>();

        NetworkSession(int maxLocalGamers)
        {
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
                if (_localGamers.Count < maxLocalGamers)
                    _localGamers.Add(new LocalNetworkGamer(gamer, _localGamers.Count == 0));
            SessionState = NetworkSessionState.Lobby;
        }

        /// <summary>
        /// Makes a session, in the lobby, of up to maxLocalGamers of this machine's signed-in
        /// gamers, the first of them its host.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            return new NetworkSession(maxLocalGamers);
        }

        /// <summary>
        /// Finds no sessions: there is no Xbox LIVE or System Link to find them on.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            return new AvailableNetworkSessionCollection();
        }

        /// <summary>
        /// Find finds none, so there is no session to join.
        /// </summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            throw new InvalidOperationException("There are no network sessions to join without Xbox LIVE.");
        }

        /// <summary>
        /// No one else is in a session here, so no one joins or leaves it and no other host ends
        /// it: these are never raised.
        /// </summary>
        public event EventHandler<GamerJoinedEventArgs> GamerJoined { add { } remove { } }

        public event EventHandler<GamerLeftEventArgs> GamerLeft { add { } remove { } }

        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded { add { } remove { } }

        public bool AllowHostMigration { get; set; }

        public bool AllowJoinInProgress { get; set; }

        public NetworkSessionState SessionState { get; private set; }

        public NetworkGamer Host
        {
            get { return _localGamers.Count > 0 ? _localGamers[0] : null; }
        }

        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers
        {
            get { return _localGamers.AsReadOnly(); }
        }

        public ReadOnlyCollection<NetworkGamer> RemoteGamers
        {
            get { return new ReadOnlyCollection<NetworkGamer>(new NetworkGamer[0]); }
        }

        public void ResetReady()
        {
            foreach (LocalNetworkGamer gamer in _localGamers)
                gamer.IsReady = false;
        }

        public void StartGame()
        {
            SessionState = NetworkSessionState.Playing;
        }

        public void EndGame()
        {
            SessionState = NetworkSessionState.Lobby;
        }

        /// <summary>
        /// There are no other machines to receive from.
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// The session holds no connection to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
