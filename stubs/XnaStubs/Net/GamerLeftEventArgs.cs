// Stands in for XNA 4's Microsoft.Xna.Framework.Net.GamerLeftEventArgs, which MonoGame lacks: what NetworkSession.GamerLeft tells.
using System;

namespace Microsoft.Xna.Framework.Net
{
    public class GamerLeftEventArgs : EventArgs
    {
        public NetworkGamer Gamer { get; private set; }
    }
}
