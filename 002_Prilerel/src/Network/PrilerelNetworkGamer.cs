/*
 * Holds one player of a network game: host flag, gamertag, display name, an opaque tag, unique ID
 * and validity, plus bot and round-trip values fixed at false and zero. IsHost, Gamertag,
 * DisplayName and UniqueID have protected setters, so only constructors and subclasses change
 * them, while Tag and IsValid are public. The XNA and PC subclasses override the virtual getters
 * to read from their own connection objects.
 */
namespace Prilerel.Network
{
    public class PrilerelNetworkGamer
    {
        #region IsHost

        private bool isHost;

        public virtual bool IsHost
        {
            get { return isHost; }
            protected set { isHost = value; }
        }

        #endregion IsHost

        #region Gamertag

        private string gamertag;

        public virtual string Gamertag
        {
            get { return gamertag; }
            protected set { gamertag = value; }
        }

        #endregion Gamertag

        #region DisplayName

        private string displayName;

        public virtual string DisplayName
        {
            get { return displayName; }
            protected set { displayName = value; }
        }

        #endregion DisplayName

        #region Tag

        /// <summary>
        /// The handler copies this onto a replacement wrapper in RegisterUniqueId, so it survives
        /// an ID change.
        /// </summary>
        private object tag;

        /// <summary>
        /// Currently thread unsafe.
        /// </summary>
        public virtual object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        #endregion Tag

        #region UniqueID

        /// <summary>
        /// Server determined UniqueID.
        /// </summary>
        private int uniqueID;

        /// <summary>
        /// In the XNA handler, 0 marks the signed-in player and session host and -1 a re-registered
        /// local gamer until the real ID arrives.
        /// </summary>
        public virtual int UniqueID
        {
            get { return uniqueID; }
            protected set { uniqueID = value; }
        }

        #endregion UniqueID

        #region IsBot

        public virtual bool IsBot
        {
            get { return false; }
        }

        #endregion IsBot

        #region RoundTripTime

        public virtual float RoundTripTime
        {
            get
            {
                return 0f;
            }
        }

        #endregion RoundTripTime

        #region IsValid

        /// <summary>
        /// Starts true, so a gamer built with the parameterless constructor counts as valid.
        /// </summary>
        private bool isValid = true;
        /// <summary>
        /// seted upon construction
        /// </summary>
        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        #endregion IsValid

        /// <summary>
        /// Leaves both strings null, the ID 0 and the host flag false.
        /// </summary>
        public PrilerelNetworkGamer()
        {
        }

        public PrilerelNetworkGamer(string displayName, string gamerTag, int uniqueID, bool isHost, bool isValid)
        {
            DisplayName = displayName;
            Gamertag = gamerTag;
            UniqueID = uniqueID;
            IsHost = isHost;
            IsValid = isValid;
        }
    }
}
