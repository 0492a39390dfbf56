/*
 * Extends the base dialog so that only a window of MaxEntries menu entries, starting at
 * ScrollIndex, is laid out, updated and drawn. Up and down arrows appear when the list is longer
 * than the window. Initialize makes ScrollBounds absolute and places the arrows. DrawScroll then
 * sets the arrow hit rectangles that HandleInput tests on later input, so clicks register only
 * once the arrows have been drawn. MoveUp and MoveDown either scroll the view alone or, with
 * SelectionScroll, move the selection and keep it inside the window. A MaxEntries of zero disables
 * the window and shows every entry.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user
    /// can move up and down to select an entry, or cancel to back
    /// out of the screen
    /// </summary>
    public class ScrollDialog : BaseDialog
    {
        /// <summary>
        /// The text displayed for the Cancel button
        /// </summary>
        public const string CancelButton = "Cancel";
        /// <summary>
        /// Lowest entry index the selection may rest on; see the setter below.
        /// </summary>
        private int minSelection;
        private Texture2D up;
        private Texture2D down;
        private Vector2 upPosition;
        private Vector2 downPosition;
        /// <summary>
        /// Optional list area, relative to Bounds until Initialize offsets it. When it is null,
        /// InnerBounds is used.
        /// </summary>
        private Rectangle? scrollBounds;
        /// <summary>
        /// Arrow hit rectangles, kept empty whenever the arrows are hidden so that clicks miss
        /// them.
        /// </summary>
        private Rectangle upRect;
        private Rectangle downRect;
        /// <summary>
        /// Window size in entries; zero means no scrolling.
        /// </summary>
        private int maxEntries;
        /// <summary>
        /// Index of the first visible entry.
        /// </summary>
        private int scrollIndex;
        private bool selectionScroll;

        protected Texture2D Up
        {
            get { return up; }
            set { up = value; }
        }

        protected Texture2D Down
        {
            get { return down; }
            set { down = value; }
        }

        protected Vector2 UpPosition
        {
            get { return upPosition; }
            set { upPosition = value; }
        }

        protected Vector2 DownPosition
        {
            get { return downPosition; }
            set { downPosition = value; }
        }

        protected Rectangle? ScrollBounds
        {
            get { return scrollBounds; }
            set { scrollBounds = value; }
        }

        protected Rectangle UpRect
        {
            get { return upRect; }
            set { upRect = value; }
        }

        protected Rectangle DownRect
        {
            get { return downRect; }
            set { downRect = value; }
        }

        protected int MaxEntries
        {
            get { return maxEntries; }
            set { maxEntries = value; }
        }

        protected int ScrollIndex
        {
            get { return scrollIndex; }
            private set { scrollIndex = value; }
        }

        protected bool SelectionScroll
        {
            get { return selectionScroll; }
            set { selectionScroll = value; }
        }

        protected int MinSelection
        {
            get { return minSelection; }
            set
            {
                // Pushes the selection down until it reaches the new minimum. The loop stops if
                // base.MoveDown leaves the index at the value it had before the loop, for example
                // when it cannot move.
                minSelection = value;
                int lastIndex = MenuIndex;
                while (MenuIndex < minSelection)
                {
                    base.MoveDown();
                    if (lastIndex == MenuIndex)
                        return;
                }
            }
        }

        /// <summary>
        /// Creates a scrolling dialog box
        /// </summary>
        /// <param name="title">The title of the dialog box</param>
        public ScrollDialog(string title) : base(title) { }

        protected override void Initialize()
        {
            base.Initialize();
            if (ScrollBounds != null)
            {
                Rectangle scrollBounds = ScrollBounds.Value;
                // Makes ScrollBounds absolute before SetScrollArrows reads it.
                scrollBounds.Offset(new Point(Bounds.Left, Bounds.Top));
                ScrollBounds = scrollBounds;
            }

            // Clears the hit rectangles until DrawScroll computes them.
            UpRect = DownRect = Rectangle.Empty;
            
            SetScrollArrows();
        }

        /// <summary>
        /// Sets the draw locations for the scrolling arrows
        /// </summary>
        protected virtual void SetScrollArrows()
        {
            Up = LookAndFeel.UpArrow;
            Down = LookAndFeel.DownArrow;
            Rectangle inner = ScrollBounds ?? InnerBounds;
            // The arrows sit at the right edge of the list area. The up arrow is 5 scaled pixels
            // below the top. The down arrow's top is (Height - 5) scaled pixels above the bottom;
            // for example, Bottom 300, Height 16 and Scale 1 put it at 289.
            UpPosition = new Vector2(inner.Right - Up.Width * Scale, inner.Y + 5 * Scale);
            DownPosition = new Vector2(inner.Right - Down.Width * Scale, inner.Bottom - (Down.Height-5) * Scale);
        }

        /// <summary>
        /// Gets the width of the scroll arrow array
        /// </summary>
        protected float ScrollWidth
        {
            get
            {
                Rectangle r = (ScrollBounds) ?? InnerBounds;
                // Width left for entries beside the arrow column: the area width minus the
                // unscaled up-arrow width and a 5 pixel gap.
                return r.Width - Up.Width - 5;
            }
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting or cancelling the menu.
        /// </summary>
        /// <param name="gameTime">Timing data for XNA framework.</param>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            base.HandleInput(gameTime, input);

            Vector2 mousePos = input.GetMousePosition();
            bool mouseClicked = input.IsMouseButtonLeftClicked();

            // Clicking up scrolls back one entry, or from the top wraps to the last full window;
            // for example, 10 entries with MaxEntries 4 gives ScrollIndex 6.
            if (UpRect.Contains(mousePos))
            {
                if (mouseClicked)
                {
                    if (ScrollIndex > 0)
                        ScrollIndex--;
                    else
                        ScrollIndex = System.Math.Max(MenuEntries.Count - MaxEntries, 0);
                }
            }
            // Clicking down scrolls forward one entry while entries remain below the window;
            // otherwise it wraps to the top.
            if (DownRect.Contains(mousePos))
            {
                if (mouseClicked)
                {
                    if (ScrollIndex + MaxEntries < MenuEntries.Count)
                        ScrollIndex++;
                    else
                        ScrollIndex = 0;
                }
            }
            // Re-lays out the visible entries so a changed ScrollIndex takes effect at once.
            UpdateMenu(gameTime);
        }

        protected override bool MoveUp()
        {
            // Without a window, the base selection move applies unchanged.
            if (MaxEntries == 0)
                return base.MoveUp();
            bool ret = false;
            if (SelectionScroll)
            {
                // The selection moves while it is above the minimum, or always when the minimum is
                // zero. At a nonzero minimum, control falls through to scroll the view only.
                if ((MenuIndex > MinSelection) || (MinSelection == 0))
                {
                    base.MoveUp();
                    // Keeps the selection visible. If it is now above the window, the window
                    // starts at it; if it is now on the last entry, the window jumps to the last
                    // full page.
                    if (MenuIndex < ScrollIndex)
                        ScrollIndex = MenuIndex;
                    else if (MenuIndex == MenuEntries.Count - 1)
                        ScrollIndex = System.Math.Max(MenuEntries.Count - MaxEntries, 0);
                    return true;
                }
            }

            // View-only scroll, which returns false once the top is reached.
            if (ScrollIndex > 0)
            {
                ScrollIndex--;
                ret = true;
            }

            return ret;
        }

        protected override bool MoveDown()
        {
            if (MaxEntries == 0)
                return base.MoveDown();
            bool ret = false;
            if (SelectionScroll)
            {
                // The return value is ignored. Afterwards, a selection on entry 0 resets the
                // window. A step just past the bottom shifts the window by one: ScrollIndex 2,
                // MaxEntries 4 and a selection now on 6 give ScrollIndex 3.
                base.MoveDown();
                if (MenuIndex == 0)
                    ScrollIndex = 0;
                else if (ScrollIndex + MaxEntries == MenuIndex)
                    ScrollIndex = ScrollIndex + 1;
                return true;
            }

            // View-only scroll, allowed while entries remain below the window.
            if (ScrollIndex + MaxEntries < MenuEntries.Count)
            {
                ScrollIndex++;
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Gets the last entry to draw
        /// </summary>
        protected int LastEntry
        {
            get
            {
                // Exclusive end of the visible range; for example, 10 entries, ScrollIndex 8 and
                // MaxEntries 4 give min(10, 12) = 10.
                if (MaxEntries == 0)
                    return MenuEntries.Count;
                else
                    return System.Math.Min(MenuEntries.Count, ScrollIndex + MaxEntries);
            }
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            // The arrows are drawn after the base screen so they appear on top of it.
            base.DrawScreen(gameTime);
            DrawScroll();
        }

        /// <summary>
        /// Calculates the positioning of the menu entries
        /// </summary>
        /// <param name="gameTime">Timing data for XNA framework.</param>
        protected override void UpdateMenu(GameTime gameTime)
        {
            Rectangle inner = ScrollBounds ?? InnerBounds;

            // Visible entries are stacked downward from the top-left of the list area, each by its
            // own Height. Entries outside the window keep their old position and are not updated.
            Vector2 position = new Vector2(inner.X, inner.Y);
            for (int i = ScrollIndex; i < LastEntry; i++)
            {
                MenuEntry menuEntry = MenuEntries[i];
                menuEntry.Position = position;
                // Only the entry at MenuIndex is told it has focus.
                menuEntry.Update(this, (i == MenuIndex), gameTime);
                position.Y += menuEntry.Height;
            }
        }

        protected virtual void DrawScroll()
        {
            // The arrows appear only when a window exists and the entries overflow it.
            if (MaxEntries <= 0 || MenuEntries.Count <= MaxEntries)
            {
                UpRect = DownRect = Rectangle.Empty;
                return;
            }
            // The hit rectangles are rebuilt from the scaled arrow sizes on every draw, so they
            // match what is shown.
            UpRect = new Rectangle((int)UpPosition.X, (int)UpPosition.Y,
                    (int)(Up.Width * Scale),
                    (int)(Up.Height * Scale));
            DownRect = new Rectangle((int)DownPosition.X, (int)DownPosition.Y,
                    (int)(Down.Width * Scale),
                    (int)(Down.Height * Scale));
            SpriteBatch.Draw(Up, UpRect, Color.White * TransitionAlpha);
            SpriteBatch.Draw(Down, DownRect, Color.White * TransitionAlpha);
        }

        /// <summary>
        /// Draws the menu
        /// </summary>
        /// <param name="gameTime">Timing data for XNA framework.</param>
        protected override void DrawMenu(GameTime gameTime)
        {
            // Draws the same range that UpdateMenu positioned.
            for (int i = ScrollIndex; i < LastEntry; i++)
            {
                MenuEntry menuEntry = MenuEntries[i];
                menuEntry.Draw(this, gameTime);
            }
        }
    }
}
