/*
 * Represents a gamer reached through a Lidgren NetConnection, paired with a ConnectionDescription
 * that supplies both its gamertag and its display name. IsValid follows whether a description is
 * set. The ServerOverride methods let other code change the ID, host flag and stored gamertag,
 * whose setters are protected in the base class.
 */
using Prilerel.Network.IO;

namespace Prilerel.Network.PC
{
    public class NetworkGamer_PC : PrilerelNetworkGamer
    {
        #region NetConnection

        private Lidgren.Network.NetConnection pcGamerConnection;

        public Lidgren.Network.NetConnection PCGamerConnection
        {
            get { return pcGamerConnection; }
            private set { pcGamerConnection = value; }
        }

        #endregion NetConnection

        #region ConnectionDescription

        private ConnectionDescription connectionDescription;

        public ConnectionDescription ConnectionDescription
        {
            get { return connectionDescription; }
            private set { connectionDescription = value; }
        }

        #endregion ConnectionDescription

        public NetworkGamer_PC(ConnectionDescription description, Lidgren.Network.NetConnection gamerConnection, bool isHost, int uniqueID)
        {
            PCGamerConnection = gamerConnection;
            UniqueID = uniqueID;
            IsHost = isHost;
            SetConnectionDescription(description);
        }

        public void SetConnectionDescription(ConnectionDescription connectionDescription)
        {
            ConnectionDescription = connectionDescription;
            // A null description marks the gamer invalid, and Gamertag and DisplayName then throw
            // because both read from the description.
            IsValid = !(connectionDescription == null);
        }

        public void ServerOverrideSetUniqueID(int uniqueID)
        {
            this.UniqueID = uniqueID;
        }

        public void ServerOverrideSetIsHost(bool isHost)
        {
            this.IsHost = isHost;
        }

        public void ServerOverrideSetGamerTag(string gamerTag)
        {
            // This writes the base field, but this class's Gamertag getter reads
            // ConnectionDescription, so the value set here is not what Gamertag returns.
            this.Gamertag = gamerTag;
        }

        #region DisplayName

        public override string DisplayName
        {
            get { return ConnectionDescription.GamerTag; }
        }

        #endregion DisplayName

        #region Gamertag

        public override string Gamertag
        {
            get { return ConnectionDescription.GamerTag; }
        }

        #endregion Gamertag
    }
}
