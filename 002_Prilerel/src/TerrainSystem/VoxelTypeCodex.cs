using System;
using Microsoft.Xna.Framework;

namespace Prilerel.TerrainSystem
{
    /// <summary>
    /// Holds one array per voxel property, each indexed by voxel type. A subclass fills every array
    /// and then calls Initialize.
    /// </summary>
    public class VoxelTypeCodex
    {
        // Voxel Definitions -----------------------------------------------------------------
        public string[] DisplayName { get; protected set; } // The user interface display name 
        public int[] Density { get; protected set; } // higher values will hold voxels below.
        public int[] Fragility { get; protected set; }
        public bool[] Translucent { get; protected set; }
        public bool[] RadiationTranslucent { get; protected set; } // Radiation goes through some non-solid objects
        public bool[] IsLight { get; protected set; }
        public bool[] IsModel { get; protected set; } // Flat MMR objects

        // Attribute based voxels - The user wont be able to place these
        public bool[] IsAirConducting { get; protected set; } // Ducts / Decompression system etc
        public bool[] IsDuctSystem { get; protected set; } // Special Ducts, like the supply / return jobs
        public int[] AirCost { get; protected set; }

        public bool[] Walkable { get; protected set; }
        public ushort[] LightColor { get; protected set; }

        public byte[] RadioActivity { get; protected set; } // Static objects emmit the same radiation levels.
        public bool[] CanDoorFrameSuck { get; protected set; } // Only select objects can have doors.
        public bool[] IsMobSpawn { get; protected set; }

        public bool[] IsStructure { get; protected set; }
        public bool[] IsOre { get; protected set; }
        public Vector4[] OreGlowColor { get; protected set; } // if ore, it has a glow...

        public int[] StandOnDamage { get; protected set; } // Damage agent stands on this tile.

        // Attribute type voxels -------------------------------------------------------------

        public enum VoxelAttributeType
        {
            IsDuctSystem = 0,
            IsPowerSystem,
            IsStructure
        }

        /// <summary>
        /// Checks only that each array was assigned. Lengths are never compared, so a subclass must
        /// size every array for the same set of voxel types.
        /// </summary>
        public virtual void Initialize()
        {
            // Throwing here stops a partly built codex from being used. A property added above
            // must also be added to this check, or it can stay null unnoticed.
            if (DisplayName == null ||
                Density == null ||
                Translucent == null ||
                RadiationTranslucent == null ||
                IsLight == null ||
                IsModel == null ||
                Walkable == null ||
                LightColor == null ||
                IsAirConducting == null ||
                IsDuctSystem == null ||
                RadioActivity == null ||
                CanDoorFrameSuck == null ||
                IsMobSpawn == null ||
                IsStructure == null ||
                AirCost == null ||
                IsOre == null ||
                OreGlowColor == null ||
                Fragility == null || 
                StandOnDamage == null)
                throw new Exception("VoxelTypeCodex has not been initialized correctly");
        }
    }
}
