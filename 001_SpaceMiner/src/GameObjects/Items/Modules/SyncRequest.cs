using System;

using Prilerel.Network;

namespace SpaceMiner.GameObjects.Items.Modules
{
    /// <summary>
    /// A joining player's request to the host for the world, its player file and its unique id.
    /// </summary>
    public class SyncRequest
    {
        /// <summary>
        /// The message has no body: the host answers the gamer it comes from.
        /// </summary>
        public static NetworkMessage PackMessage(PrilerelNetworkGamer gamer)
        {
            return new NetworkMessage { Code = NetCode.MSG_CLIENT_REQUEST_INFO, Gamer_From = gamer, Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host };
        }
    }
}
