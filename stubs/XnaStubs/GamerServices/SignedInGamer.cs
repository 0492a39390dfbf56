// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.SignedInGamer, which MonoGame lacks: a profile signed in on this machine. Without Xbox LIVE there is one, signed in from the start at PlayerIndex.One, its gamertag the OS user name.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class SignedInGamer : Gamer
    {
        static readonly SignedInGamerCollection _signedInGamers =
            new SignedInGamerCollection(new SignedInGamer(Environment.UserName, PlayerIndex.One));

        SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
            Presence = new GamerPresence();
        }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return _signedInGamers; }
        }

        /// <summary>
        /// Raised when a profile signs in; the one profile here is signed in from the start, so
        /// it is never raised.
        /// </summary>
        public static event EventHandler<SignedInEventArgs> SignedIn
        {
            add { }
            remove { }
        }

        internal PlayerIndex PlayerIndex { get; private set; }

        public GamerPresence Presence { get; private set; }

        /// <summary>
        /// A profile without Xbox LIVE has no friends list.
        /// </summary>
        public FriendCollection GetFriends()
        {
            return new FriendCollection();
        }
    }
}
