namespace Prilerel.ClassSystem.SkillSystem
{
    using System.Collections.Generic;

    /// <summary>
    /// A timed boost: a display name, per-skill amounts keyed by a byte skill id, and a duration in
    /// milliseconds. The dictionary is kept by reference, not copied.
    /// </summary>
    public class Boost
    {
        private string m_DisplayName;
        private Dictionary<byte, int> m_SkillAffects;
        private int m_TimeMS;

        /// <summary>
        /// Instantiates a new instance of the Boost class
        /// </summary>
        /// <param name="displayName">Description of the boost</param>
        /// <param name="skillAffects"></param>
        /// <param name="durationMS">Amount of time boost lasts</param>
        public Boost(string displayName, Dictionary<byte, int> skillAffects, int durationMS)
        {
            this.DisplayName = displayName;
            this.SkillAffects = skillAffects;
            this.DurationMS = durationMS;
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
            protected set { m_DisplayName = value; }
        }
        
        public Dictionary<byte, int> SkillAffects
        {
            get { return m_SkillAffects; }
            protected set { m_SkillAffects = value; }
        }

        public int DurationMS
        {
            get { return m_TimeMS; }
            protected set { m_TimeMS = value; }
        }
    }
}
