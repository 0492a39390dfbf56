/*
 * Runs networking over Lidgren peers, using a local identity loaded from a ClientConnectionsIO
 * file. SignIn loads that identity and opens a dialog to create one if the stored description is
 * invalid. JoinGame starts a client peer that contacts the host through discovery, and LaunchGame
 * configures a server from Settings.XML. Start results are reported as START_GAME_AS_HOST or
 * INIT_ERROR messages on the receive queue rather than thrown, while join results reach the stored
 * callback through NotifyFirstJoin. CloseGameSession shuts down the peer that matches IsHost, and
 * RunAsHost requires ThisGamer to be loaded beforehand.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Prilerel.Network.PC.Screens;
using System.Xml;
using System.Net;
using Prilerel.Screens;
using Prilerel.Network.IO;

namespace Prilerel.Network.PC
{
    public class NetworkHandler_PC : PrilerelNetworkHandler
    {
        /// <summary>
        /// _client is also a NetServer, configured to accept incoming connections; this side
        /// reaches the host through discovery.
        /// </summary>
        public NetServer _client;
        public NetServer _server;
        /// <summary>
        /// Stored by RunAsClient and invoked once by NotifyFirstJoin, which then clears it.
        /// </summary>
        protected Action<bool> _joinAction;
        /// <summary>
        /// Set by JoinGame; HasJoinTimedOut measures elapsed time from this moment.
        /// </summary>
        private DateTime joinStartTime;
        public NetworkHandler_PC()
            : base(0)
        {
            _packetManager = new PacketManager_PC();
            _networkGamers = new NetworkGamers_PC();
            SupportsConnectionCreation = true;
        }

        public string PublicIP { get; private set; }

        public override void SetPublicIP(string ipAddress)
        {
            this.PublicIP = ipAddress;
        }

        public bool PublicIPSet
        {
            // True once SetPublicIP has stored a non-empty string.
            get { return !String.IsNullOrEmpty(PublicIP); }
        }

        private SessionState state = SessionState.Lobby;
        /// <summary>
        /// Holds the local connection description; ResetTHISGamer loads it, and the connection
        /// dialog saves into it.
        /// </summary>
        private ClientConnectionsIO cc = new ClientConnectionsIO();

        public override ClientConnectionsIO GetClientConnections()
        {
            return cc;
        }

        public override SessionState SessionState
        {
            get { return state; }
        }

        public override NetworkSessionList GetSessionList()
        {
            return new NetworkSessionList_PC();
        }

        public override bool SignIn(ScreenManager screenManager, PlayerIndex playerIndex, Action action)
        {
            // The callback runs whether or not the connection data loaded; the returned bool tells
            // the caller whether a usable local gamer now exists.
            bool result = LoadClientConnections(screenManager, playerIndex);
            action();
            return result;
        }

        private bool LoadClientConnections(ScreenManager screenManager, PlayerIndex playerIndex)
        {
            bool result = true;
            // Loads only when no gamer is set yet; an existing ThisGamer is kept and true is
            // returned.
            if (ThisGamer == null)
            {
                // If the file loads but describes an invalid gamer, a dialog is shown to create a
                // connection, ThisGamer is cleared and false is returned; the dialog's callback
                // saves the new description for the next attempt. If the load itself fails, false
                // is returned without the dialog.
                if ((result = ResetTHISGamer()) && !ThisGamer.IsValid)
                {
                    screenManager.AddScreen(new CreateConnectionDialog((connectionDescription) =>
                    {
                        cc.LocalConnection = connectionDescription;
                        cc.Save();
                    }, NetworkHelper.GetLocalIPAddress()), playerIndex);
                    result = false;
                    this.ThisGamer = null;
                }
            }
            return result;
        }

        public override List<string> GetFriendList(PlayerIndex playerIndex)
        {
            return new List<string>();
        }

        public override void LaunchGame(NetworkGameOptions options)
        {
            RunAsHost(GlobalHelpers.GameTitle, options.WorldName);
        }

        public override void JoinGame(NetworkSessionInfo sessionInfo, Action<bool> onJoin)
        {
            joinStartTime = DateTime.UtcNow;
            // Only PC session info carries a host ConnectionDescription; any other kind reports
            // failure to onJoin at once.
            NetworkSessionInfo_PC pcSessionInfo = sessionInfo as NetworkSessionInfo_PC;
            if (pcSessionInfo == null)
            {
                onJoin(false);
                return;
            }
            ConnectionDescription host = pcSessionInfo.Connection;
            RunAsClient(GlobalHelpers.GameTitle, host, (joined) => onJoin(joined));
        }

        public override bool HasJoinTimedOut(float seconds)
        {
            bool result = false;
            // Uses a fixed 15-second limit counted from joinStartTime. Once it has passed, the
            // network is stopped and the local gamer is reloaded from file before true is
            // returned.
            if ((DateTime.UtcNow - joinStartTime).TotalSeconds > 15d)
            {
                StopNetwork();
                ResetTHISGamer();
                result = true;
            }
            return result;
        }

        public void RunAsClient(string sessionName, ConnectionDescription host, Action<bool> joinAction)
        {
            // Unlike RunAsHost, the client path loads the gamer itself when none is set, and
            // throws only if that load fails.
            if (ThisGamer == null)
            {
                if (!ResetTHISGamer())
                {
                    throw new Exception("ThisGamer is not defined in ClientConnections file, or has not been properly initialized");
                }
            }
            NetworkGamer_PC thisGamer = (NetworkGamer_PC)ThisGamer;

            Console.WriteLine("{0} Running as Client, connecting to: {1} {2} {3}:{4}", ThisGamer.Gamertag, sessionName, host.GamerTag, host.IP, host.Port);
            _joinAction = joinAction;
            thisGamer.ServerOverrideSetIsHost(false);
            try
            {
                NetPeerConfiguration config = new NetPeerConfiguration(sessionName);
                config.EnableMessageType(NetIncomingMessageType.DiscoveryRequest);
                config.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
                config.EnableMessageType(NetIncomingMessageType.Data);
                config.EnableMessageType(NetIncomingMessageType.StatusChanged);
                // 1048576 bytes is a 1 MiB send buffer.
                config.SendBufferSize = 1048576;
                config.UseMessageRecycling = true;
                config.PingInterval = 5f;
                config.AcceptIncomingConnections = true;
                config.MaximumConnections = 16;
                // Binds to the local gamer's own configured port and accepts up to 16 connections.
                config.Port = thisGamer.ConnectionDescription.Port;
                _client = new NetServer(config);
                _client.Start();
                IPEndPoint ip = new IPEndPoint(NetworkExtensions.GetAddress(host), host.Port);
                // Only a discovery request to the host's address is sent here; the join finishes
                // later, and _joinAction is left for NotifyFirstJoin to call with the outcome.
                _client.DiscoverKnownPeer(ip);

                this.IsHost = false;
                this.IsNetworkGame = true;
                StartManager(true);
                _state = NetState.RUNNING;
            }
            catch (Exception e)
            {
                // Start failures are not thrown to the caller; they are queued as an INIT_ERROR
                // message from the local gamer and logged.
                AppendToReceiveQueue(new NetworkMessage { Gamer_From = ThisGamer, Code = NetCode.INIT_ERROR });
                Logger.Log(e);
            }
        }

        public void NotifyFirstJoin(bool joinResult)
        {
            // Must follow a RunAsClient call, which stores _joinAction; the callback is cleared
            // after this single call.
            _joinAction(joinResult);
            _joinAction = null;
        }

        public void RunAsHost(string sessionName, string worldNameDIR)
        {
            // Settings.XML is read from the working directory with no resolver for external
            // resources. This load runs before the ThisGamer check and outside the try block, so a
            // missing or malformed file throws to the caller instead of queuing INIT_ERROR.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load("Settings.XML");
            if (ThisGamer == null)
            {
                throw new Exception("ThisGamer is not defined in ClientConnections file, or has not been properly initialized");
            }
            NetworkGamer_PC thisGamer = (NetworkGamer_PC)ThisGamer;

            Console.WriteLine("Running as Host: {0} {1} {2}", thisGamer.Gamertag, sessionName, thisGamer.ConnectionDescription.Port);
            try
            {
                // Player data for the world directory is loaded before the server starts; a
                // failure here also ends in INIT_ERROR.
                HostIO.LoadPlayers(worldNameDIR);
                NetPeerConfiguration config = new NetPeerConfiguration(sessionName);
                config.EnableMessageType(NetIncomingMessageType.DiscoveryRequest);
                config.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
                config.EnableMessageType(NetIncomingMessageType.Data);
                config.EnableMessageType(NetIncomingMessageType.StatusChanged);
                // Each settings node must exist and parse. A missing node makes SelectSingleNode
                // return null, and reading InnerText then throws; the catch turns that into
                // INIT_ERROR.
                config.SendBufferSize = Convert.ToInt32(doc.SelectSingleNode("Settings/Server/Advanced/SendBufferSize").InnerText);
                config.UseMessageRecycling = Convert.ToBoolean(doc.SelectSingleNode("Settings/Server/Advanced/UseMessageRecycling").InnerText);
                config.PingInterval = Convert.ToSingle(doc.SelectSingleNode("Settings/Server/Advanced/PingInterval").InnerText);
                config.MaximumConnections = Convert.ToInt32(doc.SelectSingleNode("Settings/Server/General/MaximumConnections").InnerText);
                config.Port = Convert.ToInt32(doc.SelectSingleNode("Settings/Server/General/Port").InnerText);
                config.AcceptIncomingConnections = Convert.ToBoolean(doc.SelectSingleNode("Settings/Server/Advanced/AcceptIncomingConnections").InnerText);
                _server = new NetServer(config);
                _server.Start();

                // IsHost and IsNetworkGame come from the settings file, and CloseGameSession later
                // uses IsHost to decide which peer to shut down.
                this.IsHost = Convert.ToBoolean(doc.SelectSingleNode("Settings/Server/Advanced/IsHost").InnerText);
                this.IsNetworkGame = Convert.ToBoolean(doc.SelectSingleNode("Settings/Server/Advanced/IsNetworkGame").InnerText);
                StartManager(true);
                _state = NetState.RUNNING;
                // Success is reported through the receive queue as START_GAME_AS_HOST rather than
                // as a return value.
                AppendToReceiveQueue(new NetworkMessage { Gamer_From = ThisGamer, Code = NetCode.START_GAME_AS_HOST });
            }
            catch (Exception e)
            {
                AppendToReceiveQueue(new NetworkMessage { Gamer_From = ThisGamer, Code = NetCode.INIT_ERROR });
                Logger.Log(e);
            }
        }

        protected override void CloseGameSession()
        {
            // Only the peer matching IsHost is closed: each of its connections is disconnected
            // with the reason Exit, then the peer is shut down and its field cleared.
            if (IsHost)
            {
                if (_server != null)
                {
                    foreach (NetConnection connection in _server.Connections)
                    {
                        connection.Disconnect("Exit");
                    }
                    _server.Shutdown("");
                    _server = null;
                }
            }
            else
            {
                if (_client != null)
                {
                    foreach (NetConnection connection in _client.Connections)
                    {
                        connection.Disconnect("Exit");
                    }
                    _client.Shutdown("");
                    _client = null;
                }
            }
            // The packet manager is replaced with a fresh one so the next session starts with an
            // empty one.
            if (_packetManager != null)
            {
                _packetManager.Dispose();
                _packetManager = new PacketManager_PC();
            }
            base.CloseGameSession();
        }

        public bool ResetTHISGamer()
        {
            // Reads the connections file; on success, a new local gamer replaces any existing
            // gamer list and is also set as Host.
            bool result = cc.Load();
            if (result)
            {
                var me = new NetworkGamer_PC(cc.LocalConnection, null, true, 0);
                if (_networkGamers.Count != 0)
                {
                    // Existing gamers are flushed so the reloaded local gamer becomes the only
                    // entry, and it is added only if valid.
                    _networkGamers.Flush();
                }
                ThisGamer = me;
                Host = ThisGamer;
                if (ThisGamer.IsValid)
                {
                    _networkGamers.AddOrReplaceGamer(ThisGamer);
                }
            }
            else if (!cc.Exists())//this is the first run... so save default values
            {
                cc.Save();
            }
            return result;
        }
    }
}
