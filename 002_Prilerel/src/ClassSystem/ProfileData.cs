/*
 * Abstract holder of one gamer's list of player-character profiles, together with their name,
 * total experience and selected index. Subclasses supply Load and Save and fill the name and
 * experience through the protected setters.
 */
#region Using Statements

using System.Collections.Generic;

#endregion

namespace Prilerel.ClassSystem
{
    public abstract class ProfileData<T> where T : PlayerCharacter
    {
        /// <summary>
        /// A capacity of 10 is only the initial size, and the list can grow past it.
        /// </summary>
        public readonly List<T> Profiles = new List<T>(10);

        private string m_gamerName;
        private int m_selectedProfile;
        private long m_totalExperience;

        protected ProfileData()
        {
        }

        #region PlayerProfile Methods

        public abstract void Load(string gamerTag);
        public abstract void Save();

        #endregion

        #region Properties

        public string GamerName
        {
            get { return m_gamerName; }
            protected set { m_gamerName = value; }
        }

        public long TotalExperience
        {
            get { return m_totalExperience; }
            protected set { m_totalExperience = value; }
        }

        /// <summary>
        /// Current profile being played
        /// </summary>
        public int SelectedProfile
        {
            get { return m_selectedProfile; }
            set { m_selectedProfile = value; }
        }

        #endregion

        /// <summary>
        /// Get the current profile being played
        /// </summary>
        /// <returns></returns>
        public T CurrentProfile()
        {
            return GetProfile(SelectedProfile);
        }

        /// <summary>
        /// Get the profile by player class index
        /// </summary>
        public T GetProfile(int index)
        {
            // An out-of-range index falls back to the first profile: a SelectedProfile of 5 with
            // three profiles returns Profiles[0]. An empty list still throws on the access below.
            if (index < 0 || index >= Profiles.Count)
                index = 0;

            return Profiles[index];
        }
    }
}
