/*
 * Describes one network endpoint as XML attributes: gamer tag, IP text, port, a local flag and
 * public IP text. Addresses stay strings here; NetworkExtensions parses them when they are needed.
 */
namespace Prilerel.Network
{
    using System.Xml;
    using System.Xml.Serialization;
    using Prilerel.Network;

    public class ConnectionDescription
    {
        public ConnectionDescription()
        {
        }

        [XmlAttribute("gamertag")]
        public string GamerTag { get; set; }

        [XmlAttribute("ip")]
        public string IP { get; set; }

        [XmlAttribute("port")]
        public int Port { get; set; }

        [XmlAttribute("isLocal")]
        public bool IsLocal { get; set; }

        [XmlAttribute("publicIp")]
        public string PublicIP { get; set; }
    }
}
