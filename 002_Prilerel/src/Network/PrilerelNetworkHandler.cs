namespace Prilerel.Network
{
	using System;
	using System.Collections.Generic;
    using System.Threading;
	
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.GamerServices;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Net;
	
	using Prilerel;
	using Prilerel.GameScreens;
	using Prilerel.GameObjects;
	using Prilerel.Input;
	using Prilerel.Menu;
	using Prilerel.Messaging;
    using Prilerel.Network.IO;
	using Prilerel.Screens;
#if XBOX_TRIAL || PC_TRIAL
#else
	using Prilerel.Primitive;
    using Prilerel.Primitive.Models;
#endif

	public abstract class PrilerelNetworkHandler : ManagerBase
	{
		public const string NetworkLocation = "__Multiplayer";

		private static int maxGamers = 0;
		public static int MaxGamers { get { return maxGamers; } protected set { maxGamers = value; } }

		public static PrilerelNetworkHandler NetworkHandler;
		
		protected NetState _state;
		protected PrilerelPacketManager _packetManager;
		public PrilerelNetworkGamers _networkGamers;
		
		public bool IsHost { get; protected set; }
		public bool IsNetworkGame { get; protected set; }
		public bool IsNetworkGamer { get { return IsNetworkGame && !IsHost; } }
		public bool SupportsFriends { get; protected set; }
		public bool SupportsConnectionCreation { get; protected set; }
		public bool SupportsPrivacySettings { get; protected set; }

		public PrilerelNetworkGamer Host { get; set; }
		public PrilerelNetworkGamer ThisGamer { get; set; }

		public PrilerelNetworkHandler(int afinityXbox) : base("Network", true, afinityXbox) 
		{
			this.IsHost = false;
			this.IsNetworkGame = false;
		}

        public virtual ClientConnectionsIO GetClientConnections() 
		{
            return null;
        }
		public IList<PrilerelNetworkGamer> GetAllGamers() { return _networkGamers.GetAllGamers(); }

		public static string GetSaveLocation(uint id)
		{
			return String.Format("{0}/{1}/{2}", NetworkLocation, NetworkHandler.Host.Gamertag, id);
		}

		protected object _lock = new object();
		
		protected object _sendLock = new object();
		protected List<NetworkMessage> _sendMessageQueueRIO = new List<NetworkMessage>();
		protected List<NetworkMessage> _activeSendMessageListRIO = new List<NetworkMessage>();
        
		protected List<NetworkMessage> _sendMessageQueueIO = new List<NetworkMessage>();
		protected List<NetworkMessage> _activeSendMessageListIO = new List<NetworkMessage>();

		protected List<NetworkMessage> _sendMessageQueueR = new List<NetworkMessage>();
		protected List<NetworkMessage> _activeSendMessageListR = new List<NetworkMessage>();

		protected object _receiveQueueLock = new object();
		protected List<NetworkMessage> _receiveMessageQueue = new List<NetworkMessage>();

		public void SendMessageIO(NetworkMessage msg)
		{
			lock (this._sendLock)
			{
				this._sendMessageQueueIO.Add(msg);
			}
		}
		
        public void SendMessageR(NetworkMessage msg)
        {
            lock (this._sendLock)
            {
                this._sendMessageQueueR.Add(msg);
            }
        }

		public void ReceiveMessages(List<NetworkMessage> fillMessageList)
		{
			lock (this._receiveQueueLock)
			{
				foreach (NetworkMessage msg in this._receiveMessageQueue)
				{
					fillMessageList.Add(msg);
				}
				this._receiveMessageQueue.Clear();
			}
		}

        protected void AppendToReceiveQueue(NetworkMessage message)
        {
            lock (this._receiveQueueLock)
            {
                this._receiveMessageQueue.Add(message);
            }
        }

		public virtual void StopNetwork()
		{
			if (_state == NetState.CLOSE) return;
			_state = NetState.CLOSE;
			if (!m_running)
			{
				this.CloseGameSession();
			}
			while (m_running)
			{
				Thread.Sleep(10);
			}
		}

		public virtual void StopJoins()
		{
		}
		
		protected override bool DoWork()
		{
			switch (this._state)
			{
				case NetState.RUNNING:
					this.Update();
					break;

				case NetState.CLOSE:
				case NetState.ERROR:
					this.CloseGameSession();
					break;
				case NetState.NONE:
					break;
			}

			return true;
		}

		protected virtual void Update()
		{
			this._packetManager.Update(this);

			List<NetworkMessage> tempList = this._activeSendMessageListRIO;
			List<NetworkMessage> tempListIO = this._activeSendMessageListIO;
			List<NetworkMessage> tempListR = this._activeSendMessageListR;
			lock (this._sendLock)
			{
				this._activeSendMessageListRIO = this._sendMessageQueueRIO;
				this._sendMessageQueueRIO = tempList;
				
				this._activeSendMessageListIO = this._sendMessageQueueIO;
                this._sendMessageQueueIO = tempListIO;

				this._activeSendMessageListR = this._sendMessageQueueR;
				this._sendMessageQueueR = tempListR;
			}

			foreach (NetworkMessage message in this._activeSendMessageListRIO)
			{
				this._packetManager.QueueMessageRIO(message);
			}
			this._activeSendMessageListRIO.Clear();
			
			foreach (NetworkMessage message in this._activeSendMessageListIO)
			{
				this._packetManager.QueueMessageIO(message);
			}
			this._activeSendMessageListIO.Clear();

			foreach (NetworkMessage message in this._activeSendMessageListR)
			{
				this._packetManager.QueueMessageR(message);
			}
			this._activeSendMessageListR.Clear();

			// Read Data
			lock (this._receiveQueueLock)
			{
				while (this._packetManager.Inbox.Count > 0)
				{
					NetworkMessage message = this._packetManager.Inbox.Dequeue();

					this._receiveMessageQueue.Add(message);
				}
			}
		}
		
		protected virtual void CloseGameSession()
		{
			HostIO.SaveAndClear();
			this.IsHost = false;
			this.IsNetworkGame = false;

			if (this._networkGamers != null)
			{
				this._networkGamers.Flush();
			}

			this._sendMessageQueueRIO = new List<NetworkMessage>();
			this._activeSendMessageListRIO = new List<NetworkMessage>();

			this._sendMessageQueueIO = new List<NetworkMessage>();
			this._activeSendMessageListIO = new List<NetworkMessage>();

			this._sendMessageQueueR = new List<NetworkMessage>();
			this._activeSendMessageListR = new List<NetworkMessage>();
			
			this._receiveMessageQueue = new List<NetworkMessage>();

			this.ThisGamer = null;
			this.Host = null;
			this.m_terminate = true;
			this._state = NetState.NONE;
		}

		public virtual bool HasJoinTimedOut(float seconds)
		{
			return false;
		}
		
		/// <summary>
		/// Handles sending the file to the host, if there is one, and present.  Returns true if handled, false if not.
		/// </summary>
		/// <param name="player">The local player instance to send</param>
		/// <returns>true if handled</returns>
        public bool HandleNetworkSave(PlayerBase player)
        {
			bool handled = false;
			if (player != null && this.IsNetworkGamer)
			{
				NetworkMessage message = player.PackMessage(NetCode.AUTOSAVEPLAYERFILE);
				message.Gamer_From = player.Gamer;
				message.Gamer_To = this.Host;
				this.SendMessageR(message);
				handled = true;
			}
			return handled;
        }

		public virtual int NumberOfRemoteGamers { get { return _networkGamers.RemoteGamers; } }
        public IList<PrilerelNetworkGamer> RemoteGamers { get { return _networkGamers.GetRemoteGamers(); } }
		public bool CheckBanned(String gamerTag) { return HostIO.HostInfo.IsBanned(gamerTag); }

		public virtual void RegisterUniqueId(int thisPlayersUniqueId)
		{
		}

		public virtual bool IsGuideVisible { get { return false; } }

		public virtual bool IsTrialMode { get { return false; } }

		public virtual void SetPublicIP(String ipAddress) { }

		public abstract SessionState SessionState { get; }
		public abstract NetworkSessionList GetSessionList();
		public abstract List<String> GetFriendList(PlayerIndex playerIndex);
		public abstract bool SignIn(ScreenManager screenManager, PlayerIndex playerIndex, Action action);
		
		public abstract void LaunchGame(NetworkGameOptions options);
		public abstract void JoinGame(NetworkSessionInfo sessionInfo, Action<bool> onJoin);
	}
}
