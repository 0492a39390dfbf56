// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.AvatarAnimation, which MonoGame lacks: one of the avatar's built-in animations; with no avatar here, nothing plays it.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarAnimation
    {
        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
        }
    }
}
