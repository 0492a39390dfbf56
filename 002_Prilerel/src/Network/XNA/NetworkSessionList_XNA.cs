/*
 * Builds the joinable-session list from an XNA search result, wrapping each session as
 * NetworkSessionInfo_XNA. Sessions with no open public slots are skipped, and a null result adds
 * nothing.
 */
using Microsoft.Xna.Framework.Net;

namespace Prilerel.Network.XNA
{
    public class NetworkSessionList_XNA : NetworkSessionList
    {
        public NetworkSessionList_XNA(AvailableNetworkSessionCollection aSessions)
        {
            if (aSessions != null)
            {
                this.Reserve(aSessions.Count);
                foreach (AvailableNetworkSession sess in aSessions)
                {
                    if (sess.OpenPublicGamerSlots == 0)
                    {
                        continue;
                    }
                    NetworkSessionInfo_XNA info = new NetworkSessionInfo_XNA(sess);
                    Add(info);
                }
            }
        }
    }
}
