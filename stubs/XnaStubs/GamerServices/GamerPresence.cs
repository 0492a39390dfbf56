// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.GamerPresence, which MonoGame lacks: what Xbox LIVE shows friends that a gamer is doing; here it is only kept.
namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }
}
