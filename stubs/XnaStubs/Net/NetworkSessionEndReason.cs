// Stands in for XNA 4's Microsoft.Xna.Framework.Net.NetworkSessionEndReason, which MonoGame lacks: why a session ended, as far as the code names the reasons.
namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionEndReason
    {
        HostEndedSession,
        RemovedByHost,
        Disconnected,
    }
}
