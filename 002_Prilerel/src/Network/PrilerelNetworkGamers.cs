using System.Collections.Generic;
using System.Linq;

namespace Prilerel.Network
{
    /// <summary>
    /// The gamers of the current session, this gamer included, keyed by gamertag; adding a gamer
    /// replaces any with the same gamertag. Safe to use from the game and the network thread.
    /// </summary>
    public class PrilerelNetworkGamers
    {
        protected readonly Dictionary<string, PrilerelNetworkGamer> _gamers = new Dictionary<string, PrilerelNetworkGamer>();
        protected readonly object _lock = new object();

        public int Count
        {
            get
            {
                lock (_lock)
                {
                    return _gamers.Count;
                }
            }
        }

        /// <summary>
        /// How many gamers there are besides the handler's own gamer.
        /// </summary>
        public int RemoteGamers
        {
            get { return GetRemoteGamers().Count; }
        }

        public void AddOrReplaceGamer(PrilerelNetworkGamer gamer)
        {
            lock (_lock)
            {
                _gamers[gamer.Gamertag] = gamer;
            }
        }

        /// <summary>
        /// Removes the gamer stored under this gamer's gamertag.
        /// </summary>
        public void RemoveGamer(PrilerelNetworkGamer gamer)
        {
            lock (_lock)
            {
                _gamers.Remove(gamer.Gamertag);
            }
        }

        /// <summary>
        /// The gamer with this gamertag, or null.
        /// </summary>
        public PrilerelNetworkGamer FindGamer(string gamertag)
        {
            lock (_lock)
            {
                PrilerelNetworkGamer gamer;
                _gamers.TryGetValue(gamertag, out gamer);
                return gamer;
            }
        }

        public void Flush()
        {
            lock (_lock)
            {
                _gamers.Clear();
            }
        }

        /// <summary>
        /// A copy, so it can be walked while gamers come and go.
        /// </summary>
        public IList<PrilerelNetworkGamer> GetAllGamers()
        {
            lock (_lock)
            {
                return _gamers.Values.ToList();
            }
        }

        public IList<PrilerelNetworkGamer> GetRemoteGamers()
        {
            PrilerelNetworkGamer thisGamer = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
            lock (_lock)
            {
                return _gamers.Values.Where(gamer => gamer != thisGamer).ToList();
            }
        }
    }
}
