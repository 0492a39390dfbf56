// Stands in for XNA 4's Microsoft.Xna.Framework.Net.NetworkGamer, which MonoGame lacks: a gamer in a NetworkSession.
using System;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag, bool isHost, bool isLocal)
            : base(gamertag)
        {
            IsHost = isHost;
            IsLocal = isLocal;
            Machine = new NetworkMachine();
        }

        public bool IsHost { get; private set; }

        public bool IsLocal { get; private set; }

        public NetworkMachine Machine { get; private set; }

        /// <summary>
        /// Every gamer here is on this machine, so no packet makes a round trip.
        /// </summary>
        public TimeSpan RoundtripTime
        {
            get { return TimeSpan.Zero; }
        }
    }
}
