// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.GamerPresenceMode, which MonoGame lacks: the kinds of presence Xbox LIVE shows; the code names none.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode
    {
    }
}
