// Stands in for XNA 4's Microsoft.Xna.Framework.Net.NetworkSessionState, which MonoGame lacks: the states of a session that the code names.
namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionState
    {
        Lobby,
        Playing,
    }
}
