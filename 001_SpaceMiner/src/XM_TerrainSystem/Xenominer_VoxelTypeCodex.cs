/*
 * Fills 256-entry lookup arrays, indexed by each voxel type's byte value, from the VoxelTypes
 * content list, then runs the base initialisation last.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ZalbeTo;
using Prilerel.TerrainSystem;

namespace SpaceMiner.XM_TerrainSystem
{
    public class Xenominer_VoxelTypeCodex : VoxelTypeCodex
    {
        /// <summary>
        /// Loads the voxel names relating to their respective ID
        /// </summary>
        public void Initialize(ContentManager contentManager)
        {
            // Types absent from the list keep the array defaults (null, 0 or false). A type listed
            // twice ends up with its later entry's values.
            DisplayName = new string[256];
            Density = new int[256];
            Fragility = new int[256];
            Translucent = new bool[256];
            RadiationTranslucent = new bool[256];
            IsLight = new bool[256];
            IsModel = new bool[256];
            Walkable = new bool[256];
            LightColor = new ushort[256];
            IsAirConducting = new bool[256];
            IsDuctSystem = new bool[256];
            AirCost = new int[256];
            RadioActivity = new byte[256];
            CanDoorFrameSuck = new bool[256];
            IsMobSpawn = new bool[256];

            IsAirConducting = new bool[256];
            IsDuctSystem = new bool[256];
            IsStructure = new bool[256];

            IsOre = new bool[256];
            OreGlowColor = new Vector4[256];

            StandOnDamage = new int[256];

            List<VoxelTypeProperty> vtpList = contentManager.Load<List<VoxelTypeProperty>>("VoxelTypes");
            foreach (VoxelTypeProperty vtp in vtpList)
            {
                byte type = (byte)vtp.Type;
                DisplayName[type] = vtp.DisplayName;
                Density[type] = vtp.Density;
                // A zero Fragility falls back to Density: Fragility 0 with Density 5 stores 5.
                Fragility[type] = vtp.Fragility != 0 ? vtp.Fragility : vtp.Density;
                RadiationTranslucent[type] = vtp.IsRadiationTranslucent;
                Translucent[type] = vtp.IsTranslucent;
                IsLight[type] = vtp.IsLight;
                IsModel[type] = vtp.IsModel;
                Walkable[type] = vtp.IsWalkable;
                LightColor[type] = vtp.LightColor;
                IsAirConducting[type] = vtp.IsAirConducting;
                IsDuctSystem[type] = vtp.IsDuctSystem;
                AirCost[type] = vtp.AirCost;
                RadioActivity[type] = vtp.RadioActivity;
                CanDoorFrameSuck[type] = vtp.CanDoorFrameSuck;
                IsMobSpawn[type] = vtp.IsMobSpawn;

                IsAirConducting[type] = vtp.IsAirConducting;
                IsDuctSystem[type] = vtp.IsDuctSystem;
                IsStructure[type] = vtp.IsStructure;

                IsOre[type] = vtp.IsOre;
                // The packed colour's top byte goes to W, and the next three bytes go to Z, Y and
                // X in that order, each scaled to 0..1. For example, 0x80FF4020 gives (0.125,
                // 0.251, 1.0, 0.502). Shifting as unsigned keeps a top byte of 0x80 or more from
                // sign-extending.
                int d = (int)((uint)vtp.OreGlowColor >> 24);
                int r = ((int)(vtp.OreGlowColor) & 0xFF0000) >> 16;
                int g = ((int)(vtp.OreGlowColor) & 0x00FF00) >> 8;
                int b = ((int)(vtp.OreGlowColor) & 0x0000FF);
                OreGlowColor[type] = new Vector4((float)b / 255f, (float)g / 255f, (float)r / 255f, (float)d / 255f);
                StandOnDamage[type] = vtp.StandOnDamage;
            }
            base.Initialize();
        }
    }
}
