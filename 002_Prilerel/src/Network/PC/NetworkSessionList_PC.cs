namespace Prilerel.Network.PC
{
    /// <summary>
    /// One session for each remote connection saved in the handler's client connections file.
    /// </summary>
    public class NetworkSessionList_PC : NetworkSessionList
    {
        public NetworkSessionList_PC()
        {
            ClientConnectionsIO connections = PrilerelNetworkHandler.NetworkHandler.GetClientConnections();
            Reserve(connections.RemoteConnections.Count);
            foreach (ConnectionDescription connection in connections.RemoteConnections)
            {
                Add(new NetworkSessionInfo_PC(connection));
            }
        }
    }
}
