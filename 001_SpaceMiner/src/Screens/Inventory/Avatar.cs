/*
 * Inventory panel for the player's worn gear: five slots laid over a spaceman image, each mapped
 * to a GearType and to the slot reached in each direction. Select marks a slot as waiting for a
 * replacement, CanAdd accepts only gear of that slot's type, and Add equips it and clears the
 * pending state. Selecting the same item again cancels. Slot rectangles are stored relative to the
 * image and shifted into screen space with Translate whenever they are drawn or reported.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.InventoryDisplay;
using System.Linq;
using GarroRix;
using Prilerel.Screens;
using System;

namespace SpaceMiner.Screens.Inventory
{
    public class Avatar : AbstractInventory
    {
        private Texture2D texture;
        private Rectangle textureRectangle;
        /// <summary>
        /// Up, Down, Left and Right are indices into this array, and -1 means that direction leaves
        /// the panel; from the Drill slot, Right goes to index 3, the Flashlight, and Left leaves.
        /// </summary>
        private readonly GearInfoProperty[] gearInfoProperty =
            {
                new GearInfoProperty{ Bounds = new Rectangle(22, 0, 58, 40), Type  = GearType.Tank,      Up = -1, Down = 2, Left = -1, Right = -1 },
                new GearInfoProperty{ Bounds = new Rectangle(10, 110, 58, 40), Type = GearType.Drill,     Up = 0, Down = 4, Left = -1, Right = 3 },
                new GearInfoProperty{ Bounds = new Rectangle(70, 55, 58, 40), Type  = GearType.Backpack,  Up = 0, Down = 3, Left = 1, Right = -1 },
                new GearInfoProperty{ Bounds = new Rectangle(90, 125, 58, 40), Type  = GearType.Flashlight, Up = 2, Down = 4, Left = 1, Right = -1 },
                new GearInfoProperty{ Bounds = new Rectangle(80, 240, 58, 40), Type = GearType.Suit,       Up = 3, Down = -1, Left = -1, Right = -1 },
            };

        /// <summary>
        /// Told about backpack swaps through UpdateBackpack.
        /// </summary>
        private readonly InventoryScreen inventoryScreen;

        public Avatar(Player player, InventoryItems items, InventoryScreen updateScreen) : base(player, items)
        {
            inventoryScreen = updateScreen;
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("MenuTextures/Inventory/spaceman");
        }

        public override int ItemCount
        {
            get
            {
                return gearInfoProperty.Length;
            }
        }

        public override void Initialize(Rectangle bounds)
        {
            // Centers the image in the given bounds; a 100-pixel-wide image in a 300-pixel-wide
            // area starts 100 pixels in from the left edge.
            textureRectangle = new Rectangle(bounds.X + (bounds.Width - texture.Width) / 2,
                                             bounds.Y + (bounds.Height - texture.Height) / 2,
                                             texture.Width,
                                             texture.Height);
            Bounds = textureRectangle;
            Initialize(gearInfoProperty.Length, 1);
            int index = 0;
            foreach (var info in gearInfoProperty)
            {
                var item = info;
                // Boxes keep the untranslated bounds, which GetItem later matches against this
                // table by equality.
                Boxes[index++] = item.Bounds;
            }
        }

        /// <summary>
        /// Index of the slot awaiting a replacement item, or -1 when none is pending.
        /// </summary>
        private int addScanIndex = -1;

        public override void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            var transition = Color.White * transitionAlpha;
            spriteBatch.Draw(texture, textureRectangle, Scale, transition);
            foreach (var rect in Boxes)
            {
                var rectangle = Translate(rect);
                spriteBatch.Draw(ItemBackground, rectangle, Scale, transition);
                Items.Draw(spriteBatch, GetItem(rect), rectangle, transitionAlpha);
            }
            // The pending slot gets its background drawn once more after the slot loop.
            if (addScanIndex != -1)
            {
                var additem = Translate(Boxes[addScanIndex]);
                spriteBatch.Draw(ItemBackground, additem, Scale, transition);
            }
            if (ScanIndex == -1)
            {
                return;
            }

            var rectScan = Translate(Boxes[ScanIndex]);
            spriteBatch.Draw(ItemSelect, rectScan, Scale, ScanColor * transitionAlpha);

        }

        public override void DrawSelected(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            if (ScanIndex == -1)
            {
                return;
            }

            var rect = Translate(Boxes[ScanIndex]);
            DrawSelected(spriteBatch, rect, transitionAlpha, gameTime);
        }

        public override void DrawSelected(SpriteBatch spriteBatch, float transitionAlpha)
        {

        }

        public override Rectangle GetOffset(Point mousePosition)
        {
            if(ScanIndex == -1)
            {
                return Rectangle.Empty;
            }

            var rect = Translate(Boxes[ScanIndex]);
            // Subtracting the image origin again undoes the Translate, so the result is the slot's
            // image-relative position minus the mouse position.
            rect.X -= (mousePosition.X + textureRectangle.X);
            rect.Y -= (mousePosition.Y + textureRectangle.Y);
            return rect;
        }

        private Rectangle Translate(Rectangle rectangle)
        {
            rectangle.Offset(textureRectangle.X, textureRectangle.Y);
            return rectangle;
        }

        protected override Vector2 Offset(Rectangle rect)
        {
            rect.Offset(textureRectangle.X, textureRectangle.Y);
            return new Vector2(rect.X, rect.Y);
        }

        private Gear GetItem(Rectangle rectangle)
        {
            var item = gearInfoProperty.FirstOrDefault(g => g.Bounds == rectangle);
            return item == null ? null : GetItem(item.Type);
        }

        private Gear GetItem(GearType gearType)
        {
            return Player.GetEquipedItem(gearType);
        }

        public override BaseItem Select()
        {
            if (ScanIndex < 0) return null;
            var type = gearInfoProperty[ScanIndex].Type;
            var item = GetItem(type);
            // While a slot is pending, selecting its own item cancels the pending state and
            // anything else plays the reject sound; either way no item is returned.
            if (addScanIndex != -1)
            {
                if (SelectedItem == item)
                {
                    addScanIndex = -1;
                    SelectedItem = null;
                }
                else
                {
                    InventoryScreen.PlayRejectSound();
                }
                return null;
            }
            if (SelectedItem == null)
            {
                SelectedItem = item;
            }


            // An empty slot becomes pending only if an item was already held as SelectedItem.
            if (item != null || SelectedItem != null)
            {
                addScanIndex = ScanIndex;
            }

            return item;
        }

        public override void ResetSelection(BaseItem item)
        {
            addScanIndex = -1;
            SelectedItem = item;
        }

        public override bool CanAdd(BaseItem item)
        {
            if (item == null)
            {
                return false;
            }
            var gear = item as Gear;
            if (addScanIndex != -1 && gear != null)
            {
                // With the cursor on a slot, it must be the pending slot; with the cursor off the
                // panel, only the type check applies.
                if(ScanIndex != -1 && addScanIndex != ScanIndex)
                {
                    return false;
                }
                if (SelectedType == gear.Type)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        private GearType SelectedType
        {
            get
            {
                // NotGear is returned when nothing is pending, so Add's type check fails.
                if (addScanIndex == -1)
                {
                    return GearType.NotGear;
                }
                return gearInfoProperty[addScanIndex].Type;
            }
        }

        public override void Add(BaseItem item)
        {
            if (item == null)
            {
                return;
            }
            var gear = item as Gear;
            // Gear is equipped only when it matches the pending slot's type; anything else is
            // ignored and the pending state stays.
            if (gear != null && gear.Type == SelectedType)
            {
                Player.Equip(gear, false);
                // The gear slots hold the worn tank and battery, so they take the new one.
                Player.PersonalStore.Setup();
                if(gear.Type == GearType.Backpack)
                {
                    // A backpack swap is also reported to the owning inventory screen.
                    inventoryScreen.UpdateBackpack(item as Backpack);
                }
                addScanIndex = -1;
                SelectedItem = null;
            }
        }

        public override bool Move(Direction direction, out Rectangle rect)
        {
            // Requires a slot under the cursor: with ScanIndex at -1 this indexes outside the
            // table.
            var info = gearInfoProperty[ScanIndex];

            switch (direction)
            {
                case Direction.Up:
                    ScanIndex = info.Up;
                    break;
                case Direction.Down:
                    ScanIndex = info.Down;
                    break;
                case Direction.Left:
                    ScanIndex = info.Left;
                    break;
                case Direction.Right:
                    ScanIndex = info.Right;
                    break;
            }

            rect = new Rectangle();
            // When the move leaves the panel, rect carries the screen rectangle of the slot just
            // left and false is returned.
            if (ScanIndex == -1)
            {
                rect = Translate(info.Bounds);
            }
            // Clears MouseMove, since this move came from a direction input.
            this.MouseMove = false;
            return !(ScanIndex == -1);
        }

        public override BaseItem CurrentScan
        {
            get
            {
                // Reports the equipped gear in the slot under the cursor, or null when the cursor
                // is off the panel.
                return ScanIndex == -1 ? null : GetItem(Boxes[ScanIndex]);
            }
        }

        public override BaseItem Remove()
        {
            // Worn gear is only swapped through Add; this panel never hands an item out through
            // Remove.
            return null;
        }
    }
}
