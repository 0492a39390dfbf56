/*
 * Draws one item inside a lit square. The Bounds setter scales the box and derives the item's
 * inner rectangle, and Draw fades both by transitionAlpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.InventoryDisplay;
using Prilerel;
using Prilerel.Screens;

namespace SpaceMiner.Screens
{
    public class ItemBox
    {
        private Rectangle bounds;
        private Rectangle itemBounds;
        private float scale;
        private readonly InventoryItems items;

        public ItemBox(float scale)
        {
            this.scale = scale;
            this.items = new InventoryItems(GameFonts.SmallFont);
        }

        public BaseItem Item { get; set; }

        public Rectangle Bounds { get { return bounds; }
            set
            {
                bounds = value.Scale(scale);
                // The inner area is offset by 18,36 and sized 108x72 in unscaled units before
                // scaling, e.g. a box at (20,20) with scale 1 gives (38,56,108,72).
                itemBounds = new Rectangle(value.X + 18, value.Y + 36, 108, 72).Scale(scale);
            }
        }

        public void Draw(SpriteBatch spriteBatch, float transitionAlpha, GameTime gameTime)
        {
            spriteBatch.Draw(StaticResources.ItemLightBackground, bounds, Color.White * transitionAlpha);
            items.Draw(spriteBatch, Item, itemBounds, transitionAlpha, false, 200f, gameTime);
        }
    }
}
