// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.AvatarRenderer, which MonoGame lacks: draws an avatar; as no AvatarDescription here is valid, there is none to draw.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarRenderer
    {
        public AvatarRenderer(AvatarDescription avatarDescription)
        {
        }
    }
}
