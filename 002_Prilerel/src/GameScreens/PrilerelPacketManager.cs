using System.Collections.Generic;
using Prilerel.Network;

namespace Prilerel.GameScreens
{
    /// <summary>
    /// Carries a network handler's messages to and from its transport. The handler queues outgoing
    /// messages by delivery kind and empties the Inbox; Update, run on the handler's thread, sends
    /// what was queued and fills the Inbox with what arrived.
    /// </summary>
    public abstract class PrilerelPacketManager
    {
        private readonly Queue<NetworkMessage> _inbox = new Queue<NetworkMessage>();

        /// <summary>
        /// Messages to deliver reliably.
        /// </summary>
        protected List<NetworkMessage> _outboxR = new List<NetworkMessage>();

        /// <summary>
        /// Messages to deliver in order.
        /// </summary>
        protected List<NetworkMessage> _outboxIO = new List<NetworkMessage>();

        /// <summary>
        /// Messages to deliver reliably and in order.
        /// </summary>
        protected List<NetworkMessage> _outboxRIO = new List<NetworkMessage>();

        public Queue<NetworkMessage> Inbox
        {
            get { return _inbox; }
        }

        public void QueueMessageR(NetworkMessage message)
        {
            _outboxR.Add(message);
        }

        public void QueueMessageIO(NetworkMessage message)
        {
            _outboxIO.Add(message);
        }

        public void QueueMessageRIO(NetworkMessage message)
        {
            _outboxRIO.Add(message);
        }

        public abstract void Update(PrilerelNetworkHandler handler);

        /// <summary>
        /// Drops whatever is still queued either way.
        /// </summary>
        public virtual void Dispose()
        {
            _inbox.Clear();
            _outboxR.Clear();
            _outboxIO.Clear();
            _outboxRIO.Clear();
        }
    }
}
