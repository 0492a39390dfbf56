namespace Prilerel.Network.PC
{
    /// <summary>
    /// A session of the PC transport: a known connection, joined by asking it over the network.
    /// </summary>
    public class NetworkSessionInfo_PC : NetworkSessionInfo
    {
        public NetworkSessionInfo_PC(ConnectionDescription connection)
        {
            Connection = connection;
            HostGamertag = connection.GamerTag;
        }

        public ConnectionDescription Connection { get; private set; }
    }
}
