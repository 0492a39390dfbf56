// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.FriendGamer, which MonoGame lacks: an entry of a FriendCollection; there are none here.
namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class FriendGamer : Gamer
    {
        FriendGamer(string gamertag)
            : base(gamertag)
        {
        }
    }
}
