/*
 * Builds and reads the host's end-of-game network message, which carries only its code; unpacking
 * ignores the incoming message and returns an empty instance.
 */
using Microsoft.Xna.Framework.Net;

namespace Prilerel.Network.NetworkMessages
{
    public class HostEndGameMessage
    {
        public static NetworkMessage PackMessage()
        {
            var netMsg = new NetworkMessage();

            netMsg.Code = NetCode.HOST_ENDS_GAME;

            return netMsg;
        }

        public static HostEndGameMessage UnPackMessage(NetworkMessage msg)
        {
            var m = new HostEndGameMessage();

            return m;
        }
    }
}
