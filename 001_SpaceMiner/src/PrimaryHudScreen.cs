/*
 * Main in-game HUD. It registers the map, radiation, clock, message, vitals, warning, hotbar and
 * subsystem items under enum keys, and swaps crosshairs in or out each frame. The keyed Update
 * copies player radiation, health, oxygen and battery into the items and toggles the world's
 * wiggle post-process, then runs the per-frame update. ArrangeItems lays out the items by their
 * Location value.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.Screens.Hud;

namespace SpaceMiner
{
    public class PrimaryHudScreen : HudScreen
    {
        private enum HudItemKey
        {
            Map,
            LocalRadiation,
            IncomingRadiation,
            Vitals,
            CrossHairs,
            Warning,
            Hotbar,
            Clock,
            MessageBox,
            SubSystems,
            /// <summary>
            /// SubSytem keys the player's subsystem object itself, while SubSystems keys the item
            /// that displays it; both are registered.
            /// </summary>
            SubSytem
        }
        private readonly CrosshairManager crosshairManager;

        public PrimaryHudScreen(GameplayScreen screen) : base(screen.World)
        {
            var player = Player.PlayerOne;

            Add(HudItemKey.Map, new MiniMapHud(screen) { Location = 3 });
            Add(HudItemKey.IncomingRadiation, new RadiationWave());
            Add(HudItemKey.LocalRadiation, new ArtificialWater());
            Add(HudItemKey.Clock, new Clock());
            Add(HudItemKey.MessageBox, new HudMessages());
            Add(HudItemKey.Vitals, new VitalsItem { Location = 3 });
            Add(HudItemKey.Warning, new HudWarning(player, screen.Viewport));
            Add(HudItemKey.Hotbar, new HotbarHud(player.HotItems));
            Add(HudItemKey.SubSytem, player.SubSystem);
            Add(HudItemKey.SubSystems, new SubSystemsItem(player.SubSystem));
            crosshairManager = new CrosshairManager();
            crosshairManager.Add(new PickCrosshairs());
            crosshairManager.Add(new TargetCrosshairs());

            // Called once here so a crosshair can already be in the set when content loads and
            // items are arranged.
            UpdateHudItems();
        }

        public override void LoadContent(ContentManager contentManager)
        {
            base.LoadContent(contentManager);

            crosshairManager.LoadContent(contentManager, Font);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            UpdateHudItems();

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        private void UpdateHudItems()
        {
            bool doCrosshair;
            var crosshairs = crosshairManager.GetCrosshairs(Player.PlayerOne, out doCrosshair);
            // If GetCrosshairs does not ask for a change, the current crosshair entry stays as it
            // is; if it does, a null result removes the entry.
            if (doCrosshair)
            {
                if (crosshairs != null)
                {
                    Add(HudItemKey.CrossHairs, crosshairs);
                }
                else
                {
                    Remove(HudItemKey.CrossHairs);
                }
            }
        }

        public override void Update(GameTime gameTime, bool covered)
        {
            var player = Player.PlayerOne;

            var lrad = Get(HudItemKey.LocalRadiation);
            lrad.Value = player.RadLevel;
            // Above 70 rads the screen wiggles, with noise rising 1/2000 per rad, e.g. RadLevel 90
            // gives (90-70)/2000 = 0.01.
            if (player.RadLevel > 70)
            {
                GameWorld.GAMEWORLD.doWigglePostProcess = true;
                GameWorld.GAMEWORLD.noiseAmount = (player.RadLevel - 70) / 2000f;
            }
            else
            {
                GameWorld.GAMEWORLD.doWigglePostProcess = false;
            }
            var irad = Get(HudItemKey.IncomingRadiation);
            irad.Value = World.Radiation;

            var vitals = Get(HudItemKey.Vitals) as VitalsItem;
            if (vitals != null)
            {
                // Health becomes a percentage, e.g. 50 of 200 hit points gives 25.
                vitals.Health = (int)((player.HitPoints / player.MaxHitPoints) * 100f);
                vitals.Oxygen = (int)player.Oxygen;
                vitals.Battery = (int)player.BatteryLevel;
            }

            // Passes true as otherScreenHasFocus, along with the caller's covered flag, into the
            // override above, which refreshes the crosshairs before the base item updates.
            Update(gameTime, true, covered);
        }

        protected override void ArrangeItems()
        {
            var bounds = ScreenManager.GraphicsDevice.Viewport.Bounds;
            // Shrinks the layout area by 80 pixels on the left and right and by 20 pixels on the
            // top and bottom.
            bounds.Inflate(-80, -20);

            var left = new Vector2(bounds.Left, bounds.Top);

            // Set leftovers
            foreach (var hudItem in Items.Values.Where(p => p.Location == 1))
            {
                // Location 1 items run left to right from the top-left corner, with 9 pixels
                // between them.
                hudItem.Position = left;
                left.X += hudItem.Width + 9;
            }

            // Set vitals to the top-right
            var vitals = Get(HudItemKey.Vitals);
            // Vitals are placed explicitly whatever their Location: 40 pixels past the right edge
            // minus their width, and 200 below the top.
            vitals.Position = new Vector2(bounds.Right - vitals.Width + 40, bounds.Top + 200);

            var topItems = Items.Values.Where(p => p.Location == 2).ToList();
            // Row width without the trailing gap, e.g. widths 100 and 60 give 109 + 69 - 9 = 169,
            // which is then centred in the bounds.
            var totalWidth = topItems.Sum(hudItem => hudItem.Width + 9) - 9;

            // Arrange the centred items (top)
            var topStart = new Vector2((bounds.Left + (bounds.Width - totalWidth) / 2), bounds.Y);
            foreach (var hudItem in topItems)
            {
                hudItem.Position = topStart;
                topStart.X += hudItem.Width + 9;
            }

            // Normally a static position at the moment
            var hotbar = Get(HudItemKey.Hotbar);
            hotbar.Position = new Vector2(396, 630);

            // Normally a static position at the moment
            var subSystem = Get(HudItemKey.SubSystems);
            subSystem.Position = new Vector2(315, 590);
        }
    }
}
