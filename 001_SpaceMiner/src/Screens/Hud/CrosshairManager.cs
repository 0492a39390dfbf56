/*
 * Picks which crosshairs to show from the player's current tool and reports when that choice
 * changes. Crosshairs are stored by name, and the first one added becomes the fallback.
 * GetCrosshairs remembers the last key it used, so it returns an object only on the call where the
 * key changes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.Screens.Hud
{
    public class CrosshairManager
    {
        private readonly Dictionary<string, Crosshairs> _crosshairs = new Dictionary<string, Crosshairs>();

        /// <summary>
        /// Starts as a text no tool key matches, so the first call reports a change.
        /// </summary>
        private string _currentName = "Crosshairs not set";
        private string _default;

        /// <summary>
        /// A second crosshair with the same name replaces the first, but the default is still the
        /// first name added.
        /// </summary>
        public void Add(Crosshairs crosshair)
        {
            if (crosshair == null) return;
            _crosshairs[crosshair.Name] = crosshair;
            if (_default == null) _default = crosshair.Name;
        }

        public void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            foreach (var crosshairs in _crosshairs.Values)
            {
                crosshairs.LoadContent(contentManager, font);
            }
        }

        /// <summary>
        /// Returns null when nothing changed, or when there is no player or tool. An unknown
        /// crosshair name falls back to the default. For example, tool keys "A", "A", "B" return A,
        /// null, B.
        /// </summary>
        public Crosshairs GetCrosshairs(Player player, out bool change)
        {
            change = false;
            string crosshairKey;
            if (player != null)
            {
                var tool = player.GetTool();
                crosshairKey = tool != null ? tool.Crosshairs ?? _default : null;
            }
            else
            {
                crosshairKey = null;
            }
            
            change = _currentName != crosshairKey;
            Crosshairs crosshairs = null;
            if (change)
            {
                _currentName = crosshairKey;
                if (_currentName != null)
                {
                    if (!_crosshairs.TryGetValue(_currentName, out crosshairs))
                        crosshairs = _crosshairs[_default];
                    crosshairs.Owner = player;
                }                
            }
            return crosshairs;
        }
    }
}
