/*
 * Keeps the game's action-to-key bindings in one shared instance. Factory defaults are filled in
 * code, then user bindings are read from a KeyMaps.xml file under the user's Personal folder, or
 * copied from the defaults when that file is missing or unreadable. Lookups fall back from the
 * user binding to the default and then to Keys.None. Enumeration and Save cover only the user
 * bindings, and Save writes them back to the same file as integer action and key attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml.Linq;
using Prilerel;
using Microsoft.Xna.Framework.Input;

namespace Prilerel
{
    /// <summary>
    /// Enumerating the map yields the actions that have a user binding, in the dictionary's order;
    /// Save walks the map this way.
    /// </summary>
    public class ActionMap : IEnumerable<GameActions>
    {
        /// <summary>
        /// Created by the static initializer on first use of the class, so the disk read in Load
        /// happens then and only once.
        /// </summary>
        public static readonly ActionMap Map = new ActionMap();

        /// <summary>
        /// Defaults, filled once by InitDefault and used both by RestoreFactorySettings and as the
        /// indexer's fallback.
        /// </summary>
        readonly Dictionary<GameActions, Keys> _factorySettings = new Dictionary<GameActions, Keys>();
        /// <summary>
        /// Current bindings, filled by Load, RestoreFactorySettings or the indexer's setter.
        /// </summary>
        readonly Dictionary<GameActions, Keys> _keySettings = new Dictionary<GameActions, Keys>(); 

        private ActionMap()
        {
            // Defaults must exist before Load runs, since each failure path in Load copies them.
            InitDefault();
            Load();
        }

        private void InitDefault()
        {
            // Clearing first keeps the Add calls below from throwing on an action that is already
            // present.
            _factorySettings.Clear();
            _factorySettings.Add(GameActions.FlashLight, Keys.F);
            _factorySettings.Add(GameActions.Inventory, Keys.E);
            _factorySettings.Add(GameActions.Interact, Keys.X);
            _factorySettings.Add(GameActions.TabLeft, Keys.J);
            _factorySettings.Add(GameActions.TabRight, Keys.K);
            _factorySettings.Add(GameActions.MoveForward, Keys.W);
            _factorySettings.Add(GameActions.MoveBack, Keys.S);
            _factorySettings.Add(GameActions.StrafeLeft, Keys.A);
            _factorySettings.Add(GameActions.StrafeRight, Keys.D);
            _factorySettings.Add(GameActions.RotateLeft, Keys.NumPad4);
            _factorySettings.Add(GameActions.RotateRight, Keys.NumPad6);
            _factorySettings.Add(GameActions.RotateDown, Keys.NumPad5);
            _factorySettings.Add(GameActions.RotateUp, Keys.NumPad8);
            _factorySettings.Add(GameActions.Jetpack, Keys.LeftShift);
            _factorySettings.Add(GameActions.GravityUp, Keys.Up);
            _factorySettings.Add(GameActions.GravityDown, Keys.Down);
            _factorySettings.Add(GameActions.GravityLeft, Keys.Left);
            _factorySettings.Add(GameActions.GravityRight, Keys.Right);
            _factorySettings.Add(GameActions.Binoculars, Keys.B);
            _factorySettings.Add(GameActions.Drop, Keys.C);
            _factorySettings.Add(GameActions.Jump, Keys.Space);

            // The helmet actions reuse the arrow keys given to the gravity actions, so each arrow
            // key maps to two actions.
            _factorySettings.Add(GameActions.HelmetUp, Keys.Up);
            _factorySettings.Add(GameActions.HelmetDown, Keys.Down);
            _factorySettings.Add(GameActions.HelmetLeft, Keys.Left);
            _factorySettings.Add(GameActions.HelmetRight, Keys.Right);
        }

        private static string GetLocation()
        {
            // Backslashes are swapped for the platform separator, so the same relative path works
            // where the separator is '/'.
            return
                string.Format(@"{0}\SavedGames\Xenominer\Xenominer\AllPlayers\KeyMaps.xml",
                              Environment.GetFolderPath(Environment.SpecialFolder.Personal)).Replace('\\', Path.DirectorySeparatorChar);
        }

        private void Load()
        {
            string location = GetLocation();
            if (File.Exists(location))
            {
                // Clearing before parsing means a file that parses without error replaces every
                // earlier user binding. An action absent from the file is then neither enumerated
                // nor saved, though the indexer still returns its default: a file holding only
                // FlashLight gives Map[Jump] == Keys.Space, but Save writes only FlashLight.
                _keySettings.Clear();
                
                try
                {
                    XDocument document = XDocument.Load(location);
                    foreach (XElement element in document.Root.Elements())
                    {
                        // Both attributes hold the integer enum value written by Save; a missing
                        // attribute or non-numeric text throws and lands in the catch. A later
                        // element for the same action overwrites an earlier one.
                        GameActions action = (GameActions) Int32.Parse(element.Attribute("action").Value);
                        Keys key = (Keys) Int32.Parse(element.Attribute("key").Value);
                        _keySettings[action] = key;
                    }
                }
                catch (Exception e)
                {
                    global::Prilerel.Logger.Log(e);
                    // Any failure discards whatever was parsed so far and falls back to the full
                    // set of defaults.
                    RestoreFactorySettings();
                }
            }
            else
                RestoreFactorySettings();
        }

        public static void Save()
        {
            XElement root = new XElement("KeyMapping");
            XDocument document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root);

            // Each value is read through the indexer, which returns the stored user key for these
            // actions.
            foreach (GameActions action in Map)
            {
                root.Add(new XElement("key",
                                      new XAttribute("action", (int) action),
                                      new XAttribute("key", (int) Map[action])));
            }

            try
            {
                // Write errors are logged and otherwise ignored, and the in-memory bindings stay
                // as they are.
                document.Save(GetLocation());
            }
            catch (Exception e)
            {
                global::Prilerel.Logger.Log(e);
            }
        }

        public void RestoreFactorySettings()
        {
            // Every default is copied over the user bindings, replacing anything set before;
            // nothing is written to disk here.
            _keySettings.Clear();
            foreach (GameActions action in _factorySettings.Keys)
            {
                _keySettings[action] = _factorySettings[action];
            }
        }

        public Keys this[GameActions action] {
            get
            {
                // Lookup order is user binding, then default, then Keys.None for an action found
                // in neither.
                Keys key = Keys.None;
                if (_keySettings.ContainsKey(action))
                    key = _keySettings[action];
                else if (_factorySettings.ContainsKey(action))
                    key = _factorySettings[action];

                return key;
            }
            set
            {
                // Adds or replaces a user binding; it reaches disk only when Save is called.
                _keySettings[action] = value;
            }
        }

        public IEnumerable<Keys> GetKeyEnumerator()
        {
            // Yields the keys of user bindings in the same order as the action enumeration, so a
            // key bound to several actions appears once for each.
            foreach (Keys keys in _keySettings.Values)
            {
                yield return keys;
            }
        }

        public IEnumerator<GameActions> GetEnumerator()
        {
            foreach (GameActions action in _keySettings.Keys)
            {
                yield return action;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }            
    }
}
