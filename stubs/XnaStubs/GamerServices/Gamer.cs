// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.Gamer, which MonoGame lacks: a player known to Xbox LIVE; here the base of the local gamer and the session gamers.
namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        protected Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; private set; }

        /// <summary>
        /// No LIVE profile holds another name, so it is the gamertag.
        /// </summary>
        public string DisplayName
        {
            get { return Gamertag; }
        }

        public object Tag { get; set; }
    }
}
