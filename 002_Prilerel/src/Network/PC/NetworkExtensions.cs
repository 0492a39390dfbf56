/*
 * Extension methods that parse a ConnectionDescription's IP or PublicIP text into an IPAddress.
 * They return null rather than throwing when the text is null or not a valid address, so callers
 * must check for null.
 */
namespace Prilerel.Network.PC
{
    using System.Net;

    public static class NetworkExtensions
    {


        public static IPAddress GetAddress(this ConnectionDescription connectionDescription)
        {
            IPAddress address;
            if (!IPAddress.TryParse(connectionDescription.IP, out address))
            {
                return null;
            }
            return address;
        }

        public static IPAddress GetPublicAddress(this ConnectionDescription connectionDescription)
        {
            IPAddress address;
            if (!IPAddress.TryParse(connectionDescription.PublicIP, out address))
            {
                return null;
            }
            return address;
        }
    }
}
