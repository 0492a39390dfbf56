// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.Guide, which MonoGame lacks: the Xbox Guide overlay and the marketplace licence. Without Xbox LIVE the Guide never shows, and the licence stays a trial (unpaid).
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool _isTrialMode = true;

        /// <summary>
        /// The marketplace licence: true (unpaid) here, as nothing can be bought. Only a test sets
        /// it otherwise.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return _isTrialMode; }
            internal set { _isTrialMode = value; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// The one profile here is signed in already; this changes nothing.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>
        /// There is no marketplace here; this changes nothing, and the licence stays a trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
