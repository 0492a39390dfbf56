using System.Collections.Generic;

namespace Prilerel.Network
{
    /// <summary>
    /// The sessions a handler found; empty as made here.
    /// </summary>
    public class NetworkSessionList
    {
        private readonly List<NetworkSessionInfo> _list = new List<NetworkSessionInfo>();
        protected bool _isDisposed;

        public IList<NetworkSessionInfo> List
        {
            get { return _list; }
        }

        public void Add(NetworkSessionInfo sessionInfo)
        {
            _list.Add(sessionInfo);
        }

        /// <summary>
        /// Makes room for this many sessions in all.
        /// </summary>
        public void Reserve(int count)
        {
            if (_list.Capacity < count)
            {
                _list.Capacity = count;
            }
        }

        public virtual void Dispose()
        {
            _list.Clear();
            _isDisposed = true;
        }
    }
}
