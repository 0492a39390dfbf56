/*
 * Persists the gamer tags that have turned observer mode permanently off, loading the list through
 * GlobalIO when the class is first used. A lookup reports PermanentOff for listed tags and On for
 * every other tag. Update only edits the in-memory list and reports whether it changed.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prilerel.Network
{
    [XmlRoot("observers")]
    public class ObserverModeIO : GlobalIO
    {
        public static readonly ObserverModeIO ObserverIO;

        [XmlArray("observer"), XmlArrayItem("gamer")]
        public List<string> NonObservers
        {
            get
            {
                return nonObservers;
            }
            set
            {
                nonObservers = value;
            }
        }
		List<string> nonObservers;

        protected override string Filename
        {
            get
            {
                return "ObserverInfo";
            }
        }

        /// <summary>
        /// Creates and loads the shared instance before any static member runs, so both static
        /// methods work on the loaded list.
        /// </summary>
        static ObserverModeIO()
        {
            ObserverIO = new ObserverModeIO();
            ObserverIO.Load();
        }

        public ObserverModeIO()
        {
            NonObservers = new List<string>();
            IgnoreCompression = true;
        }

        /// <summary>
        /// Takes the list from the object that Load read back and stores it on this instance.
        /// </summary>
        protected override void Deserialize(object deserialized)
        {
            ObserverModeIO rankIO = deserialized as ObserverModeIO;
            NonObservers = rankIO.NonObservers;
        }

        public static ObserverMode GetObserverMode(string gamerTag)
        {
            if (ObserverIO.NonObservers.Contains(gamerTag))
                return ObserverMode.PermanentOff;

            return ObserverMode.On;
        }

        /// <summary>
        /// Returns true only when the list changed. PermanentOff adds the tag if it is absent; any
        /// other mode removes it.
        /// </summary>
        public static bool Update(string gamerTag, ObserverMode mode)
        {
            List<string> observers = ObserverIO.NonObservers;
            bool update = false;

            if (mode == ObserverMode.PermanentOff)
            {
                if (!observers.Contains(gamerTag))
                {
                    observers.Add(gamerTag);
                    update = true;
                }
            }
            else
                update = observers.Remove(gamerTag);

            return update;
        }
    }
}
