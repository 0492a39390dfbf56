/*
 * Finds a PC network gamer by the remote endpoint of its connection, scanning the inherited gamer
 * collection under the shared lock.
 */
using System.Net;
using System.Net.Sockets;

namespace Prilerel.Network.PC
{
    public class NetworkGamers_PC : PrilerelNetworkGamers
    {
        public NetworkGamers_PC()
        {
            
        }

        public NetworkGamer_PC FindGamerByIP(IPEndPoint endpoint)
        {
            lock (_lock)
            {
                foreach (var networkGamer in _gamers.Values)
                {
                    var ng = networkGamer as NetworkGamer_PC;

                    // Skips entries that are not NetworkGamer_PC or have no connection, and
                    // returns the first endpoint match; otherwise null is returned.
                    if (ng != null &&
                        ng.PCGamerConnection != null && 
                        Equals(ng.PCGamerConnection.RemoteEndPoint, endpoint)) return ng;
                }
            }

            return null;
        }
    }
}
