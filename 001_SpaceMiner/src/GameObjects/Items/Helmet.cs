/*
 * Provides the headlamp and optics for a worn helmet. The constructor or Deserialize fixes light
 * colour, radius, power draw and a zoom cap, and Initialize binds four D-pad buttons to zoom in,
 * zoom out and minimap adjustment. For an ordinary helmet, zoom steps through a magnification
 * table, opening a binocular overlay screen on the first zoom-in and tearing it down through
 * ResetInteraction when zoom returns to 0. A helmet whose cap is MINERAL instead toggles a mineral
 * scanner, and UpdateXRay, called with frame time, then highlights ore voxels in front of the
 * first player every two seconds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens.Menu;
using Prilerel.GameObjects;
using Prilerel.World;
using Prilerel.TerrainSystem;
using Prilerel.Primitive;
using SpaceMiner.Networking.GameState;
using SpaceMiner.Screens;


namespace SpaceMiner.GameObjects.Items
{
    public class Helmet : Armor
    {
        public enum HelmColor { HighPressureSodium, MercuryVapor, MetalHallide };


        /// <summary>
        /// Setting the colour also recomputes lightColor: the enum picks an RGBA in 0–255, which is
        /// divided by 255 and then scaled by 0.75, alpha included, so sodium (255,183,76,255)
        /// becomes about (0.75, 0.54, 0.22, 0.75).
        /// </summary>
        private HelmColor   Color
        {
            get { return helmColor; }
            set
            {
                helmColor = value;

                switch (value)
                {
                    case HelmColor.MercuryVapor:
                        lightColor = new Vector4(151, 173, 255, 255) / 255;
                        break;
                    case HelmColor.MetalHallide:
                        lightColor = new Vector4(242, 252, 255, 255) / 255;
                        break;
                    default:  // Sodium
                        lightColor = new Vector4(255, 183, 76, 255) / 255;
                        break;
                }

                lightColor *= 0.75f;
            }
        }

        public int  Watts 
        {
            get { return watts; }
            private set { watts = value; }
        }

        /// <summary>
        /// Magnifications indexed by zoomLevel; maxZoom is compared against these values, not
        /// against the index.
        /// </summary>
        private readonly int[]   zoomLevels = { 1, 2, 4, 8 };
        private int     lightRadius, maxZoom;
        private HelmColor   helmColor;
        private Vector4     lightColor;
        /// <summary>
        /// Index into zoomLevels, where 0 means no zoom.
        /// </summary>
        private int     zoomLevel;  // Zoom level
        private Binoculars  binoculars;
        private float   scanTimer;
        private int     watts;
        private bool    mineralScannersOn;
        /// <summary>
        /// Sentinel stored in maxZoom for helmets with no optical zoom; their zoom buttons toggle
        /// the mineral scanner instead.
        /// </summary>
        public const
        int         MINERAL = -1;

        public Helmet(string name, float radResistance, float damageResistance, int watts, HelmColor color, int radius, int zoomMax)
            : base(name, GearType.Helmet, radResistance, damageResistance)
        {
            this.lightRadius = radius;
            Color = color;
            Watts = watts;
            this.maxZoom = zoomMax;
        }

        public override void Initialize()
        {
            MineralScannersON = false;
            // DPadUp zooms in and DPadDown zooms out; DPadRight lowers MiniMapZoom by one and
            // DPadLeft raises it.
            AddInteraction(Buttons.DPadUp, GameActions.XENOMINER_ZOOM, new Action<PlayerIndex, GameTime>(ToggleIn));
            AddInteraction(Buttons.DPadDown, GameActions.XENO_ZOOM_IN, new Action<PlayerIndex, GameTime>(Activate));
            AddInteraction(Buttons.DPadRight, GameActions.XENO_BOOST_MINIMAP, new Action<PlayerIndex, GameTime>(BoostMinMapPressed));
            AddInteraction(Buttons.DPadLeft, GameActions.XENO_REDUCE_MINIMAP, new Action<PlayerIndex, GameTime>(BoostMinMapReleased));
        }

        protected override BaseItem Clone()
        {
            // Copies the construction settings only; zoom level, overlay and scanner state start
            // fresh.
            return new Helmet(Name, RadResistance, DamageResistance, Watts, Color, lightRadius, maxZoom);
        }

        public override void Equip(bool equip)
        {
            // Equipping needs nothing; unequipping drops any zoom, scanner and overlay through
            // ResetInteraction.
            if (equip) { return; }

            ResetInteraction();
        }

        public Vector4  GetLightColor(out float radius)
        {
            radius = lightRadius;
            return lightColor;
        }

        private void ToggleZoom(bool bZoomIn)
        {
            if (maxZoom == MINERAL)
            {
                ToggleMineralScanners();
                return;
            }

            // Worked case with maxZoom 4: presses step zoomLevel 0→1→2 (x2, then x4); at 2 the
            // next entry is 8, above the cap, so the disabled-select sound plays instead.
            if (bZoomIn)
            {
                // The overlay screen is created on the first zoom-in press and reused until zoom
                // returns to 0.
                if (binoculars == null)
                {
                    // Add overlays
                    binoculars = new Binoculars();
                    GameWorld.AddScreen(binoculars);
                }

                if (zoomLevel > maxZoom) { return; }

                var next = zoomLevel + 1;
                if (next < zoomLevels.Length && zoomLevels[next] <= maxZoom)
                {
                    zoomLevel = next;
                    // For helmets other than MINERAL ones, this call applies zoomLevels[zoomLevel]
                    // to the owner's camera.
                    ToggleMineralScanners();
                }
                else
                {
                    Sounds();
                }
            }
            else
            {
                if (zoomLevel == 0)
                {
                    Sounds();
                    return;
                }

                zoomLevel--;
                ToggleMineralScanners();

                // Reaching level 0 hands off to ResetInteraction, which restores the owner's zoom
                // and closes the overlay.
                if (zoomLevel == 0)
                {
                    ResetInteraction();

                    if (binoculars != null)
                    {
                        // Remove overlays
                        binoculars.ExitScreen();
                        binoculars = null;
                    }
                }
            }
        }

        private void Sounds()
        {
            AudioManager.PlaySound(LookAndFeel.MenuDisabledSelect);
        }

        private void ToggleMineralScanners()
        {
            if (maxZoom == MINERAL)
            {
                MineralScannersON = !MineralScannersON;
                return;
            }

            if (zoomLevel >= 0 && zoomLevel < zoomLevels.Length)
            {
                Owner.ZoomCamera(zoomLevels[zoomLevel]);
            }
        }

        /// <summary>
        /// Returns the helmet to its idle state: scanner off, owner zoom reset, zoomLevel 0, and
        /// the overlay screen exited and released.
        /// </summary>
        public override void ResetInteraction()
        {
            MineralScannersON = false;
            Owner.ResetZoom();
            zoomLevel = 0;

            if (binoculars != null)
            {
                // Remove overlays
                binoculars.ExitScreen();
                binoculars = null;
            }
        }

        private void Activate(PlayerIndex playerIndex, GameTime gameTime)
        {
            ToggleZoom(false);
        }

        private void ToggleIn(PlayerIndex playerIndex, GameTime gameTime)
        {
            ToggleZoom(true);
        }

        /// <summary>
        /// Adjusts the minimap only while not zoomed, clamping to 1..8, so 8 plus 1 stays 8 and 1
        /// minus 1 stays 1.
        /// </summary>
        private void BoostMiniMap(int amt)
        {
            if (zoomLevel != 0) { return; }

            Owner.PlayerController.MiniMapZoom = Math.Max(1, Math.Min(8, Owner.PlayerController.MiniMapZoom + amt));
        }

        private void BoostMinMapPressed(PlayerIndex playerIndex, GameTime gameTime)
        {
            BoostMiniMap(-1);
        }

        private void BoostMinMapReleased(PlayerIndex playerIndex, GameTime gameTime)
        {
            BoostMiniMap(1);
        }

        public override void SelectInteraction()
        {
        }

        public bool    MineralScannersON
        {
            get { return mineralScannersOn; }
            set { mineralScannersOn = value; }
        }

        /// <summary>
        /// Does nothing unless the scanner is on and the helmet is a MINERAL one; the timer
        /// restarts at 0 on each scan, so scans run about every 2 s.
        /// </summary>
        public void UpdateXRay(float dt)
        {
            if (MineralScannersON == false) { return; }

            if (maxZoom == MINERAL)
            {
                scanTimer += dt;
                if (scanTimer < 2.0f) { return; }

                scanTimer = 0;

                // The scan uses the first player's camera and look vector, not Owner.
                Player player = Player.PlayerOne;
                if (player == null) { return; }

                Vector3 cameraPosition = player.Camera.position;

                Vector3 min1 = cameraPosition - Vector3.One * 2;
                Vector3 max1 = cameraPosition + Vector3.One * 2;

                Vector3 lookTarget = cameraPosition + ((WorldAvatar)player).LookVector * 10;

                Vector3 min2 = lookTarget - Vector3.One * 5;
                Vector3 max2 = lookTarget + Vector3.One * 5;

                // The search box is the union of a 4-unit cube around the camera and a 10-unit
                // cube centred 10 units along the look vector.
                min1 = Vector3.Min(min1, min2);
                max1 = Vector3.Max(max1, max2);

                // Clamp to voxels
                min1.X = (int)(min1.X - 0.5f);
                // Integer casts truncate toward zero, so a min of 3.2 becomes (int)2.7 = 2 and a
                // max of 7.9 becomes (int)8.4 = 8; the loops below stop before max.
                min1.Y = (int)(min1.Y - 0.5f);
                min1.Z = (int)(min1.Z - 0.5f);

                max1.X = (int)(max1.X + 0.5f);
                max1.Y = (int)(max1.Y + 0.5f);
                max1.Z = (int)(max1.Z + 0.5f);

                Vector3 vPos = Vector3.Zero;

                for (vPos.X = min1.X; vPos.X < max1.X; vPos.X++)
                {
                    for (vPos.Z = min1.Z; vPos.Z < max1.Z; vPos.Z++)
                    {
                        for (vPos.Y = min1.Y; vPos.Y < max1.Y; vPos.Y++)
                        {
                            // Each voxel is tested at its centre, half a unit in from its corner,
                            // and only voxels whose direction dotted with LookVector reaches 0.75
                            // are looked up.
                            Vector3 relativeVector = Vector3.Normalize((vPos + Vector3.One * 0.5f) - cameraPosition);
                            float dot = Vector3.Dot(((WorldAvatar)player).LookVector, relativeVector);

                            if (dot >= 0.75f)
                            {
                                byte voxType = World.WORLD.VoxelAt(vPos);

                                // The voxel byte indexes the codex tables directly, and ore voxels
                                // glow in their codex colour.
                                if (VET_TerrainSystem._voxelCodex.IsOre[voxType])
                                {
                                    GlowCubeAnimate.GlowAMineralCube(vPos, 1.0f, 2.0f, Vector4.Zero, Vector4.Zero, VET_TerrainSystem._voxelCodex.OreGlowColor[voxType]);
                                }
                            }
                        }
                    }
                }
            }
        }



        #region Serialization Methods

        /// <summary>
        /// Used for deserialization; lightColor stays zero until Deserialize sets Color.
        /// </summary>
        public Helmet() { }

        public override System.Xml.Linq.XElement Serialize(string elementName)
        {
            var elem = base.Serialize(elementName);
            elem.Add(new System.Xml.Linq.XAttribute("LightRad", lightRadius));
            // The colour is written as its enum integer and read back through the Color setter,
            // which rebuilds lightColor.
            elem.Add(new System.Xml.Linq.XAttribute("LColor", (int)Color));
            elem.Add(new System.Xml.Linq.XAttribute("PowerCon", Watts));
            elem.Add(new System.Xml.Linq.XAttribute("Zoom", maxZoom));
            return elem;
        }


        public override void Deserialize(System.Xml.Linq.XElement element)
        {
            lightRadius = XmlUtils.GetIntAttribute(element, "LightRad", 1);
            Color = (HelmColor)XmlUtils.GetIntAttribute(element, "LColor", 0);
            // Missing attributes fall back to radius 1, sodium colour, 2000 watts and a zoom of 0.
            Watts = XmlUtils.GetIntAttribute(element, "PowerCon", 2000);
            int zoom = XmlUtils.GetIntAttribute(element, "Zoom", 0);

            // Convert702to710 reads Name, so it runs after base.Deserialize.
            base.Deserialize(element);

            maxZoom = Convert702to710(zoom);
        }

        /// <summary>
        /// A stored zoom of 0 is replaced by 2, 4 or 8 for three particular item names; any other
        /// name, or any non-zero value including MINERAL, passes through unchanged.
        /// </summary>
        private int Convert702to710(int zoom)
        {
            if (zoom == 0)
            {
                switch (this.Name)
                {
                    case "MineXL Helmet":
                        zoom = 2;
                        break;
                    case "Phoenix Helm":
                        zoom = 4;
                        break;
                    case "Dok Zaius":
                        zoom = 8;
                        break;
                }
            }

            return zoom;
        }

        #endregion
    }
}
