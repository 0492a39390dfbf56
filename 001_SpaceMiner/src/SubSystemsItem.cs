/*
 * HUD item showing the subsystem's current item in a centre box, with the previous item in a
 * smaller box above and the next one below. When the subsystem reports no power, the current box
 * is tinted red and its item drawn at 0.75 instead of 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.InventoryDisplay;
using Prilerel;

namespace SpaceMiner
{
    public class SubSystemsItem : HudItem
    {
        private InventoryItems _inventoryItems;
        private readonly SubSystem _subSystem;

        /// <summary>
        /// Static, so every instance shares these boxes; each LoadContent call resets them to the
        /// same fixed screen rectangles.
        /// </summary>
        private static Rectangle rectCurrentBox;
        private static Rectangle rectPrevBox;
        private static Rectangle rectNextBox;

        public SubSystemsItem(SubSystem subSystem)
        {
            _subSystem = subSystem;
            OffWhenFocusLost = true;
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _inventoryItems = new InventoryItems(font);

            // The boxes stack vertically: previous spans y 556 to 583, current 590 to 629, next
            // 635 to 662.
            rectCurrentBox = new Rectangle(315, 590, 60, 39);
            rectPrevBox = new Rectangle(304, 556, 40, 27);
            rectNextBox = new Rectangle(304, 635, 41, 27);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            bool hasPower;
            
            var item = _subSystem.GetItem(out hasPower);
            // Without a current item nothing is drawn, not even the neighbours.
            if (item == null)
                return;

            // Draw
            spriteBatch.Draw(StaticResources.ItemScan, rectCurrentBox, hasPower ? this.HudColor : Color.Red);
            _inventoryItems.Draw(spriteBatch, item, rectCurrentBox, hasPower? 1 : .75f);

            var itemPrev = _subSystem.GetPrevItem();
            _inventoryItems.Draw(spriteBatch, itemPrev, rectPrevBox, 1);

            var itemNext = _subSystem.GetNextItem();
            _inventoryItems.Draw(spriteBatch, itemNext,rectNextBox, 1);
        }

        public override Vector2 Position
        {
            get { return base.Position; }
            set
            {
                base.Position = value;
            }
        }
    }
}
