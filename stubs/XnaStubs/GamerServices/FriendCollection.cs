// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.FriendCollection, which MonoGame lacks: a gamer's Xbox LIVE friends list; here always empty.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class FriendCollection : ReadOnlyCollection<FriendGamer>
    {
        internal FriendCollection()
            : base(new FriendGamer[0])
        {
        }
    }
}
