/*
 * Stores which tutorials have been shown. Building from a TutorialManager records one entry for
 * each slot of its Shown array, plus whether tutorials are still wanted. BaseIO uses the
 * "Tutorials" file name and hands the read object to Deserialize. Initialize rebuilds a 24-slot
 * flag array for GlobalHelpers.tutorialsTemp.
 */
using System.Collections.Generic;
using Prilerel;
using Prilerel.IO;
using System.Xml.Serialization;

namespace SpaceMiner.IO
{
    [XmlRoot]
    public class TutorialListIO : BaseIO
    {
        #region -
        [XmlElement("TutorialList")]
        public List<TutorialIO> TutorialList = new List<TutorialIO>();

        [XmlIgnore]
        private readonly bool continueWriting = false;

        public TutorialListIO()
        {
            TutorialList.Clear();

            continueWriting = true;
        }
        
        public TutorialListIO(TutorialManager tutorials)
        {
            TutorialList = new List<TutorialIO>();

            TutorialList.Clear();
            for (int i = 0; i < tutorials.Shown.Length; i++)
			{
			    TutorialList.Add(new TutorialIO(i, tutorials.Shown[i]));
			}
            continueWriting = !TutorialManager.StopShowing;
        }

        public override void Initialize()
        {
            // Slots not named in the list stay false, and a repeated index keeps its last value.
            // An index outside 0 to 23, such as the -1 a default TutorialIO holds, throws.
            var tList = new bool[24];
            foreach (TutorialIO io in TutorialList)
            {
                tList[io.Index] = io.Shown;
            } 
            GlobalHelpers.tutorialsTemp = tList;
        }
        #endregion

        #region BaseIO
        protected override string Filename
        {
            get { return "Tutorials"; }
        }

        protected override void Deserialize(object deserialized)
        {
            TutorialListIO content = deserialized as TutorialListIO;
            if (content == null) return;
            this.TutorialList = content.TutorialList;
        }
        #endregion
    }

    public class TutorialIO
    {
        [XmlElement("Index")]
        public int Index;

        /// <summary>
        /// The element is named Snown, so saved files must use that spelling to load back.
        /// </summary>
        [XmlElement("Snown")]
        public bool Shown;

        #region -
        public TutorialIO()
        {
            Index = -1;
            Shown = false;
        }

        public TutorialIO(int index, bool shown)
        {
            Index = index;
            Shown = shown;
        }
        #endregion
    }
}
