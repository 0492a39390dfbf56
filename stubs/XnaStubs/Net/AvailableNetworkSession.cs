// Stands in for XNA 4's Microsoft.Xna.Framework.Net.AvailableNetworkSession, which MonoGame lacks: a session that NetworkSession.Find found; as Find finds none here, none is ever made.
namespace Microsoft.Xna.Framework.Net
{
    public sealed class AvailableNetworkSession
    {
        AvailableNetworkSession()
        {
        }

        public int CurrentGamerCount { get; private set; }

        public string HostGamertag { get; private set; }

        public int OpenPublicGamerSlots { get; private set; }

        public NetworkSessionProperties SessionProperties { get; private set; }
    }
}
