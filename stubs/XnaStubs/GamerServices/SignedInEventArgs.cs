// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.SignedInEventArgs, which MonoGame lacks: what SignedInGamer.SignedIn tells.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }
    }
}
