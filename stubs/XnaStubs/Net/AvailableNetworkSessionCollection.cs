// Stands in for XNA 4's Microsoft.Xna.Framework.Net.AvailableNetworkSessionCollection, which MonoGame lacks: the sessions that NetworkSession.Find found; here always none.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection()
            : base(new AvailableNetworkSession[0])
        {
        }

        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
