// Stands in for XNA 4's Microsoft.Xna.Framework.Net.NetworkSessionEndedEventArgs, which MonoGame lacks: what NetworkSession.SessionEnded tells.
using System;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndReason EndReason { get; private set; }
    }
}
