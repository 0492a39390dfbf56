// Stands in for XNA 4's Microsoft.Xna.Framework.Net.LocalNetworkGamer, which MonoGame lacks: a NetworkSession gamer signed in on this machine.
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class LocalNetworkGamer : NetworkGamer
    {
        internal LocalNetworkGamer(SignedInGamer signedInGamer, bool isHost)
            : base(signedInGamer.Gamertag, isHost, true)
        {
            SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsReady { get; set; }

        /// <summary>
        /// There is no voice chat here; this changes nothing.
        /// </summary>
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable)
        {
        }

        /// <summary>
        /// Sends to the session's other gamers. Sessions here hold only this machine's gamers and
        /// no LIVE service carries packets, so nothing is sent and nothing arrives.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
        }

        public bool IsDataAvailable
        {
            get { return false; }
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            sender = null;
            return 0;
        }
    }
}
