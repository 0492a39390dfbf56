/*
 * Keeps the host's record of account names mapped to numeric ids, plus a list of banned names,
 * stored through BaseIO under the file name Host with a PlayerData section. A single static
 * instance, HostInfo, serves the lookups. LoadPlayers replaces it with one loaded from disk when a
 * base directory is given, and SaveAndClear writes it back. GetUniqueId hands unknown names the
 * next id above the current maximum and saves at once, as ban and unban changes do. Writes take
 * the instance lock, while the static helpers and IsBanned read without it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prilerel.IO;

namespace Prilerel.Network.IO
{
    public class HostIO : BaseIO
    {
        /// <summary>
        /// Replaced as a whole by LoadPlayers; until then it is an empty instance whose save() does
        /// nothing while baseDirectory is empty.
        /// </summary>
        public static HostIO HostInfo = new HostIO();

        /// <summary>
        /// maps account names -> uniqueIDs
        /// </summary>
        private readonly Dictionary<string, int> dictionary = new Dictionary<string, int>();

        /// <summary>
        /// List of bad persons that should not be allowed access to the server
        /// </summary>
        private readonly List<string> bannedPlayers = new List<string>();

        private readonly object locker = new object();


        /// <summary>
        /// Shared by every instance; LoadPlayers sets it even to null or empty, and in that case
        /// leaves HostInfo as it was.
        /// </summary>
        static string baseDirectory = String.Empty;

        public static void LoadPlayers(string baseDirectory)
        {
            HostIO.baseDirectory = baseDirectory;

            if ((baseDirectory != null) && (baseDirectory != String.Empty))
            {
                // Loads into a fresh instance and swaps it in only after Load returns, so an
                // exception in Load leaves the previous HostInfo in place.
                var hostIO = new HostIO();
                hostIO.Load(baseDirectory);
                HostInfo = hostIO;
            }
        }

        /// <summary>
        /// Reverse lookup by linear scan: returns the first name mapped to uniqueId, or the number
        /// as text, e.g. 7 gives "7", when no name matches.
        /// </summary>
        public static string GetGamerTag(int uniqueId)
        {
            var gamerTag = uniqueId.ToString();
            foreach (var key in HostInfo.dictionary.Keys)
            {
                if (HostInfo.dictionary[key] == uniqueId)
                {
                    gamerTag = key;
                    break;
                }
            }
            return gamerTag;
        }

        public static void SaveAndClear()
        {
            // Writes the current HostInfo through save(); the in-memory name map and ban list are
            // kept as they are.
            HostInfo.save();
        }

        private void save()
        {
            if ((baseDirectory != null) && (baseDirectory != String.Empty))
            {
                lock (locker)
                {
                    Save(baseDirectory);
                }
            }
        }

        public static List<string> GetBannedPlayers()
        {
            // Returns a copy, so callers cannot change the ban list through the result.
            return new List<string>(HostInfo.bannedPlayers);
        }

        protected override string Filename
        {
            get { return "Host"; }
        }

        protected override string XmlItems
        {
            get { return "PlayerData"; }
        }

        protected override bool AdditionalSave
        {
            get { return true; }
        }

        protected override void Deserialize(object deserialized)
        {
        }

        /// <summary>
        /// Writes PlayerData containing Players, with one player element per name holding name and
        /// uniqueID attributes, and Banned, with one player element per banned name;
        /// Deserialize(XElement) reads these same two children back.
        /// </summary>
        protected override void AddExternalSerialization(XElement root)
        {
            var element = new XElement(XmlItems);
            root.Add(element);
            var players = new XElement("Players");
            element.Add(players);
            foreach (var pair in dictionary)
            {
                players.Add(
                    new XElement("player",
                                 new XAttribute("name", pair.Key),
                                 new XAttribute("uniqueID", pair.Value)));
            }

            var banned = new XElement("Banned");
            element.Add(banned);
            foreach (var player in bannedPlayers)
            {
                banned.Add(
                    new XElement("player",
                                 new XAttribute("name", player)));
            }
        }

        protected override void Deserialize(XElement element)
        {
            var players = element.Element("Players");

            var count = 0;
            // A missing or zero uniqueID falls back to the entry's position plus one, so the third
            // entry gets 3; a later entry with the same name overwrites the earlier id.
            foreach (var player in players.Elements())
            {
                var uniqueID = player.GetIntAttribute("uniqueID");
                if (uniqueID == 0) uniqueID = count + 1;
                var name = player.GetAttribute("name");
                dictionary[name] = uniqueID;
                count++;
            }

            // Expects both the Players and Banned children to exist, since Element returns null
            // for a missing child and the loop would then throw.
            var banned = element.Element("Banned");
            foreach (var player in banned.Elements())
            {
                bannedPlayers.Add(player.GetAttribute("name"));
            }
        }

        /// <summary>
        /// Returns the stored id, or assigns the largest existing id plus one (1 for an empty map;
        /// with ids 1 and 4 the next is 5) and saves immediately, all under the lock.
        /// </summary>
        public int GetUniqueId(string player)
        {
            lock (locker)
            {
                var id = 0;
                if (!dictionary.TryGetValue(player, out id))
                {
                    foreach (var i in dictionary.Values)
                    {
                        id = Math.Max(id, i);
                    }
                    ++id;
                    dictionary[player] = id;
                    // Saves with baseDirectory directly rather than through save(), so the
                    // empty-directory check there does not apply.
                    Save(baseDirectory);
                }
                return id;
            }
        }

        /// <summary>
        /// Reads without the lock; BanPlayer and UnbanPlayer call it as an early exit before
        /// locking.
        /// </summary>
        public bool IsBanned(string player)
        {
            return bannedPlayers.Contains(player);
        }

        public void BanPlayer(string player)
        {
            if (IsBanned(player)) return;
            lock (locker)
            {
                bannedPlayers.Add(player);
                Save(baseDirectory);
            }
        }

        public void UnbanPlayer(string player)
        {
            if (!IsBanned(player)) return;
            lock (locker)
            {
                bannedPlayers.Remove(player);
                Save(baseDirectory);
            }
        }
    }
}
