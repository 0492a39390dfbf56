/*
 * Hotbar section of the inventory screen. It works on the player's hot items, takes only hotbar
 * items, and marks the slot that is active when the screen opens.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.InventoryDisplay;

namespace SpaceMiner.Screens.Inventory
{
    public class HotbarStorage : InventoryBlock
    {
        /// <summary>
        /// Index of the active hotbar slot, or -1 when the stored index is outside the hotbar size.
        /// </summary>
        private readonly int _selected;

        private Rectangle _selectedRect;

        public HotbarStorage(Player player, InventoryItems inventoryItems)
            : base(player, player.HotItems, inventoryItems)
        {
            var slot = player.HotItems.CurrentIndex;
            _selected = slot < player.HotItems.Size ? slot : -1;
        }

        /// <summary>
        /// Copies the selected box and moves it from local into screen space by Location. The base
        /// must lay out Boxes first.
        /// </summary>
        public override void Initialize(Rectangle bounds)
        {
            base.Initialize(bounds);
            if (_selected < 0) return;
            _selectedRect = Boxes[_selected];
            _selectedRect.Offset((int)Location.X, (int)Location.Y);
        }

        public override bool CanAdd(BaseItem item)
        {
            // Null is accepted so that a slot can be emptied.
            return item == null || item.HotbarItem;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            base.Draw(spriteBatch, font, transitionAlpha, gameTime);
            // The active slot is drawn again only when the scan cursor is elsewhere, so it is
            // never drawn twice.
            if (ScanIndex != _selected)
            {
                DrawCurrent(spriteBatch, _selected, transitionAlpha);
            }
        }
    }
}
