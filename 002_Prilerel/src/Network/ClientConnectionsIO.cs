/*
 * Stores the local connection and a list of remote connections as an XML document rooted at
 * "connections", under the name ClientConnections that the base IO class uses. The constructor
 * sets IgnoreCompression and starts with an empty remote list. Deserialize takes the freshly read
 * instance and copies both values onto this one.
 */
namespace Prilerel.Network
{
    using System.Collections.Generic;
    using Prilerel;
    using Prilerel.IO;
    using Prilerel.Network;
    using Ionic.Zlib;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Xml.Serialization;

    [XmlRoot("connections")]
    public class ClientConnectionsIO : GlobalIO
    {
        public ClientConnectionsIO()
        {
            IgnoreCompression = true;
            RemoteConnections = new List<ConnectionDescription>();
        }

        protected override void Deserialize(object deserialized)
        {
            var co = deserialized as ClientConnectionsIO;
            LocalConnection = co.LocalConnection;
            RemoteConnections = co.RemoteConnections;
        }


        /// <summary>
        /// BaseIO vars, zip name / filename
        /// </summary>
        protected override string Filename
        {
            get { return "ClientConnections"; }
        }

        [XmlElement("connection")]
        public ConnectionDescription LocalConnection { get; set; }

        [XmlArray("remote")]
        [XmlArrayItem("connection")]
        public List<ConnectionDescription> RemoteConnections { get; set; }
    }
}
