/*
 * Abstract base for awards: each subclass decides through CheckFulfilled whether its condition is
 * met, and GrantAward marks the award as awarded. Title, description and value are plain stored
 * properties.
 */
#region Using Statements


#endregion

namespace Prilerel.AwardSystem
{
    public abstract class Awards
    {
        private string m_awardTitle;
        private string m_awardDescription;
        private int m_awardValue;
        private bool m_awarded;

        public string AwardTitle
        {
            get { return m_awardTitle; }
            set { m_awardTitle = value; }
        }

        public string AwardDescription
        {
            get { return m_awardDescription; }
            set { m_awardDescription = value; }
        }

        public int AwardValue
        {
            get { return m_awardValue; }
            set { m_awardValue = value; }
        }

        public bool Awarded
        {
            get { return m_awarded; }
            set { m_awarded = value; }
        }

        /// <summary>
        /// Is award fulfilled
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckFulfilled();

        /// <summary>
        /// The base only sets the flag that Awarded reads; an override that does not call it leaves
        /// Awarded unchanged.
        /// </summary>
        public virtual void GrantAward()
        {
            m_awarded = true;
        }
    }
}
