/*
 * Wraps either an XNA session NetworkGamer or a SignedInGamer as a PrilerelNetworkGamer. The
 * handler uses the SignedInGamer form right after sign-in and swaps it for the session form once a
 * session is created or joined. Gamertag and DisplayName both take the signed-in gamer's tag
 * first, then the session gamer's, else null. RoundTripTime is available only from the session
 * form.
 */
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel.Network.IO;

namespace Prilerel.Network.XNA
{
    public class NetworkGamer_XNA : PrilerelNetworkGamer
    {
        #region XNAGamer Member

        private NetworkGamer xnaGamer;

        public NetworkGamer XNAGamer
        {
            get { return xnaGamer; }
            private set { xnaGamer = value; }
        }

        #endregion XNAGamer Member

        #region SignedInGamer Member

        private SignedInGamer signedInGamer;

        public SignedInGamer SignedInGamer
        {
            get { return signedInGamer; }
            private set { signedInGamer = value; }
        }

        #endregion SignedInGamer Member

        #region DisplayName

        public override string DisplayName
        {
            get
            {
                if (SignedInGamer != null)
                {
                    return SignedInGamer.Gamertag;
                }
                else
                    if (XNAGamer != null)
                {
                    return XNAGamer.Gamertag;
                }

                return null;
            }
        }

        #endregion DisplayName

        #region Gamertag

        public override string Gamertag
        {
            get
            {
                if (SignedInGamer != null)
                {
                    return SignedInGamer.Gamertag;
                }
                else
                    if (XNAGamer != null)
                {
                    return XNAGamer.Gamertag;
                }

                return null;
            }
        }

        #endregion Gamertag

        #region XNAGamer Constructor

        public NetworkGamer_XNA(NetworkGamer networkGamer, int uniqueID)
            : this(networkGamer,
            uniqueID,
            (networkGamer.IsHost) ? PlayerType.Human : PlayerType.Human)
        {
        }

        public NetworkGamer_XNA(NetworkGamer networkGamer, int uniqueID, PlayerType type)
        {
            XNAGamer = networkGamer;
            // networkGamer must not be null, since its IsHost is read here; the flag is copied
            // once, so later changes in the session are not reflected.
            IsHost = networkGamer.IsHost;
            UniqueID = uniqueID;
        }

        #endregion XNAGamer Constructor

        #region SignedInGamer Constructor

        public NetworkGamer_XNA(SignedInGamer signedInGamer, int uniqueID)
            : this(signedInGamer,
            uniqueID,
            PlayerType.Human)
        {
        }

        public NetworkGamer_XNA(SignedInGamer signedInGamer, int uniqueID, PlayerType type)
        {
            SignedInGamer = signedInGamer;
            // This form is always created as non-host; the handler tracks the host through its own
            // Host property instead.
            IsHost = false;
            UniqueID = uniqueID;
        }

        #endregion SignedInGamer Constructor

        #region RoundTripTime

        public override float RoundTripTime
        {
            get
            {
                if (XNAGamer == null)
                {
                    return 0f;
                }
                // The round trip is given in seconds, so 50 milliseconds becomes 0.05.
                return (float)XNAGamer.RoundtripTime.TotalSeconds;
            }
        }

        #endregion RoundTripTime
    }
}
