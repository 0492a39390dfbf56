using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.InventoryDisplay;
using Prilerel.Screens;

namespace SpaceMiner.Screens.Inventory
{
    /// <summary>
    /// Two gear slots over the player's GearSlots: slot 0 takes only a Tank and slot 1 only a
    /// Battery. Gear placed in either slot is equipped on its owner when not already equipped.
    /// </summary>
    public class StorageSlots : InventoryBlock
    {
        #region Fields
        private const int weaponSlot = 0;
        private const int campSlot = 1;

        private Texture2D inventory;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs a new Storage Inventory Block
        /// </summary>
        /// <param name="player"></param>
        public StorageSlots(Player player, InventoryItems inventoryItems) : base(player, player.PersonalStore.GearSlots, inventoryItems)
        {
            
        }
        #endregion

        #region Inventory Functions
        public override void LoadContent(ContentManager content)
        {
            inventory = content.Load<Texture2D>(@"MenuTextures\Inventory\storageSlot");
            
        }

        /// <summary>
        /// Draws the Storage slots, additionally draws the storage slot overlay.
        /// </summary>
        /// <param name="spriteBatch">Current Sprite batch.</param>
        /// <param name="font"></param>
        /// <param name="transitionAlpha">Alpha of screen during transition.</param>
        public override void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            base.Draw(spriteBatch, font, transitionAlpha, gameTime);
            Rectangle adjusted = Bounds;
            // The overlay is shifted 26 px up and 1 px left of the block and keeps the block's
            // width and height.
            adjusted.Y -= 26;
            adjusted.X -= 1;
            spriteBatch.Draw(inventory, adjusted, Scale, Color.White*transitionAlpha);
        }

        public override bool CanSelect()
        {
            // A swap must be valid both ways: the held item must fit the target, and, when
            // scanning, the scanned item must fit as well.
            return CanAdd(SelectedItem) && (ScanIndex == -1 || CanAdd(CurrentScan));
        }

        public override BaseItem Select()
        {
            BaseItem item = base.Select();

            // Insert item into player's inventory slots
            if (SelectedItem == null)
            {
                // Runs only once nothing is held, after a put or swap has finished, and rechecks
                // both slots.
                UpdatePlayer(weaponSlot);
                UpdatePlayer(campSlot);
            }
            
            return item;
        }

        private void UpdatePlayer(int index)
        {
            Gear gear = Storage.ItemAt(index) as Gear;
            // Empty slots and gear without an owner are left unequipped.
            if (gear == null || gear.Owner == null)
            {
                return;
            }

            if (!gear.IsEquipped())
            {
                Player player = gear.Owner;
                player.Equip(gear, false);
            }
        }
        #endregion

        #region Draw Selected

        public override bool CanAdd(BaseItem item)
        {
            if (item != null && !(item is Battery) && !(item is Tank))
            {
                return false;
            }

            // A scan or pick on slot 0 is checked before slot 1. A null item passes the first
            // check but is rejected whenever either index is on a gear slot.
            return (ScanIndex == weaponSlot || SelectedIndex == weaponSlot ? (item is Tank) : (ScanIndex == campSlot || SelectedIndex == campSlot ? (item is Battery) : true));
        }

        #endregion

        #region Scanning, Inventory Functions

        /// <summary>
        /// Scan horizontally when there are only two slots, not four.
        /// </summary>
        /// <param name="direction">Direction to scan in.</param>
        /// <param name="rect">Rectangle of scan.</param>
        /// <returns>Returns to 0 or 1.</returns>
        protected override int ScanHor(Direction direction, Rectangle rect)
        {
            return Fix(base.ScanHor(direction, rect));
        }


        /// <summary>
        /// Scan vertically, when there are only two slots, not four.
        /// </summary>
        /// <param name="direction">Directoin to scan in.</param>
        /// <param name="rect">Rectangle of scan.</param>
        /// <returns>Returns 0 or 1.</returns>
        protected override int ScanVert(Direction direction, Rectangle rect)
        {
            return Fix(base.ScanVert(direction, rect));
        }

        /// <summary>
        /// Fixes the computations from the super class, which scan horizontally/vertically through
        /// up to four items. Since this class only contains two items, this method corrects that
        /// issue.
        /// </summary>
        /// <param name="value">Int of computation to fix.</param>
        /// <returns>Returns 0 or 1.</returns>
        private int Fix(int value)
        {
            // Clamps the base result to the last slot. A base result of 3 with ItemCount 2 becomes
            // 1.
            while (value >= ItemCount)
            {
                value--;
            }
            return value;
        }

        /// <summary>
        /// Adds an item and allows external objects to move items directly into the player's inventory, rather
        /// than add it to the inventory slots.
        /// </summary>
        /// <param name="item">Item to add.</param>
        public override void Add(BaseItem item)
        {
            // Split the added items up
            Tank tank = item as Tank;
            if (tank != null)
            {
                base.Add(item);
                // Equipping runs after placement so it sees the new slot content.
                UpdatePlayer(weaponSlot);
                return;
            }

            Battery battery = item as Battery;
            if (battery != null)
            {
                base.Add(item);
                UpdatePlayer(campSlot);
                return;
            }

            base.Add(item);
        }

        public override BaseItem Remove()
        {
            // Nothing is removed while the scan is on either gear slot. Removal goes through only
            // with no scan, using the picked slot.
            return ScanIndex != weaponSlot && ScanIndex != campSlot ? base.Remove() : null;
        }
        #endregion
    }
}
