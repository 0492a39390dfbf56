/*
 * Draws HUD warning banners for low oxygen, low battery and observer mode. Update recomputes two
 * nullable tint colours each frame, where null means hidden. Draw renders each banner only when
 * its colour is set or, for observer mode, when the player flag is on. LoadContent must run before
 * Draw, because it loads the textures and sets their positions and origins.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Screens;
using static Prilerel.GlobalHelpers;

namespace SpaceMiner.Screens.Hud
{
    public class HudWarning : HudItem
    {
        private Texture2D textO2Critical;
        private Texture2D textPowerCritical;
        private Texture2D textObserver;
        private Color? o2Color;
        private Color? powerColor;
        private Vector2 o2Position;
        private Vector2 o2Origin;
        private Vector2 powerPosition;
        private Vector2 powerOrigin;
        private Vector2 obsPosition;
        private Vector2 obsOrigin;
        private float scale;
        private readonly Player player;

        public HudWarning(Player player, Viewport viewport)
        {
            this.player = player;
            this.Position = new Vector2(640, 360);
            // Applies to sprite scale only, from a 720-pixel reference height: 1080 gives 1.5.
            // Positions are not scaled.
            this.scale = viewport.Height/720f;
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            this.textO2Critical = ContentExtension.Load(contentManager, "oxygen-critical-large");
            // Banners sit 110 units above or below the point (640, 360); the observer banner uses
            // the same offset as oxygen.
            this.o2Position = this.Position + new Vector2(0, -110);
            // The origin is the texture centre, found by integer halving, so the banner is centred
            // on its position.
            this.o2Origin = new Vector2(this.textO2Critical.Width / 2, this.textO2Critical.Height / 2);

            this.textPowerCritical = ContentExtension.Load(contentManager, "battery-critical-2-large");
            this.powerPosition = this.Position + new Vector2(0, 110);
            this.powerOrigin = new Vector2(this.textPowerCritical.Width / 2, this.textPowerCritical.Height / 2);

            this.textObserver = ContentExtension.Load(contentManager, "observation-mode-large");
            this.obsPosition = this.Position + new Vector2(0, -110);
            this.obsOrigin = new Vector2(this.textObserver.Width / 2, this.textObserver.Height / 2);
        }

        public override void Update(GameTime gameTime)
        {
            // Reset first, so a recovered level hides its banner.
            this.o2Color = null;
            this.powerColor = null;
            float o2Level = player.GetHoursOfAir();
            // Shown under 1.5 hours of air: red below 1, HUD blue from 1 up to 1.5.
            if (o2Level < 1.5f)
                this.o2Color = o2Level < 1f ? Color.Red : GlobalHelpers.HudBlueColor;

            float power = player.GetTotalBattery();
            // Shown when battery is under 75: red below 50, blue from 50 up to 75.
            if (power < 75)
                this.powerColor = power < 50 ? Color.Red : GlobalHelpers.HudBlueColor;
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (this.o2Color != null)
                spriteBatch.Draw(this.textO2Critical, this.o2Position, null, this.o2Color.Value, 0,
                    this.o2Origin, this.scale, SpriteEffects.None, 0);

            if (this.powerColor != null)
                spriteBatch.Draw(this.textPowerCritical, this.powerPosition, null, this.powerColor.Value, 0,
                this.powerOrigin, this.scale, SpriteEffects.None, 0);

            if (this.player.IsObserver)
                spriteBatch.Draw(this.textObserver, this.obsPosition, null, GlobalHelpers.HudBlueColor, 0,
                    this.obsOrigin, this.scale, SpriteEffects.None, 0);
        }
    }
}
