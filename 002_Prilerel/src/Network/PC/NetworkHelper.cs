using System;
using System.Net;
using System.Net.Sockets;
using System.Xml;

namespace Prilerel.Network.PC
{
    public static class NetworkHelper
    {
        private static string publicIPAddressUrl;

        /// <summary>
        /// Address of the web service that answers a caller's public IP address. Unless set here
        /// first, it is read from Settings.XML, Settings/Server/General/PublicIPAddressUrl.
        /// </summary>
        public static string PublicIPAddressUrl
        {
            get
            {
                if (publicIPAddressUrl == null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load("Settings.XML");
                    publicIPAddressUrl = doc.SelectSingleNode("Settings/Server/General/PublicIPAddressUrl").InnerText;
                }
                return publicIPAddressUrl;
            }
            set { publicIPAddressUrl = value; }
        }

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
            try
            {
                WebRequest request = WebRequest.Create(PublicIPAddressUrl);
                using (WebResponse response = request.GetResponse())
                using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    ip = reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
                // Any failure, including a missing setting or network errors, is logged and turned into this message.
                ip = "Error obtaining public IP Address";
            }
            return ip;
        }
    }
}
