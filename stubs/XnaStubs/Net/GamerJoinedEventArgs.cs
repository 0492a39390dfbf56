// Stands in for XNA 4's Microsoft.Xna.Framework.Net.GamerJoinedEventArgs, which MonoGame lacks: what NetworkSession.GamerJoined tells.
using System;

namespace Microsoft.Xna.Framework.Net
{
    public class GamerJoinedEventArgs : EventArgs
    {
        public NetworkGamer Gamer { get; private set; }
    }
}
