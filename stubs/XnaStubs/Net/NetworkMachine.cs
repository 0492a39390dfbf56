// Stands in for XNA 4's Microsoft.Xna.Framework.Net.NetworkMachine, which MonoGame lacks: the machine a NetworkGamer plays on; here always this one.
using System;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkMachine
    {
        internal NetworkMachine()
        {
        }

        /// <summary>
        /// Only another machine can be removed, and a session here has none.
        /// </summary>
        public void RemoveFromSession()
        {
            throw new InvalidOperationException("A session here holds only this machine, which cannot remove itself.");
        }
    }
}
