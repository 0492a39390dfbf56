/*
 * Saves and restores which awards have been earned. Building from the award dictionary copies each
 * award's title, description, value and earned flag. BaseIO uses the "Awards" file name and hands
 * the read object to Deserialize, which takes its list. Initialize then pushes only the earned
 * flags back into the game world's AwardManager, matched by title.
 */
using System.Collections.Generic;
using Prilerel.AwardSystem;
using Prilerel.IO;
using System.Xml.Serialization;

namespace SpaceMiner.IO
{
    [XmlRoot]
    public class AwardListIO : BaseIO
    {
        #region -
        [XmlElement("AwardList")]
        public List<AwardIO> AwardList = new List<AwardIO>();

        public AwardListIO()
        {
            AwardList.Clear();
        }

        public AwardListIO(Dictionary<string, Awards> awards)
        {
            AwardList.Clear();

            //Fill the List
            foreach (Awards aw in awards.Values)
            {
                // Dictionary keys are ignored; entries follow the order of Values.
                this.AwardList.Add(new AwardIO(aw));
            }
        }

        public override void Initialize()
        {
            SpaceMiner.Statistics.AwardManager am = SpaceMiner.GameWorld.GAMEWORLD.AwardManager;

            foreach (AwardIO ao in AwardList)
			{
			    // Titles that are not in the lookup are skipped without error.
			    if(am.AwardLookup.ContainsKey(ao.Title))
                {
                    am.AwardLookup[ao.Title].Awarded = ao.Awarded;
                }
			}
        }

        #endregion

        #region BaseIO
        protected override string Filename
        {
            get { return "Awards"; }
        }

        protected override void Deserialize(object deserialized)
        {
            AwardListIO content = deserialized as AwardListIO;
            // Anything that is not an AwardListIO leaves the current list untouched.
            if (content == null) return;

            //Get the AwardList from the AwardListIO object
            AwardList = content.AwardList;
        }
        #endregion
    }

    public class AwardIO
    {
        [XmlElement("Title")]
        public string Title;

        [XmlElement("Description")]
        public string Description;

        [XmlElement("Value")]
        public int Value;

        [XmlElement("Awarded")]
        public bool Awarded;

        #region -
        public AwardIO()
        {
            Title = Description = "";
            Value = 0;
            Awarded = false;
        }

        public AwardIO(Awards aa)
        {
            this.Title = aa.AwardTitle;
            this.Description = aa.AwardDescription;
            this.Value = aa.AwardValue;
            this.Awarded = aa.Awarded;
        }
        #endregion
    }
}
