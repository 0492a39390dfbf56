// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset, which MonoGame lacks: the avatar's built-in animations that the code names.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarAnimationPreset
    {
        Stand0,
    }
}
