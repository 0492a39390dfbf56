/*
 * Builds the in-game HUD from HudItems keyed by HudElement, lays them out inside the viewport,
 * feeds them player and world values, and draws the ones still visible. The two-argument Update
 * copies radiation, vitals and post-process settings, then runs the three-argument Update, which
 * refreshes the crosshair item before the base update. Crosshairs are swapped in or out of the
 * item set whenever the crosshair manager reports a change.
 */
namespace SpaceMiner
{
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using SpaceMiner.GameObjects;
    using SpaceMiner.Screens.Hud;

    /// <summary>
    /// Displays minimal hud items,
    /// a hud is comprised of HudItems, which each can be turned on/off as desired
    /// </summary>
    public class MinimalHudScreen : HudScreen
    {
        private readonly CrosshairManager crosshairManager;

        public MinimalHudScreen(GameplayScreen screen)
            : base(screen.World)
        {
            var player = Player.PlayerOne;

            // Location picks a layout group in ArrangeItems: 1 is a row at the top left and 2 a
            // centred top row. Map and Vitals use 3, which is not placed as a group there.
            this.Add(HudElement.Map, new MiniMapHud(screen) { Location = 3 });
            this.Add(HudElement.IncomingRadiation, new MinimalRadiationWave());
            this.Add(HudElement.LocalRadiation, new MinimalRadiationText());
            this.Add(HudElement.Clock, new Clock());
            this.Add(HudElement.MessageBox, new HudMessages());
            this.Add(HudElement.Vitals, new MinimalVitalItem() { Location = 3 });
            this.Add(HudElement.Warning, new HudWarning(player, screen.Viewport));
            this.Add(HudElement.Hotbar, new HotbarHud(player.HotItems));
            this.Add(HudElement.SubSytem, player.SubSystem);
            this.Add(HudElement.SubSystems, new SubSystemsItem(player.SubSystem));

            this.crosshairManager = new CrosshairManager();
            this.crosshairManager.Add(new PickCrosshairs());
            this.crosshairManager.Add(new TargetCrosshairs());

            UpdateCrossHairs();
        }

        public override void LoadContent(ContentManager contentManager)
        {
            base.LoadContent(contentManager);

            this.crosshairManager.LoadContent(contentManager, this.Font);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.UpdateCrossHairs();
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        
        /// <summary>
        /// The item is only touched when the manager sets update, so an unchanged crosshair is not
        /// re-added each frame. A null result removes it.
        /// </summary>
        void UpdateCrossHairs()
        {
            bool update;
            var crosshairs = this.crosshairManager.GetCrosshairs(Player.PlayerOne, out update);
            if (update)
            {
                if (crosshairs != null)
                {
                    this.Add(HudElement.CrossHairs, crosshairs);
                }
                else
                {
                    Remove(HudElement.CrossHairs);
                }
            }
        }
        
        protected override void ArrangeItems()
        {
            var screenRect = this.ScreenManager.GraphicsDevice.Viewport.Bounds;
            // The layout rectangle is the viewport shrunk by 80 px on the left and right and 20 px
            // on the top and bottom.
            screenRect.Inflate(-80, -20);
            Vector2 vec = new Vector2(screenRect.Left, screenRect.Top);
            foreach (HudItem hudItem in Items.Values.Where(hudItem => hudItem.Location == 1))
            {
                hudItem.Position = vec;
                vec.X += hudItem.Width + 9;
            }

            // statuses, etc.
            var vitalItem = this.Get(HudElement.Vitals);
            // Vitals is pinned near the right edge, reaching 40 px past the layout rectangle's
            // right side, 200 px below its top.
            vitalItem.Position = new Vector2(screenRect.Right - vitalItem.Width + 40, screenRect.Top + 200);

            var topItems = Items.Values.Where(hudItem => hudItem.Location == 2).ToList();
            // The centred row's width counts the 9 px gaps between items but not one after the
            // last item, so widths 100 and 50 give 159.
            var totalTopWidth = topItems.Sum(hudItem => hudItem.Width + 9) - 9;
            Vector2 vec2 = new Vector2(screenRect.Left + (screenRect.Width - totalTopWidth) / 2, screenRect.Y);
            foreach (HudItem hudItem in topItems)
            {
                hudItem.Position = vec2;
                vec2.X += hudItem.Width + 9;
            }

            // hot bar
            var crosshairs = this.Get(HudElement.CrossHairs);

            var hotBar = this.Get(HudElement.Hotbar);
            // The hotbar and subsystem positions are fixed screen coordinates that do not depend
            // on the viewport size.
            hotBar.Position = new Vector2(396, 630);

            var subsystems = this.Get(HudElement.SubSystems);
            subsystems.Position = new Vector2(315, 590);
        }

        public override void Update(GameTime gameTime, bool covered)
        {
            var player = Player.PlayerOne;
            var localRad = this.Get(HudElement.LocalRadiation);
            localRad.Value = player.RadLevel;
            // Above 70 rads the wiggle post-process turns on, with noise growing by 1/2000 per rad
            // over 70; 170 rads gives 0.05.
            if (player.RadLevel > 70f)
            {
                GameWorld.GAMEWORLD.doWigglePostProcess = true;
                GameWorld.GAMEWORLD.noiseAmount = (player.RadLevel - 70f) / 2000f;
            }
            else
            {
                GameWorld.GAMEWORLD.doWigglePostProcess = false;
            }

            var incRad = this.Get(HudElement.IncomingRadiation);
            incRad.Value = World.Radiation;

            var vitalItem = this.Get(HudElement.Vitals) as VitalsItem;
            if (vitalItem != null)
            {
                // Health is shown as a percentage of MaxHitPoints, truncated to an int.
                vitalItem.Health = (int)(player.HitPoints / player.MaxHitPoints * 100.0f);
                vitalItem.Oxygen = (int)player.Oxygen;
                vitalItem.Battery = (int)player.BatteryLevel;
            }

            // Passes otherScreenHasFocus as true to the three-argument overload.
            this.Update(gameTime, true, covered);
        }

        public override void DrawToRenderTargets(SpriteBatch spriteBatch, GameTime gameTime, bool coveredByOtherScreen)
        {
            foreach (HudItem hudItem in Items.Values)
            {
                // Items that set OffWhenFocusLost, such as the hotbar, are skipped while another
                // screen covers this one.
                if (coveredByOtherScreen && hudItem.OffWhenFocusLost)
                    continue;

                hudItem.DrawToRenderTargets(spriteBatch, gameTime);
            }
        }

        public override void DrawTexture(GameTime gameTime, SpriteBatch spriteBatch, bool coveredByOtherScreen)
        {
            foreach (HudItem hudItem in Items.Values)
            {
                if (coveredByOtherScreen && hudItem.OffWhenFocusLost)
                    continue;

                // Items flagged RenderDirectlyToScreen are not drawn in this pass.
                if (!hudItem.RenderDirectlyToScreen)
                    hudItem.Draw(spriteBatch, gameTime);
            }
        }

        enum HudElement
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
            /// SubSytem holds the player's SubSystem object itself, while SubSystems holds the
            /// SubSystemsItem built around it.
            /// </summary>
            SubSytem
        }
    }
}
