// Stands in for XNA 4's Microsoft.Xna.Framework.Net.NetworkSessionType, which MonoGame lacks: the kinds of session that the code names.
namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        SystemLink,
        PlayerMatch,
    }
}
