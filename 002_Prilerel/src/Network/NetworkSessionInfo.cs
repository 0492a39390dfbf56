namespace Prilerel.Network
{
    /// <summary>
    /// A network session that can be joined, as listed by the join menu. A transport's own type
    /// adds what it needs to join it; a session that sets no properties matches none.
    /// </summary>
    public class NetworkSessionInfo
    {
        public string HostGamertag { get; protected set; }

        /// <summary>
        /// The text the join menu and the connecting screen show for the session.
        /// </summary>
        public string JoinTag
        {
            get { return HostGamertag; }
        }

        public virtual int CurrentGamerCount
        {
            get { return 0; }
        }

        /// <summary>
        /// True when the session's property 'key' has the given value.
        /// </summary>
        public virtual bool Properties(int key, int value)
        {
            return false;
        }

        /// <summary>
        /// The session's value for the property, or null when it sets none.
        /// </summary>
        public virtual int? Properties(SessionProperties key)
        {
            return null;
        }
    }
}
