/*
 * Chooses which network handler the game uses by setting the shared static
 * PrilerelNetworkHandler.NetworkHandler, and every other member reads through that field.
 * Initialize installs the PC handler. The private XNA path installs an XNA session handler for up
 * to five gamers, marks the game as using XNA networking and adds gamer services to it. GamerTag
 * reads the current gamer from whichever handler is installed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace Prilerel.Network
{
    public static class NetworkManager
    {
        public static void Initialize()
        {
            PrilerelNetworkHandler.NetworkHandler = new PC.NetworkHandler_PC();
        }

        private static void InitializeXNA()
        {
            var type = NetworkSessionType.PlayerMatch;
            InitializeXNA(type);
        }

        private static void InitializeXNA(NetworkSessionType networkSessionType)
        { 
            const int MaxGamers = 5;

            PrilerelNetworkHandler.NetworkHandler = new NetworkHandler_XNA(MaxGamers, networkSessionType);

            PrilerelGame inst = GameManager.Game;

            inst.IsXNANetwork = true;

            GamerServicesComponent gsComponent = new GamerServicesComponent(inst);
            inst.Components.Add(gsComponent);
            gsComponent.Initialize();
        }

        static PrilerelNetworkHandler Network {
            get { return PrilerelNetworkHandler.NetworkHandler; }
        }

        public static string GamerTag {
            get {
                // Catch if not exist.
                if (Network.ThisGamer == null)
                    return "NoGamerTag";

                return Network.ThisGamer.Gamertag;
            }
        }
    }
}
