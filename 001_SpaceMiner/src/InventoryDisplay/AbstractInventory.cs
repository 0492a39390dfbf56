using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Screens;
using SpaceMiner;

namespace SpaceMiner.InventoryDisplay
{
    /// <summary>
    /// A paged grid. Boxes holds one page of Rows * Columns cells laid out relative to Bounds.
    /// ScanIndex is a box on that page, or -1 for none, and the item shown in a box is ScrollOffset
    /// + box index.
    /// </summary>
    public abstract class AbstractInventory : IInventory
    {
        // Passed from constructor
        protected readonly InventoryItems Items;
        
        public abstract int ItemCount { get; }
        public abstract void Initialize(Rectangle bounds);
        public abstract void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime);
        public abstract void DrawSelected(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime);
        public abstract void DrawSelected(SpriteBatch spriteBatch, float transitionAlpha);
        public abstract BaseItem CurrentScan { get; }
        public abstract BaseItem Select();
        public abstract bool CanAdd(BaseItem item);
        public abstract void Add(BaseItem item);
        public abstract Rectangle GetOffset(Point mousePosition);
        public abstract BaseItem Remove();


        private float scale = 1f;
        public float Scale
        {
            get { return scale; }
            // The setter also writes Items.Scale, so Items must be assigned before Scale is set.
            set { scale = value; Items.Scale = value; }
        }

        #region ItemBackgrounds
        /// <summary>
        /// Gets the Items Background
        /// </summary>
        protected Texture2D ItemBackground { get; private set; }

        /// <summary>
        /// Gets the Item Selection highlight
        /// </summary>
        protected Texture2D ItemSelect { get; private set; }

        protected int CellWidth
        {
            // The cell size comes from the selection texture and is 0 until one exists.
            get { return ItemSelect == null ? 0 : ItemSelect.Width; }
        }

        protected int CellHeight
        {
            get { return ItemSelect == null ? 0 : ItemSelect.Height; }
        }
        #endregion

        public void SetBackground(Texture2D background, Texture2D selection)
        {
            // Both textures are required; if either is null, the current pair is kept unchanged.
            if (background == null) return;
            if (selection == null) return;

            ItemBackground = background;
            ItemSelect = selection;
        }

        #region Rows & Columns
        /// <summary>
        /// Rows of items in the Hud (max count of boxes to display = Rows * Column)
        /// </summary>
        protected int Rows { get; private set; }

        /// <summary>
        /// Columns of items in the Hud (max count of boxes to display = Rows * Column)
        /// </summary>
        protected int Columns { get; private set; }
        #endregion

        #region Boxes & index/dx/offset values
        /// <summary>
        /// For positioning the item images relative to one another
        /// </summary>
        /// <remarks>
        /// It is easier to treat all Items as of uniform width and
        /// height and to position Boxes inside those boundaries.
        /// </remarks>
        public Rectangle[] Boxes { get; private set; }

        public int ScanIndex { get; set; }

        /// <summary>
        /// ScrollIndex: The current Page of the scroll
        /// </summary>
        protected int ScrollIndex { get; private set; }

        /// <summary>
        /// ScrollDx: Scrolling moves the window by a multiple of cells per page (minimally 1)
        /// </summary>
        protected int ScrollDx { get; private set; }

        /// <summary>
        /// ScrollOffset: Scroll Dx * ScrollIndex
        /// </summary>
        protected int ScrollOffset { get; private set; }
        #endregion

        /// <summary>
        /// This is true on the last page. When everything fits, scrollMax is 0, so it is never
        /// true.
        /// </summary>
        protected Boolean MaxScroll { get { return ((ScrollIndex + 1) == scrollMax); } }
        private int scrollMax = 0;
        public Boolean CanScroll { get { return scrollMax > 0; } }

        public bool Visible { get; set; }

        #region Bounds, Position
        public virtual Rectangle Bounds { get; set; }
        #endregion

        public BaseItem SelectedItem { get; set; }

        #region Color
        protected Color ScanColor { get; set; }
        #endregion
        public bool CanScanTo { get; set; }

        #region Scroll String
        protected string ScrollTitle { get; private set; }
        #endregion

        protected Player Player { get; private set; }

        public virtual void LoadContent(ContentManager content)
        {

        }

        protected AbstractInventory(Player player, InventoryItems items)
        {
            Player = player;
            ScanIndex = -1;
            Items = items;

            ItemBackground = StaticResources.ItemLightBackground;
            ItemSelect = StaticResources.ItemSelect;
            Visible = true;
            ScanColor = Color.Red;
            ScrollTitle = String.Empty;
            CanScanTo = true;
            // This must stay after Items is assigned, because the Scale setter writes Items.Scale.
            Scale = GlobalHelpers.GameScale;
        }

        #region Initialize Routine(s)

        /// <summary>
        /// Initializes the inventory at this size with no gaps
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        protected void Initialize(int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
            // Only one page of boxes is created, not one per item.
            Boxes = new Rectangle[Rows * Columns];
            ScanIndex = -1;
        }

        /// <summary>
        /// Initializes the inventory at this size with the given gaps
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        protected void Initialize(int rows, int columns, int hgap, int vgap)
        {
            Initialize(rows, columns);
            // SetScroll reads ItemCount, so the derived class must already report it here.
            SetScroll();

            Int32 x = 0;
            Int32 y = 0;

            // Rows wrap when x reaches Bounds.Width rather than after Columns boxes. For example,
            // cell 40, hgap 4 and width 100 place boxes at x 0, 44 and 88, then wrap, so Bounds
            // must be set first.
            for (int i = 0; i < Boxes.Length; i++)
            {
                ref Rectangle r = ref Boxes[i];

                // Actual
                r = new Rectangle(x, y, CellWidth, CellHeight);
                x += CellWidth + hgap;
                if (x >= Bounds.Width)
                {
                    x = 0;
                    y += CellHeight + vgap;
                }
            }
        }
        #endregion

        #region Initialize subroutines SetScroll & UpdateScrollTitle

        protected void SetScroll()
        {
            ScrollOffset = 0;
            ScrollIndex = 0;
            this.scrollMax = 0;
            ScrollDx = 0;
            // With no rows, scrolling stays off, and ScrollDx is never 0 in a division.
            if (Rows == 0) return;

            var displayCount = Rows * Columns;
            // Paging starts only when the items exceed one page. For example, 25 items on 3x4
            // pages give ScrollDx 12, scrollMax 3 and the title "(1/3)".
            if (ItemCount > displayCount)
            {
                ScrollDx = displayCount;
                this.scrollMax = (int)System.Math.Ceiling((float)ItemCount / ScrollDx);
                UpdateScrollTitle();
            }
        }

        private void UpdateScrollTitle()
        {
            ScrollTitle = String.Format("({0}/{1})", ScrollIndex + 1, scrollMax);
        }
        #endregion

        #region Draw Routines
        protected void DrawSelected(SpriteBatch spriteBatch, Rectangle scanBox, float transitionAlpha, GameTime gameTime)
        {
            var white = Color.White * transitionAlpha;
            // The highlight is drawn even when nothing is selected. With an item it is drawn again
            // on top, so the item does not hide it.
            spriteBatch.Draw(ItemSelect, scanBox, Scale, ScanColor * transitionAlpha);

            if (SelectedItem == null) return;

            spriteBatch.Draw(ItemBackground, scanBox, Scale, white);

            // While the mouse is setting the selection, only the background is drawn in the box.
            if (!MouseMove)
            {
                DrawItem(spriteBatch, SelectedItem, scanBox, transitionAlpha, gameTime);
                spriteBatch.Draw(ItemSelect, scanBox, Scale, ScanColor * transitionAlpha);
            }
        }
        #endregion

        #region Utilities
        protected void DrawItem(SpriteBatch spriteBatch, BaseItem item, Rectangle bounds, float transitionAlpha, GameTime gameTime)
        {
            Items.Draw(spriteBatch, item, bounds, transitionAlpha, true, 100f, gameTime);
        }

        public virtual bool CanSelect()
        {
            return true;
        }

        public virtual void ResetSelection(BaseItem item)
        {
        }
        #endregion

        #region Scan (No Selection)

        /// <summary>
        /// Resets the scan to the first item, or to -1 if there are no items
        /// </summary>
        public virtual void Reset()
        {
            // An empty inventory reports -1, meaning no box is scanned.
            ScanIndex = ItemCount > 0 ? 0 : (-1);
        }
        #endregion

        /// <summary>
        /// Gets whether the mouse is setting the Selected item
        /// </summary>
        protected bool MouseMove { get; set; }
        #region Reset/Move
        /// <summary>
        /// Initializes the Hud to look to the other window with item as its selected item
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="item"></param>
        /// <param name="direction"></param>
        public bool Reset(Rectangle rect, BaseItem item, Direction direction)
        {
            // Move
            if (rect == Rectangle.Empty)
            {
                // An empty rectangle means there is no position to match, so the scan starts at
                // the first box.
                ScanIndex = 0;
                return true;
            }

            SelectedItem = item;
            // The result is -1 only when there are no boxes, and the return value reports that
            // case.
            ScanIndex = (direction == Direction.Up || direction == Direction.Down) ? ScanVert(direction, rect) : ScanHor(direction, rect);
            return ScanIndex != -1;
        }

        public void ResetMouse(BaseItem item)
        {
            MouseMove = true;
            SelectedItem = item;
        }

        /// <summary>
        /// Finds the box closest to the given rectangle
        /// </summary>
        protected virtual int ScanHor(Direction direction, Rectangle rect)
        {
            return Find(rect);
        }

        /// <summary>
        /// Finds the box closest to the given rectangle
        /// </summary>
        protected virtual int ScanVert(Direction direction, Rectangle rect)
        {
            return Find(rect);
        }

        /// <summary>
        /// Returns the box whose screen top-left is nearest to rect's top-left, among boxes holding
        /// items on the current page. Box 0 is always a candidate, even when empty, and -1 is
        /// returned only when Boxes is empty.
        /// </summary>
        protected int Find(Rectangle rect)
        {
            if (Boxes.Length == 0) return -1;

            int sIndex = 0;
            Vector2 origin = new Vector2(rect.Left, rect.Top);
            float m = (origin - Offset(Boxes[0])).Length();

            for (int i = 1; i < Boxes.Length; i++)
            {
                // Stop at the end of the items
                if (ScrollOffset + i >= ItemCount)
                    break; 

                float k = (origin - Offset(Boxes[i])).Length();
                if (k < m)
                {
                    m = k;
                    sIndex = i;
                }
            }

            return sIndex;
        }

        protected virtual Vector2 Offset(Rectangle rect)
        {
            // Boxes are stored relative to Bounds, so this converts them to screen space.
            rect.Offset(Bounds.Location);
            return new Vector2(rect.X, rect.Y);
        }

        /// <summary>
        /// Moves the Scan/Selection within this inventory
        /// </summary>
        /// <param name="direction">Up, Down, Left, Right</param>
        /// <param name="rect">Returns the rectangle associated with the offset, if it can move outside this inventory</param>
        /// <returns>Returns true if move possible outside inventory</returns>
        public virtual bool Move(Direction direction, out Rectangle rect)
        {
            // Returns true when the scan moved inside the grid. False means it left the grid, and
            // rect then holds the box it left from, in screen coordinates.
            if (Boxes.Length == 0)
            {
                rect = Bounds;
                return false;
            }

            bool canMove;
            switch (direction)
            {
                case Direction.Up:
                    canMove = MoveUp(out rect);
                    break;

                case Direction.Down:
                    canMove = MoveDown(out rect);
                    break;

                case Direction.Left:
                    canMove = MoveLeft(out rect);
                    break;

                case Direction.Right:
                    canMove = MoveRight(out rect);
                    break;

                default:
                    canMove = false;
                    rect = default(Rectangle);
                    break;
            }

            // Shifting rect to screen space lets the caller pass it to Reset on another inventory.
            if (!canMove)
                rect.Offset(Bounds.Location);

            MouseMove = false;
            return canMove;
        }

        /// <summary>
        /// Moves the Scan/Selection position to, or outside, the window
        /// </summary>
        /// <param name="rectangle"></param>
        /// <returns>Returns true if move possible outside inventory</returns>
        private bool MoveUp(out Rectangle rectangle)
        {
            // This requires a valid ScanIndex, since at -1 the Boxes lookup throws. Moving up from
            // the top row leaves the grid.
            if (ScanIndex - Columns < 0)
            {
                rectangle = Boxes[ScanIndex];
                ScanIndex = -1;
                return false;
            }

            rectangle = Rectangle.Empty;
            ScanIndex -= Columns;
            return true;
        }

        /// <summary>
        /// Moves the Scan/Selection position to, or outside, the window
        /// </summary>
        /// <param name="rectangle"></param>
        /// <returns>Returns true if move possible outside inventory</returns>
        private bool MoveDown(out Rectangle rectangle)
        {
            // The move stays only if the target box exists on this page and holds an item. For
            // example, with 4 columns and 12 boxes, scan 9 gives r = 13 and leaves.
            int r = ScanIndex + Columns;
            int g = ScrollOffset + r;

            // new scan index stays within the window and within the inventory
            if (r < Boxes.Length && g < ItemCount)
            {
                rectangle = Rectangle.Empty;
                ScanIndex += Columns;
                return true;
            }

            rectangle = Boxes[ScanIndex];
            ScanIndex = (-1);
            return false;
        }

        /// <summary>
        /// Moves the Scan/Selection position to, or outside, the window
        /// </summary>
        /// <param name="rectangle"></param>
        /// <returns>Returns true if move possible outside inventory</returns>
        private bool MoveLeft(out Rectangle rectangle)
        {
            // Moving left from the first column leaves the grid.
            if (ScanIndex % Columns == 0)
            {
                rectangle = Boxes[ScanIndex];
                ScanIndex = -1;
                return false;
            }

            rectangle = Rectangle.Empty;
            ScanIndex -= 1;

            return true;
        }

        /// <summary>
        /// Moves the Scan/Selection position to, or outside, the window
        /// </summary>
        /// <param name="rectangle"></param>
        /// <returns>Returns true if move possible outside inventory</returns>
        private bool MoveRight(out Rectangle rectangle)
        {
            // The move stays only if the next box is in the same row and holds an item.
            int f = ScrollOffset + ScanIndex + 1;

            // new scan index stays within the window
            if ((ScanIndex + 1) % Columns != 0 && f < ItemCount)
            {
                rectangle = Rectangle.Empty;
                ScanIndex += 1;
                return true;
            }

            rectangle = Boxes[ScanIndex];
            ScanIndex = -1;
            return false;
        }
        #endregion

        #region Scroll
        /// <summary>
        /// Scrolls the inventory according to direction
        /// </summary>
        /// <param name="direction"></param>
        public void Scroll(Direction direction)
        {
            if (!CanScroll) return;

            switch (direction)
            {
                case Direction.Up:
                    if (ScrollIndex == 0)
                        return;

                    ScrollIndex -= 1;
                    break;

                case Direction.Down:
                    if (MaxScroll)
                        return;

                    ScrollIndex += 1;

                    // On the last page, the scan climbs by rows until it points at an existing
                    // item. If its column is empty, it falls back to box 0 after r. For example,
                    // 25 items, r = 24 and scan 5 step to 1, then -3, and end at 0. A scan of -1
                    // also ends at that box.
                    if (MaxScroll)
                    {
                        int r = ScrollIndex * ScrollDx;

                        while (r + ScanIndex >= ItemCount)
                            ScanIndex -= Columns;

                        if (ScanIndex < 0)
                            ScanIndex = ItemCount - r - 1;
                    }
                    break;

                default:
                    return;
            }

            // The offset must follow the new page, because every item lookup adds it to the box
            // index.
            ScrollOffset = (ScrollIndex * ScrollDx);
            UpdateScrollTitle();
        }
        #endregion

        /// <summary>
        /// Sets this inventory for selection and returns true
        /// Sets scanIndex = -1 unless it can find a box containing
        /// mousePoint
        /// </summary>
        /// <returns></returns>
        public bool Select(Point mousePoint)
        {
            ScanIndex = -1;
            // Boxes are compared without adding Bounds, so mousePoint must be relative to this
            // inventory.
            for (int i = 0; i < Boxes.Length; i++)
            {
                if (Boxes[i].Contains(mousePoint))
                {
                    // A box past the last item on the page matches but selects nothing, leaving
                    // the scan at -1.
                    if (ScrollOffset + i < ItemCount)
                    {
                        ScanIndex = i;
                        return true;
                    }

                    return false;
                }
            }

            return false;
        }

    }
}
