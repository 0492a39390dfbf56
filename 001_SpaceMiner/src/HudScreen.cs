/*
 * Keeps a keyed set of HUD items over a game world and runs their loading, updating and two-pass
 * drawing. Subclasses fill the set, then LoadContent loads two shared backplates and every item
 * before calling ArrangeItems to place them. Update and both draw methods skip items marked
 * OffWhenFocusLost while another screen covers this one. DrawDirectToScreen draws items flagged
 * RenderDirectlyToScreen, and DrawTexture draws the rest over the backplates.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;

namespace SpaceMiner
{
    public abstract class HudScreen : GameScreen
    {
        /// <summary>
        /// Static, so all HUD screens share whichever textures the most recent LoadContent call
        /// loaded.
        /// </summary>
        static Texture2D hudBackplate;
        static Texture2D hotbarBackplate;

        private GameWorld gameWorld;

        protected GameWorld World
        {
            get
            {
                return gameWorld;
            }

            private set
            {
                gameWorld = value;
            }
        }

        /// <summary>
        /// Keys are the string form of the object passed to Add, Remove and Get, so an enum member
        /// and its name as text reach the same entry.
        /// </summary>
        private readonly Dictionary<string, HudItem> items = new Dictionary<string, HudItem>();

        protected HudScreen(GameWorld world)
        {
            World = world;
            IsHUD = true;
            TransitionOnTime = System.TimeSpan.FromSeconds(0.5f);
            TransitionOffTime = System.TimeSpan.FromSeconds(0.5f);
            Font = Screens.XenoMinerFonts.SmallDigitalFont;
        }

        protected Dictionary<string, HudItem> Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Replaces any item already stored under the same key instead of failing on a duplicate.
        /// </summary>
        public void Add(object key, HudItem item)
        {
            items[key.ToString()] = item;
        }

        public bool Remove(object key)
        {
            return items.Remove(key.ToString());
        }

        /// <summary>
        /// Returns null for a missing key, so a caller that dereferences the result needs the item
        /// to be present.
        /// </summary>
        public HudItem Get(object key)
        {
            HudItem item;
            return items.TryGetValue(key.ToString(), out item) ? item : null;
        }

        public virtual void LoadContent(ContentManager contentManager)
        {
            hudBackplate = contentManager.Load<Texture2D>("HUD\\HUD_FS_Glass");
            hotbarBackplate = contentManager.Load<Texture2D>("HUD\\Hot_Bar_Backplate");
            foreach (var item in Items.Values)
            {
                item.LoadContent(contentManager, Font);
            }
            // Arranging runs last, so ArrangeItems works on items that have already loaded their
            // content.
            ArrangeItems();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            foreach (var item in Items.Values)
                if (!coveredByOtherScreen || !item.OffWhenFocusLost)
                    item.Update(gameTime);
        }

        public void DrawDirectToScreen(SpriteBatch spriteBatch, GameTime gameTime, bool coveredByOtherScreen)
        {
            foreach (var item in Items.Values)
                if (!coveredByOtherScreen || !item.OffWhenFocusLost)
                    if (item.RenderDirectlyToScreen)
                        item.Draw(spriteBatch, gameTime);
        }

        public virtual void DrawToRenderTargets(SpriteBatch spriteBatch, GameTime gameTime,
            bool coveredByOtherScreen)
        {
        }

        public virtual void DrawTexture(GameTime gameTime, SpriteBatch spriteBatch, bool coveredByOtherScreen)
        {
            var bounds = ScreenManager.GraphicsDevice.Viewport.Bounds;

            // Draw the plate viewfinder.
            spriteBatch.Draw(hudBackplate, bounds, Color.White);
            // Centres the hotbar plate horizontally on the bottom edge, e.g. a 1280x720 viewport
            // and a 400x80 plate put it at (440, 640).
            spriteBatch.Draw(hotbarBackplate,
                new Vector2((bounds.Width - hotbarBackplate.Width) / 2f, bounds.Height - hotbarBackplate.Height),
                Color.White);
            foreach (var item in Items.Values)
                if (!coveredByOtherScreen || !item.OffWhenFocusLost)
                    if (!item.RenderDirectlyToScreen)
                        item.Draw(spriteBatch, gameTime);
        }

        /// <summary>
        /// Second Update overload without the focus flag, which subclasses implement to feed values
        /// into their items.
        /// </summary>
        public abstract void Update(GameTime gameTime, bool covered);

        protected abstract void ArrangeItems();
    }
}
