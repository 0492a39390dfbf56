// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.SignedInGamerCollection, which MonoGame lacks: the profiles signed in on this machine.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(params SignedInGamer[] gamers)
            : base(gamers)
        {
        }

        /// <summary>
        /// The gamer signed in at playerIndex, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex playerIndex]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == playerIndex)
                        return gamer;
                return null;
            }
        }
    }
}
