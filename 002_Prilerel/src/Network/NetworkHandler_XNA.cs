/*
 * Runs the game's network handler on the XNA Net session API. It signs in one local gamer, then
 * hosts or joins a single session and turns that session's events into NetworkMessage packets on
 * the base handler's receive queue. Sign-in must come first: SetGamer builds ThisGamer and Host,
 * and CreateSession looks for the matching local gamer by signedInGamer. Gamers accepted in
 * OnGamerJoined wait in gamerCache under _lock. The next Update registers them after
 * networkSession.Update has pumped the session. ThisGamer, Host and _networkGamers are replaced in
 * several places as the session moves from sign-in to hosting or joining.
 */
using System;
using System.Collections.Generic;
using Prilerel.Network.IO;
using Prilerel.Network.XNA;
using Prilerel.Screens;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Prilerel.Network
{
    public class NetworkHandler_XNA : PrilerelNetworkHandler
    {
        /// <summary>
        /// The {0} slot takes the reason chosen in OnSessionEnded, and the result travels as the
        /// HOST_DISCONNECT packet's Object.
        /// </summary>
        private const string LEFT_SESSION_FORMAT = "You have been disconnected from the network game : {0}";
        /// <summary>
        /// Host can only be one.
        /// </summary>
        private const int MAXIMUM_HOSTS = 1;
        /// <summary>
        /// Only one sign on is permitted.
        /// </summary>
        private SignedInGamer signedInGamer;

        /// <summary>
        /// Keeps the pending SignedIn subscription so a repeated SignIn can detach the old one
        /// before adding a new one; the handler also detaches itself and clears this field when it
        /// fires.
        /// </summary>
        private EventHandler<SignedInEventArgs> signInHandler;

        /// <summary>
        /// Set in CreateSession to the session's local gamer that matches signedInGamer, which is
        /// then marked ready.
        /// </summary>
        private LocalNetworkGamer localNetworkGamer;

        /// <summary>
        /// Null until CreateSession or Join succeeds, and set back to null by CloseGameSession or a
        /// failed Join; SessionState reports Ended while it is null.
        /// </summary>
        private NetworkSession networkSession;

        private NetworkSessionType sessionType;

        /// <summary>
        /// Gets the session.
        /// </summary>
        public NetworkSession Session
        {
            get { return networkSession; }
        }

        /// <summary>
        /// Gets the type of the session.
        /// </summary>
        /// <value>The type of the session.</value>
        public NetworkSessionType SessionType
        {
            get { return sessionType; }
            private set { sessionType = value; }
        }

        /// <summary>
        /// Sets the unique id for this network gamer.
        /// </summary>
        /// <param name="thisPlayersUniqueId">The unique ID.</param>
        public override void RegisterUniqueId(int thisPlayersUniqueId)
        {
            // UniqueID has only a protected setter, so a changed ID is applied by building a new
            // wrapper around the same XNA gamer, carrying over Tag, and replacing the old entry in
            // the gamer list.
            if ((ThisGamer != null) && (ThisGamer.UniqueID != thisPlayersUniqueId))
            {
                // This can occur in some circumstances
                NetworkGamer_XNA myGamer = ThisGamer as NetworkGamer_XNA;
                if (myGamer != null)
                {
                    NetworkGamer_XNA ngNew = new NetworkGamer_XNA(myGamer.XNAGamer, thisPlayersUniqueId);
                    ThisGamer = ngNew;
                    ngNew.Tag = myGamer.Tag;
                    _networkGamers.AddOrReplaceGamer(ngNew);
                }
            }    

            //We always need to let the client know to turn off sound.
            NetworkMessage sPacket = NetworkMessages.XNASoundOffMessage.PackMessage(thisPlayersUniqueId);
            // The sound-off packet is broadcast from ThisGamer with no single recipient on every
            // call, whether or not the ID changed, through the static handler's SendMessageR.
            sPacket.Gamer_From = ThisGamer;
            sPacket.Gamer_To = null;
            sPacket.Broadcast = true;
            PrilerelNetworkHandler.NetworkHandler.SendMessageR(sPacket);
        }

        /// <summary>
        /// Holds gamers accepted by OnGamerJoined until Update registers them; both sides touch it
        /// only inside lock on _lock.
        /// </summary>
        private List<NetworkGamer> gamerCache = new List<NetworkGamer>();

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkHandler_XNA"/> class.
        /// </summary>
        public NetworkHandler_XNA(int afinityXbox, NetworkSessionType sessionType)
            : base(afinityXbox)
        {
            // Starts with an empty gamer list and a limit of 16 gamers, which SetGamer may raise
            // once a gamer signs in.
            _packetManager = new PacketManager_XNA();
            _networkGamers = new PrilerelNetworkGamers();
            MaxGamers = 16;
            SupportsFriends = true;
            SupportsPrivacySettings = true;
            SessionType = sessionType;
        }

        /// <summary>
        /// Gets the gamertags of all the friends of the specified player.
        /// </summary>
        /// <param name="playerIndex">Index of the player.</param>
        /// <returns></returns>
        public override List<string> GetFriendList(PlayerIndex playerIndex)
        {
            // An unsigned index gives a null gamer, and that or a failing GetFriends ends in the
            // catch, so callers get an empty list instead of an exception.
            try
            {
                FriendCollection friends = SignedInGamer.SignedInGamers[playerIndex].GetFriends();
                List<string> result = new List<string>(friends.Count);

                foreach (FriendGamer friend in friends)
                {
                    result.Add(friend.Gamertag);
                }
                return result;
            }
            catch(Exception)
            {
                return new List<string>();
            }
        }


        /// <summary>
        /// Hosts a new network session.
        /// Note that the host always has the ID 0.
        /// This is a non-blocking call.
        /// </summary>
        public override void LaunchGame(NetworkGameOptions options)
        {       
            // Slot 0 carries the privacy setting and slot 1 the difficulty; anything reading these
            // session properties must use the same slot numbers.
            NetworkSessionProperties properties = new NetworkSessionProperties();
            properties[0] = options.PrivacySettings;
            properties[1] = options.Difficulty;
            
            // options.Host becomes the tag that CreateSession attaches to the local gamer.
            CreateSession(options.Host, properties, options.WorldName);
        }

        public override void JoinGame(NetworkSessionInfo sessionInfo, Action<bool> onJoin)
        {
            // Only infos built by NetworkSessionList_XNA carry an XNA session; any other kind
            // reports failure through onJoin at once, on the caller's thread.
            NetworkSessionInfo_XNA mySessionInfo = sessionInfo as NetworkSessionInfo_XNA;
            if (mySessionInfo == null)
            {
                onJoin(false);
                return;
            }

            BeginJoinSession(mySessionInfo.Session, onJoin);
        }

        /// <summary>
        /// Closes the network session for incoming join requests.
        /// </summary>
        public override void StopJoins()
        {
            // Calling this with no session does nothing.
            if (networkSession != null)
            {
                networkSession.AllowJoinInProgress = false;
            }
        }

        /// <summary>
        /// Starts a game.
        /// </summary>
        public void StartGame(GamerPresenceMode mode)
        {
            NetworkSession session = networkSession as NetworkSession;

            if (session == null)
            {
                return;
            }

            // Start the game if we're in the lobby.
            if (session.SessionState == NetworkSessionState.Lobby)
            {
                // ResetReady and StartGame move the session from Lobby to Playing; in any other
                // state the method does nothing, and presence changes for every signed-in gamer on
                // the console, not only those in the session.
                session.ResetReady();
                session.StartGame();

                // Change Xbox's status to playing.
                foreach (SignedInGamer sg in SignedInGamer.SignedInGamers)
                {
                    sg.Presence.PresenceMode = mode;
                }

                return;
            }
        }

        public void ReturnToLobby()
        {
            if (networkSession != null)
            {
                // EndGame takes the session from Playing back to Lobby; with no session nothing
                // happens.
                networkSession.EndGame();
            }
        }

        public override bool SignIn(ScreenManager screenManager, PlayerIndex playerIndex, Action action)
        {
            // An already signed-in gamer runs action synchronously; otherwise action runs later
            // from the SignedIn event after the guide's sign-in. Every path returns true,
            // including when ShowSignIn throws, and in that case the handler stays subscribed.
            SignedInGamer signedInGamer = SignedInGamer.SignedInGamers[playerIndex];
            if (signedInGamer != null)
            {
                // They're already signed in, set it here.
                SetGamer(signedInGamer);
                action();
            }
            else
            {
                if (signInHandler != null)
                {
                    SignedInGamer.SignedIn -= signInHandler;
                }
                signInHandler = (o, e) =>
                {
                    SignedInGamer.SignedIn -= signInHandler;
                    signInHandler = null;
                    SetGamer(e.Gamer);
                    // An event will notify you when the gamer is signed in.
                    action();
                };
                SignedInGamer.SignedIn += signInHandler;

                // Start the sign-in process
                try
                {
                    // One sign-in pane, not limited to online profiles.
                    Guide.ShowSignIn(1, false);
                }
                catch (Exception exc)
                {
                    Logger.Log(exc);
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns whether a gamer is signed in at the index, and on true rebuilds ThisGamer and
        /// Host through SetGamer.
        /// </summary>
        public bool ResetTHISGamer(PlayerIndex playerIndex)
        {
            SignedInGamer signedInGamer = SignedInGamer.SignedInGamers[playerIndex];
            if(signedInGamer != null)
            {
                SetGamer(signedInGamer);
                return true;
            }
            return false;
        }

        private void SetGamer(SignedInGamer signedInGamer)
        {
            // Signed.
            NetworkHandler_XNA aNetworkHandler = PrilerelNetworkHandler.NetworkHandler as NetworkHandler_XNA;
            if (aNetworkHandler._networkGamers.Count > 0)
            {
                aNetworkHandler._networkGamers.Flush();
            }

            // The limit is 31 when IsDeveloper returns true for the gamertag, otherwise 16.
            PrilerelNetworkHandler.MaxGamers = (signedInGamer.Gamertag.IsDeveloper()) ? 31 : 16;

            aNetworkHandler.signedInGamer = signedInGamer;

            // Create a network gamer representing the player.
            aNetworkHandler.ThisGamer = new NetworkGamer_XNA(signedInGamer, 0);
            aNetworkHandler.Host = aNetworkHandler.ThisGamer;
            aNetworkHandler._networkGamers.AddOrReplaceGamer(aNetworkHandler.ThisGamer);
        }

        public static NetworkGamer GetTarget(string gameTag)
        {
            // Returns null when no entry has this tag, when the entry is not an XNA wrapper, or
            // when the wrapper was built from a SignedInGamer and so has no XNAGamer.
            NetworkGamer_XNA vGT = PrilerelNetworkHandler.NetworkHandler._networkGamers.FindGamer(gameTag) as NetworkGamer_XNA;
            if (vGT == null)
            {
                return null;
            }
            return vGT.XNAGamer as NetworkGamer;
        }

        public override SessionState SessionState
        {
            get
            {
                // Only Lobby and Playing map across; a null session and every other XNA state
                // report Ended.
                if (networkSession == null)
                {
                    return SessionState.Ended;
                }

                switch (networkSession.SessionState)
                {
                    case NetworkSessionState.Lobby:
                        return SessionState.Lobby;
                    case NetworkSessionState.Playing:
                        return SessionState.Playing;
                }
                return SessionState.Ended;
            }
        }
        /// <summary>
        /// Builds the session list from the sessions available on the remote system.
        /// </summary>
        public override NetworkSessionList GetSessionList()
        {
            AvailableNetworkSessionCollection sessions = null;

            try
            {
                // Searches for sessions of this handler's type with one local gamer and no
                // property filter; on failure the error is logged and the null result becomes an
                // empty list in NetworkSessionList_XNA.
                sessions = NetworkSession.Find(SessionType, MAXIMUM_HOSTS, null);
            }
            catch (Exception exc)
            {
                Logger.Log(exc);
            }

            return new NetworkSessionList_XNA(sessions);
        }

        /// <summary>
        /// Creates the session.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="worldName">Name of the world.</param>
        /// <returns></returns>
        public bool CreateSession(object tag, NetworkSessionProperties properties, string worldName)
        {
            // Host player data for the world loads before the trial check; in trial mode the
            // method returns false without creating a session or queueing anything.
            HostIO.LoadPlayers(worldName);
            if (IsTrialMode)
            {
                return false;
            }
            StartManager(true);

            try
            {
                // The arguments are session type, one local gamer, MaxGamers total and one private
                // slot.
                networkSession = NetworkSession.Create(SessionType, MAXIMUM_HOSTS,
                                                       MaxGamers,
                                                       1, properties
                                                       );

                // Host migration is off, and joins in progress stay open until StopJoins closes
                // them.
                networkSession.AllowHostMigration = false;
                networkSession.AllowJoinInProgress = true;
                IsNetworkGame = true;

                // The sign-in wrapper is swapped for one around the session's local gamer, still
                // with ID 0, so ThisGamer and Host are the same object and IsHost is set. If no
                // local gamer matches signedInGamer, both keep their sign-in values.
                foreach (LocalNetworkGamer f in networkSession.LocalGamers)
                {
                    if (f.SignedInGamer == signedInGamer)
                    {
                        localNetworkGamer = f;
                        _networkGamers.RemoveGamer(ThisGamer);
                        Host = new NetworkGamer_XNA(f, 0);
                        ThisGamer = Host;
                        _networkGamers.AddOrReplaceGamer(Host);
                        IsHost = true;

                        // Set the Tag of the gamers.
                        f.Tag = tag;
                        localNetworkGamer.IsReady = true;
                    }
                }

                // A fresh packet manager and the event handlers are set up before
                // START_GAME_AS_HOST is queued locally, so the receive side sees the start only
                // when the session is ready.
                _packetManager = new PacketManager_XNA();
                RegisterWithSession();

                NetworkMessage sPacket = new NetworkMessage();
                sPacket.Gamer_From = ThisGamer;
                sPacket.Code = NetCode.START_GAME_AS_HOST;
                AppendToReceiveQueue(sPacket);
                _state = NetState.RUNNING;

                return true;
            }
            catch (Exception exc)
            {
                // A failed create sets the ERROR state and queues INIT_ERROR from ThisGamer so the
                // receive side learns of it, then the method returns false.
                _state = NetState.ERROR;
                NetworkMessage errorPacket = new NetworkMessage();
                errorPacket.Gamer_From = ThisGamer;
                errorPacket.Code = NetCode.INIT_ERROR;
                AppendToReceiveQueue(errorPacket);
                Logger.Log(exc);
            }

            return false;
        }

        /// <summary>
        /// Seeks a session as the client
        /// </summary>
        public void BeginJoinSession(AvailableNetworkSession joinSession, Action<bool> joinAction)
        {
            // Join runs on its own thread so the caller does not block; StartManager runs first on
            // the caller's thread, and joinAction is invoked from the join thread.
            Thread joinThread = new Thread((() => Join(joinSession, joinAction)));
            StartManager(true);
            joinThread.Start();
        }

        /// <summary>
        /// Joins a session as the client.
        /// </summary>
        private bool Join(AvailableNetworkSession availableNetworkSession, Action<bool> joinAction)
        {
            bool joined = false;

            try
            {
                // On success Host becomes a wrapper around the session's host with ID 0. ThisGamer
                // leaves the list here and returns through BeginRegisterGamer when its own
                // GamerJoined arrives, with ID -1 until RegisterUniqueId sets the real one.
                networkSession = NetworkSession.Join(availableNetworkSession);
                _networkGamers.RemoveGamer(ThisGamer);
                Host = new NetworkGamer_XNA((NetworkGamer)networkSession.Host, 0);
                _networkGamers.AddOrReplaceGamer(Host);
                _packetManager = new PacketManager_XNA();
                RegisterWithSession();
                IsNetworkGame = true;
                _state = NetState.RUNNING;
                joined = true;
            }
            catch (Exception exc)
            {
                // A failure queues INIT_ERROR, disposes any half-joined session, clears it and
                // sets ERROR; the finally block then reports the result to joinAction on both
                // paths.
                NetworkMessage errorPacket = new NetworkMessage();
                errorPacket.Code = NetCode.INIT_ERROR;
                AppendToReceiveQueue(errorPacket);

                if (networkSession != null)
                    networkSession.Dispose();
                networkSession = null;
                _state = NetState.ERROR;
                Logger.Log(exc);
            }
            finally
            {
                if (joinAction != null)
                {
                    joinAction(joined);
                }
            }
            return joined;
        }

        private void RegisterWithSession()
        {
            // Handlers are attached to each new session, created or joined, and fire from
            // networkSession.Update inside Update.
            networkSession.GamerJoined += OnGamerJoined;
            networkSession.GamerLeft += OnGamerLeft;
            networkSession.SessionEnded += OnSessionEnded;
        }

        /// <summary>
        /// Called when a Gamer leaves a session.
        /// </summary>
        void OnGamerLeft(object sender, GamerLeftEventArgs e)
        {
            // Gamers never registered, such as the host or rejected joiners, are ignored; a known
            // gamer is removed and a PLAYER_DISCONNECT from that gamer is queued.
            PrilerelNetworkGamer aLeavingPrilerelNetworkGamer = _networkGamers.FindGamer(e.Gamer.Gamertag);
            if (aLeavingPrilerelNetworkGamer == null)
            {
                return;
            }
            _networkGamers.RemoveGamer(aLeavingPrilerelNetworkGamer);

            NetworkMessage garbagePacket;
            NetworkMessage sPacket = new NetworkMessage();
            sPacket.Code = NetCode.PLAYER_DISCONNECT;
            sPacket.Gamer_From = aLeavingPrilerelNetworkGamer;
            garbagePacket = sPacket;
            AppendToReceiveQueue(garbagePacket);
        }

        protected override void CloseGameSession()
        {
            // Disposes the session and packet manager, runs the base cleanup, then installs a
            // fresh packet manager so the next session can start.
            if (networkSession != null)
            {
                networkSession.Dispose();
                networkSession = null;
            }
           
            if(_packetManager != null)
            {
                _packetManager.Dispose();
            }

            base.CloseGameSession();

            _packetManager = new PacketManager_XNA();
        }

        /// <summary>
        /// Called when a Gamer attempt to join a session.
        /// </summary>
        void OnGamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // Only accepted gamers are cached, and registration waits for Update, which drains the
            // same list under the same lock.
            if (BeginAccept(e))
            {
                lock (_lock)
                {
                    gamerCache.Add(e.Gamer);
                }
            }
        }

        private bool BeginAccept(GamerJoinedEventArgs e)
        {
            // Voice sending is switched off between the joiner and the other side: a local joiner
            // stops sending to each remote gamer, and for a remote joiner each local gamer stops
            // sending to it; any failure for one gamer is logged and the loop goes on.
            if (e.Gamer.IsLocal)
            {
                // Prevent the sent of packets to other local players connected locally.
                LocalNetworkGamer thisLNG = (LocalNetworkGamer)e.Gamer;
                foreach (NetworkGamer lng in Session.RemoteGamers)
                {
                    try
                    {
                        thisLNG.EnableSendVoice(lng, false);
                    }
                    catch (Exception exc)
                    {
                        Logger.Log(exc);
                    }
                }
            }
            else
            {
                // Prevent the sent of packets to remote players connected locally.
                NetworkGamer conGamer = e.Gamer;
                foreach (LocalNetworkGamer lng in Session.LocalGamers)
                {
                    try
                    {
                        lng.EnableSendVoice(conGamer, false);
                    }
                    catch (Exception exc)
                    {
                        Logger.Log(exc);
                    }
                }
            }

            // Prevents changing host.
            // Prevents banned players from connecting.
            if (e.Gamer.IsHost)
            {
                // The host is never cached; its entry comes from CreateSession or Join instead.
                return false;
            }

            // A tag that CheckBanned matches is kicked and not registered.
            if(CheckBanned(e.Gamer.Gamertag))
            {
                e.Gamer.Kick();
                return false;
            }

            return true;
        }

        private void BeginRegisterGamer(NetworkGamer networkGamer)
        {
            // Only the local gamer whose tag matches ThisGamer is re-wrapped, with ID -1; other
            // local gamers are ignored.
            if (networkGamer.IsLocal)
            {
                if (networkGamer.Gamertag == ThisGamer.Gamertag)
                {
                    // This's for any stuff that may of changed in the object.
                    ThisGamer = new NetworkGamer_XNA(networkGamer, -1);
                    _networkGamers.AddOrReplaceGamer(ThisGamer);
                }
            }
            else
            {
                // Remote gamers are tracked only on the host, which takes their ID from HostIO by
                // gamertag and queues PLAYER_JOINED; clients add nothing here.
                if (IsHost)
                {
                    // New user that we are tracking.
                    int uniqueID = HostIO.HostInfo.GetUniqueId(networkGamer.Gamertag);
                    PrilerelNetworkGamer aGamer = new NetworkGamer_XNA(networkGamer, uniqueID);
                    _networkGamers.AddOrReplaceGamer(aGamer);
                    NetworkMessage p = new NetworkMessage();
                    p.Code = NetCode.PLAYER_JOINED;
                    p.Gamer_From = aGamer;
                    AppendToReceiveQueue(p);
                }
            }
        }

        void OnSessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            // We've been disconnected.
            string leftSessionReason = "Unknown reason";
            // The three known end reasons get their own text and any other keeps "Unknown reason";
            // the packet carries no Gamer_From.
            switch (e.EndReason)
            {
                case (NetworkSessionEndReason.HostEndedSession):
                    leftSessionReason = "The host has quit the game";
                    break;

                case (NetworkSessionEndReason.RemovedByHost):
                    leftSessionReason = "You have been removed by the host";
                    break;

                case (NetworkSessionEndReason.Disconnected):
                    leftSessionReason = "The host has been disconnected";
                    break;
            }

            leftSessionReason = String.Format(LEFT_SESSION_FORMAT, leftSessionReason);
            NetworkMessage garbagePacket;
            NetworkMessage sPacket = new NetworkMessage();
            sPacket.Code = NetCode.HOST_DISCONNECT;
            sPacket.Object = leftSessionReason;
            garbagePacket = sPacket;
            AppendToReceiveQueue(garbagePacket);
        }

        /// <summary>
        /// Updates session state and processes received packets.
        /// </summary>
        protected override void Update()
        {
            // Keep reading packets on the network session.
            try
            {
                // Pumps packets and session events, which fire the handlers above; any exception,
                // including one from a null session, is logged so the cache and base update still
                // run.
                networkSession.Update();
            }
            catch (Exception exc)
            {
                Logger.Log(exc);
            }

            // The cache is drained and cleared in one locked step, so a gamer cannot be added
            // between registration and Clear.
            lock (_lock)
            {
                foreach (NetworkGamer networkGamer in gamerCache)
                {
                    BeginRegisterGamer(networkGamer);
                }
                gamerCache.Clear();
            }

            base.Update();
        }

        public override bool IsGuideVisible
        {
            get
            {
                // If Guide throws, this reports true, so callers treat the guide as open.
                try
                {
                    return Guide.IsVisible;
                }
                catch (Exception)
                {
                }

                return true;
            }
        }
        public override bool IsTrialMode
        {
            get
            {
                // If Guide throws, this reports false and the game runs as the full version.
                try
                {
                    if (Guide.IsTrialMode)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }
        }
    }
}
