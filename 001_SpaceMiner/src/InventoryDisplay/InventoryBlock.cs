using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Screens;

namespace SpaceMiner.InventoryDisplay
{
    /// <summary>
    /// A scrolling grid of slots over an IStorage. A first Select picks the scanned slot into
    /// SelectedIndex/SelectedItem. A later Select stacks or swaps it into the scanned slot, or
    /// cancels when the same item is chosen again.
    /// </summary>
    public class InventoryBlock : AbstractInventory
    {
        #region Fields
        /// <summary>
        /// Slot capacity of the storage, not the number of occupied slots; 0 when there is no
        /// storage.
        /// </summary>
        private int itemCount;
        
        /// <summary>
        /// The width and height of the inventory block, in pixels.
        /// </summary>
        private Vector2 itemBounds;

        /// <summary>
        /// The storage container that this inventory is based upon.
        /// </summary>
        private IStorage storage;

        /// <summary>
        /// Displayed in the upper left corner of the block.
        /// </summary>
        private string title;

        /// <summary>
        /// The index of the item that the player has selected, -1 if nothing is selected.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// The actual size of the inventory block, at 100% Scale.
        /// </summary>
        private Vector2 actualSize;

        /// <summary>
        /// The position of the upper left corner, in pixels.
        /// </summary>
        private Vector2 location;

        /// <summary>
        /// Used to get the item that has been set by another screen. This property is used when
        /// a new menu has requested an item.
        /// </summary>
        private int setSelection;
        #endregion

        #region Properties
        protected IStorage Storage
        {
            get
            {
                return storage;
            }
            private set
            {
                storage = value;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public override int ItemCount
        {
            get
            {
                return itemCount;
            }
        }

        protected int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            private set
            {
                selectedIndex = value;
            }
        }

        public override Rectangle Bounds
        {
            get
            {
                return base.Bounds;
            }
            set
            {
                base.Bounds = value;

                // Update location and item bounds
                Location = new Vector2(value.X, value.Y);
                // Keeps Location and itemBounds in step with Bounds. Initialize copies itemBounds
                // into ActualSize, the 100% reference that GetScale divides by.
                itemBounds = new Vector2(value.Width, value.Height);
            }
        }

        /// <summary>
        /// Gets the real size of the Inventory Block, at 100% scale.
        /// </summary>
        public Vector2 ActualSize
        {
            get
            {
                return actualSize;
            }
            protected set
            {
                actualSize = value;
            }
        }

        /// <summary>
        /// The position of the upper left corner.
        /// </summary>
        protected Vector2 Location
        {
            get
            {
                return location;
            }
            private set
            {
                location = value;
            }
        }

        /// <summary>
        /// Setting that the menu's grid uses to set the selection. Used to retrieve the item the player has
        /// selected.
        /// </summary>
        public int SetSelection
        {
            get
            {
                return setSelection;
            }
            private set
            {
                setSelection = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs a new instance of InventoryBlock.
        /// </summary>
        /// <param name="player">Player associated with the storage unit.</param>

        public InventoryBlock(Player player, IStorage storage, InventoryItems items) : base(player, items)
        {
            SetStorage(storage);
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Worked example: width 300, CellWidth 64 gives dx 4, and the 44 px left over split over 3
        /// gaps gives 14. A single column divides by 2 instead, so dx - 1 is never 0.
        /// </summary>
        public override void Initialize(Rectangle bounds)
        {
            // Determine number of columns
            int dx = bounds.Width/CellWidth;
            int remainingSpace = bounds.Width - dx * CellWidth;
            remainingSpace /= dx > 1 ? (dx - 1) : 2;

            // Determine number of rows
            int rows = (int) Math.Ceiling(ItemCount/(double) dx);
            int numRows = bounds.Height/(CellHeight + remainingSpace);
            // The last row needs no trailing gap, so one more row fits if a bare cell fits after
            // numRows gapped rows. Example: height 200, CellHeight 64, gap 14 gives 200 / 78 = 2,
            // and 2 * 78 + 64 = 220 > 200, so it stays 2.
            if (numRows*(CellHeight + remainingSpace) + CellHeight <= bounds.Height)
            {
                numRows++;
            }
            
            // Determine height
            numRows = Math.Min(rows, numRows);

            // Set bounds
            Bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, numRows*(remainingSpace + CellHeight) - remainingSpace);
            // Captured straight after Bounds is set. Later Bounds changes, such as during
            // transitions, then scale the items relative to this size.
            ActualSize = itemBounds;

            // Call base after bounds have been set
            Initialize(numRows, dx, remainingSpace, remainingSpace);
        }
        #endregion

        #region Update and Draw

        public override void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            // The title and scroll label are drawn only while the width equals ActualSize, so they
            // are hidden while the block is scaled during a transition. Items are always drawn.
            // Text sits one line above the block.
            Color color = Color.White*transitionAlpha;

            // Draw only if not transitioning
            if (Math.Abs(Bounds.Width - ActualSize.X) < 0.001)
            {
                // Draw Title in upper left corner
                int yPos = Bounds.Y - font.LineSpacing;

                if (!string.IsNullOrEmpty(Title))
                {
                    spriteBatch.DrawString(font, Title, new Vector2(Bounds.X + 5, yPos), Scale, GlobalHelpers.HudBlueColor * transitionAlpha);
                }

                // Draw scrolling, given there is scroll
                if (CanScroll)
                {
                    string scroll = ScrollTitle;
                    Vector2 size = font.MeasureString(scroll);
                    float xpos = Bounds.Right - size.X - 5;
                    spriteBatch.DrawString(font, scroll, new Vector2(xpos, yPos), Scale, color);
                }
            }

            DrawItems(spriteBatch, transitionAlpha, gameTime);
        }

        /// <summary>
        /// Draws the items and the selected item in the inventory block.
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch used to draw. Should already have batch begun.</param>
        /// <param name="transitionAlpha">Alpha of current transition.</param>
        /// <param name="gameTime">GameTime for present frame.</param>
        private void DrawItems(SpriteBatch spriteBatch, float transitionAlpha, GameTime gameTime)
        {
            Vector2 scale = GetScale();
            Color color = Color.White*transitionAlpha;
            
            // Draw selected at the end
            Rectangle? selected = null;
            // First visible storage index. Scrolled 2 rows in a 4-column grid, drawing starts at
            // item 8.
            int index = ScrollIndex*ScrollDx;
            int startIndex = index;
            foreach (Rectangle box in Boxes)
            {
                Rectangle realBounds = GetRectangle(box, scale);

                // Draw static background
                spriteBatch.Draw(ItemBackground, realBounds, Scale, color);

                // Draw selected item for moving
                if (index == SelectedIndex)
                {
                    // The picked slot shows only its background. Its item is not drawn here, and
                    // that background is drawn again after the loop.
                    selected = realBounds;
                }
                else
                {
                    // gameTime goes only to the cell under the scan (visible position equals
                    // ScanIndex); every other cell gets null.
                    DrawItem(spriteBatch, Storage.ItemAt(index), realBounds, transitionAlpha, index - startIndex == ScanIndex ? gameTime : null);
                }

                index++;
                // Stops when storage runs out, so boxes past the last slot in a partial row stay
                // empty.
                if (index == ItemCount)
                {
                    break;
                }
            }

            // Draw the selected bounds
            if (selected.HasValue)
            {
                spriteBatch.Draw(ItemBackground, selected.Value, Scale, color);
            }
        }

        /// <summary>
        /// Draws the scan on top of inventory when this is the active inventory. Only scans
        /// if the inventory block is not transitioning.
        /// </summary>
        /// <param name="spriteBatch">Current SpriteBatch used to draw.</param>
        /// <param name="transitionAlpha">Alpha of currently transitioning.</param>
        /// <param name="gameTime">Current game time.</param>
        public override void DrawSelected(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
        {
            if (ScanIndex != -1)
            {
                // ScanIndex counts visible boxes, not storage slots.
                Rectangle bounds = GetRectangle(Boxes[ScanIndex], GetScale());
                DrawSelected(spriteBatch, bounds, transitionAlpha, gameTime);
            }
        }

        /// <summary>
        /// Gets the bounds of the selector items to draw. Always draws a bounding line
        /// around the entire block.
        /// </summary>
        /// <param name="spriteBatch">Current SpriteBatch used to draw.</param>
        /// <param name="transitionAlpha">Alpha of currently transitioning.</param>
        public override void DrawSelected(SpriteBatch spriteBatch, float transitionAlpha)
        {
            if (CanScroll)
            {
                // Draw red bounding line
                Rectangle realBounds = Bounds;
                // Inflated by 2 so the 2 px line sits outside the cells. Only X and Y are
                // multiplied here; Scale is passed to DrawRect separately.
                realBounds.Inflate(2, 2);
                realBounds.X = (int) (realBounds.X*Scale);
                realBounds.Y = (int) (realBounds.Y*Scale);
                spriteBatch.DrawRect(realBounds, 2, Scale, Color.Red*0.3f*transitionAlpha);
            }
        }

        /// <summary>
        /// Gets the offset between the mouse position and the scan that has been
        /// passed in.
        /// </summary>
        /// <param name="mousePosition">Mouse position in screen.</param>
        /// <returns>Returns the rectange that is the offset between the scan and the mouse.</returns>
        public override Rectangle GetOffset(Point mousePosition)
        {
            // Needs ScanIndex to be set. Uses the unscaled box relative to the block, without
            // Location, minus the mouse position.
            Rectangle realBounds = Boxes[ScanIndex];
            realBounds.X = realBounds.X - mousePosition.X;
            realBounds.Y = realBounds.Y - mousePosition.Y;
            return realBounds;
        }

        /// <summary>
        /// Draws the current position the inventory is at, given an index into origial,
        /// unscrolled inventory.
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch used to draw.</param>
        /// <param name="index">Index of current item.</param>
        /// <param name="transitionAlpha">Alpha to draw with.</param>
        public void DrawCurrent(SpriteBatch spriteBatch, int index, float transitionAlpha)
        {
            // Converts a storage index into a visible box index. Items scrolled above the view
            // come out negative and are skipped.
            index -= ScrollOffset;
            if (index >= 0)
            {
                Vector2 scale = GetScale();
                Rectangle realBounds = GetRectangle(Boxes[index], scale);
                spriteBatch.Draw(ItemSelect, realBounds, Scale, GlobalHelpers.HudBlueColor*transitionAlpha);
            }
        }

        /// <summary>
        /// Gets the adjusted rectangle that has been scaled with the passed in scale
        /// and with a screen-based vector added to it.
        /// </summary>
        /// <param name="rectangle">Actual rectangle bounds.</param>
        /// <param name="scale">Scale of bounds.</param>
        /// <returns>Returns an adjusted rectangle.</returns>
        private Rectangle GetRectangle(Rectangle rectangle, Vector2 scale)
        {
            // Boxes are unscaled and block-relative. Only their coordinates and size are scaled;
            // Location is added unscaled.
            return new Rectangle((int) (Location.X + rectangle.X * scale.X),
                                 (int) (Location.Y + rectangle.Y * scale.Y),
                                 (int) (rectangle.Width * scale.X),
                                 (int) (rectangle.Height * scale.Y));
        }

        protected virtual Vector2 GetScale()
        {
            // 1,1 at full size. A block shrunk to half its initial width during a transition gives
            // an X scale of 0.5.
            return new Vector2(Bounds.Width/ActualSize.X, Bounds.Height/ActualSize.Y);
        }
        #endregion

        #region Inventory Functions

        private void ClearSelection()
        {
            selectedIndex = -1;
            SelectedItem = null;
        }

        /// <summary>
        /// Returns the item only when it is first picked. Cancelling, stacking and swapping all
        /// return null.
        /// </summary>
        public override BaseItem Select()
        {
            int selected = ScrollOffset + ScanIndex;
            BaseItem item = Storage.ItemAt(selected);
            // An empty slot with nothing held does nothing.
            if (item == null && SelectedItem == null)
            {
                return null;
            }

            // If the player has already selected an item
            if (SelectedIndex != -1)
            {
                // Are these the same?
                if (SelectedItem == item)
                {
                    // Undo selection
                    ClearSelection();
                    return null;
                }

                // Add the selected item to the current place
                BaseItem result = StackHelper.HandleJoin(item, SelectedItem);

                // Join successful
                if (result != null)
                {
                    // When the join uses up the whole picked stack, it is removed from its
                    // original slot. A remainder stays where it was.
                    if (result.Amount == 0)
                    {
                        Storage.Remove(Storage.ItemAt(SelectedIndex));
                    }
                }
                else
                {
                    // Swap items
                    BaseItem current = Storage.Add(item, SelectedIndex);
                    // The scanned item goes into the picked slot, and whatever Add hands back goes
                    // into the scanned slot.
                    Storage.Add(current, selected);                    
                }
                ClearSelection();
                return null;
            }

            // Nothing has been selected yet
            SelectedIndex = selected;
            SelectedItem = item;

            // Let the Ship Screen know that some item has been selected
            return item;
        }

        /// <summary>
        /// No slot stays picked, but the given item is kept as SelectedItem.
        /// </summary>
        public override void ResetSelection(BaseItem item)
        {
            selectedIndex = -1;
            SelectedItem = item;
        }

        public override bool CanAdd(BaseItem item)
        {
            return Storage.CanAdd(item);
        }

        public override void Add(BaseItem item)
        {
            // Items are placed only into the picked slot. With no pick, the item is not added.
            if (SelectedIndex == -1)
            {
                return;
            }

            // Add & set owner to the player this inventory is associated with
            Storage.Add(item, SelectedIndex);
            // A null item is stored as is; only a real item gets an owner.
            if (item != null)
            {
                item.SetOwner(Player);
            }

            ClearSelection();
        }

        /// <summary>
        /// Gets the current item being scanned by looking at the player's inventory.
        /// </summary>
        public override BaseItem CurrentScan
        {
            get
            {
                return Storage.ItemAt(ScrollOffset + ScanIndex);
            }
        }

        /// <summary>
        /// A picked slot takes precedence over the scanned slot. Non-droppable items stay put and
        /// null is returned.
        /// </summary>
        public override BaseItem Remove()
        {
            bool scanning = false;
            int curIndex = -1;
            if (selectedIndex != -1)
            {
                curIndex = selectedIndex;
            }
            else if (ScanIndex != -1)
            {
                scanning = true;
                curIndex = ScrollOffset + ScanIndex;
            }

            if (curIndex == -1)
            {
                return null;
            }

            // Get item and remove if droppable
            BaseItem item = Storage.ItemAt(curIndex);
            if (item != null && item.Droppable)
            {
                Storage.Remove(item);
                if (scanning)
                {
                    ClearSelection();    
                }

                return item;
            }
            return null;
        }

        public void SetStorage(IStorage storage)
        {
            this.storage = storage;
            // Capacity is read once here. Replacing the storage resets scan, pick and scroll.
            itemCount = storage != null ? storage.Size : 0;
            ScanIndex = -1;
            selectedIndex = -1;

            // Set the scroll indices
            SetScroll();
        }

        /// <summary>
        /// Points the scan at the first slot whose item has the same Name, scrolling until it is
        /// visible. SetSelection keeps the absolute storage index, and ScanIndex the visible one. A
        /// null item or no match selects slot 0.
        /// </summary>
        public void Set(BaseItem item)
        {
            ScanIndex = -1;
            SetSelection = -1;

            // Set the scroll indices
            SetScroll();

            // Nothing to select
            if (ItemCount == 0)
            {
                return;
            }

            // Scan through items to find the item
            if (item != null)
            {
                // Find item with same name
                int i;
                // The first match by name wins; later duplicates are ignored.
                for (i = 0; i < ItemCount; i++)
                {
                    BaseItem current = Storage.ItemAt(i);
                    if (current != null && current.Name == item.Name)
                    {
                        break;
                    }
                }

                // If item was not found
                if (i == ItemCount)
                {
                    // Set scan to the 0th position
                    this.ScanIndex = 0;
                    SetSelection = 0;
                    return;
                }

                // Set set selection to this item
                SetSelection = i;

                // Jump down and across until i is less than ScrollDx
                while (i >= ScrollDx)
                {
                    // Guards the loop against a zero or negative row width, which would never
                    // reduce i.
                    if (ScrollDx <= 0)
                    {
                        break;
                    }

                    // One row per scroll. With i = 9 and ScrollDx 4 it scrolls twice and leaves
                    // ScanIndex 1.
                    Scroll(Direction.Down);
                    i -= ScrollDx;
                }

                ScanIndex = i;
            }
            else
            {
                // Set back to 0
                ScanIndex = 0;

                SetSelection = 0;
            }
        }

        /// <summary>
        /// Returns the item that the player has scanned and set. This property
        /// must be set through the 'Set' method.
        /// </summary>
        public BaseItem SetItem
        {
            get
            {
                return Storage.ItemAt(SetSelection);
            }
        }
        #endregion
    }
}
