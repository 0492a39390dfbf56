// Stands in for Lidgren.Network's NetConnectionStatus: the state of a connection.
namespace Lidgren.Network
{
    public enum NetConnectionStatus : byte
    {
        None,

        /// <summary>
        /// This peer asked the remote peer to connect and waits for its answer.
        /// </summary>
        InitiatedConnect,

        Connected,

        /// <summary>
        /// Disconnect was called; the messages already sent are still delivered first.
        /// </summary>
        Disconnecting,

        Disconnected
    }
}
