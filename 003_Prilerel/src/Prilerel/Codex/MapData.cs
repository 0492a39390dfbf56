/*
 * Plain data record: a name, an integer seed and jagged groups of 3D spawn positions.
 */
using Microsoft.Xna.Framework;

namespace Prilerel.Codex
{
    public class MapData
    {
        public string Name { get; set; }
        public int Seed { get; set; }
        public Vector3[][] SpawnGroups { get; set; }
    }
}
