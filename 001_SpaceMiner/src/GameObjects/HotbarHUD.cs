/*
 * Draws the player's hotbar as two inventory strips, the main slots and the bot slots, with one
 * selection index that runs through both. It also draws the selected item's name near the bottom
 * of the screen. LoadContent builds the strips and must run before Position is set, because the
 * setter moves both strips together.
 */
namespace SpaceMiner.GameObjects
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using SpaceMiner.InventoryDisplay;
    using Prilerel;
    using Prilerel.Screens;

    /// <summary>
    /// Simple display that shows the items from the hotbar
    /// </summary>
    public class HotbarHud : HudItem
    {
        private readonly Hotbar hotbar;
        private InventoryBlock inventoryMain;
        private InventoryBlock inventoryScan;
        private SpriteFont spriteFont;
        /// <summary>
        /// Screen point where the item name label is centred, not its top-left corner.
        /// </summary>
        private readonly Vector2 itemNamePos = new Vector2(640, 700);

        public HotbarHud(Hotbar hotbar)
        {
            this.hotbar = hotbar;
            this.OffWhenFocusLost = true;
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            this.spriteFont = font;

            var spriteItems = new InventoryItems(spriteFont);

            this.inventoryMain = new InventoryBlock(null, this.hotbar, spriteItems) { Scale = 1f };
            this.inventoryMain.Initialize(new Rectangle(0, 0, 488, 40));

            this.inventoryScan = new InventoryBlock(null, this.hotbar.Bots, spriteItems) { Scale = 1f };
            // The bot strip's width grows at 61 px per slot minus 3, so 4 slots give 241 px.
            this.inventoryScan.Initialize(new Rectangle(0, 0, 61 * this.hotbar.Bots.Size - 3, 40));

            // Only the main strip sets this item's size, so layout code sees the hotbar as the
            // main strip alone.
            this.Width = this.inventoryMain.Bounds.Width;
            this.Height = this.inventoryMain.Bounds.Height;
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            const float SCALE = 1f;
            // CurrentIndex counts the main slots first and the bot slots after them. With Size 8,
            // index 10 selects bot slot 2, while an index below 8 stays in the main strip and the
            // other strip's highlight is cleared with -1.
            var index = hotbar.CurrentIndex - hotbar.Size;

            var selectedBlock = this.inventoryMain;
            if (index < 0)
            {
                this.inventoryMain.ScanIndex = hotbar.CurrentIndex;
                this.inventoryScan.ScanIndex = -1;
            }
            else
            {
                this.inventoryMain.ScanIndex = -1;
                this.inventoryScan.ScanIndex = index;
                selectedBlock = this.inventoryScan;
            }

            this.inventoryMain.Draw(spriteBatch, spriteFont, SCALE, gameTime);
            if (this.hotbar.HasBot)
                this.inventoryScan.Draw(spriteBatch, spriteFont, SCALE, gameTime);
            selectedBlock.DrawSelected(spriteBatch, spriteFont, SCALE, gameTime);

            var currentItem = this.hotbar.CurrentItem;
            if (currentItem != null)
            {
                var font = GameFonts.SmallFont;
                var text = currentItem.Name;
                var size = font.MeasureString(text);
                // The backing box is the measured text size plus 5 px on every side, centred on
                // itemNamePos to match the size/2 origin used for the text.
                var backRect = new Rectangle((int)(this.itemNamePos.X - size.X / 2 - 5), (int)(this.itemNamePos.Y - size.Y / 2 - 5), (int)size.X + 10, (int)size.Y + 10);
                spriteBatch.Draw(PrilerelResources.Blank, backRect, Color.Black * 0.75f);
                spriteBatch.DrawString(font, text, this.itemNamePos, this.HudColor, 0f, size / 2, SCALE, SpriteEffects.None, 0f);
            }
        }

        public override Vector2 Position
        {
            get
            {
                return base.Position;
            }

            set
            {
                base.Position = value;
                this.inventoryMain.Bounds = new Rectangle((int)value.X, (int)value.Y, this.inventoryMain.Bounds.Width, this.inventoryMain.Bounds.Height);
                // The bot strip sits 540 px to the right of the main strip and uses the main
                // strip's height.
                this.inventoryScan.Bounds = new Rectangle((int)value.X + 540, (int)value.Y, this.inventoryScan.Bounds.Width, this.inventoryMain.Bounds.Height);
            }
        }
    }
}
