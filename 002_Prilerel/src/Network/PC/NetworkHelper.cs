using System;
using System.Net;
using System.Net.Sockets;

namespace Prilerel.Network.PC
{
    public static class NetworkHelper
    {
        public static string GetLocalIPAddress()
        {
            // Returns the first IPv4 address only; IPv6 addresses are skipped.
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }

            // Failure is reported as message text in place of an address, so callers cannot tell
            // the two apart by type.
            return "Error obtaining local IP Address";
        }

        public static string GetPublicIPAddress()
        {
            string ip;
            // The service's response body is returned as is, with no trimming or checks.
            WebRequest request = WebRequest.Create("http://www.makers.example/ipaddress/");
            try
            {
                using (WebResponse response = request.GetResponse())
                using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    ip = reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
                // Any failure, including network errors, is logged and turned into this message.
                ip = "Error obtaining public IP Address";
            }
            return ip;
        }
    }
}
