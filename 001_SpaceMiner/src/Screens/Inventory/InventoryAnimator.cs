/*
 * Animates an inventory block between a collapsed rectangle and a target rectangle. It slides the
 * top-left corner horizontally at a constant speed and scales width and height by progress p.
 * Location starts at EndBounds and moves toward the start bounds, and p measures the fraction of
 * that horizontal distance covered: 0 at EndBounds, 1 at the start bounds. Expand grows the size
 * from zero to full, collapse shrinks it back, and each snaps to its final rectangle once p passes
 * its limit. A new animator begins already expanding.
 */
namespace SpaceMiner.Screens.Inventory
{
    using Microsoft.Xna.Framework;
    using SpaceMiner.InventoryDisplay;

    public class InventoryAnimator
    {
        private readonly Rectangle m_StartBounds;
        private Rectangle EndBounds;
        private readonly float TimeScale;
        private Point Location;
        private readonly float XDist;
        private bool m_Animating;
        private bool Expand;

        public InventoryBlock Inventory { get; private set; }
        
        public InventoryAnimator(InventoryBlock inventory, Rectangle bounds, int msSpeed)
        {
            this.Inventory = inventory;

            this.m_StartBounds = bounds;
            // The height comes from the inventory's actual content size, not from the given
            // rectangle.
            this.m_StartBounds.Height = (int)inventory.ActualSize.Y;

            this.EndBounds = inventory.Bounds;
            this.XDist = this.EndBounds.X - this.m_StartBounds.X;

            // Pixels per millisecond. Example: XDist 300 over 500 ms gives 0.6, so a 16 ms frame
            // moves 9.6, cut to 9 pixels.
            this.TimeScale = this.XDist / msSpeed;

            this.Location = this.EndBounds.Location;
            this.Expand = true;
            this.m_Animating = true;
        }

        public bool IsAnimating()
        {
            return this.m_Animating;
        }

        public void Animate(bool expand)
        {
            // A hidden block jumps straight to the final rectangle with no animation.
            if (!this.Inventory.Visible)
            {
                this.Inventory.Bounds = expand ? m_StartBounds : this.EndBounds;
                this.m_Animating = false;
            }
            else
            {
                this.Expand = expand;
                this.m_Animating = true;
            }
        }

        public void Update(GameTime gameTime)
        {
            // Visible is forced on each step, so a finished collapse keeps the block hidden only
            // until the next Update.
            this.Inventory.Visible = true;
            if (this.Expand)
            {
                this.UpdateExpand(gameTime);
            }
            else
            {
                this.UpdateCollapse(gameTime);
            }
        }

        private void UpdateExpand(GameTime gameTime)
        {
            int ms = gameTime.ElapsedGameTime.Milliseconds;
            float p = this.UpdateBounds(ms, false);
            Rectangle bounds = p < 1 ? new Rectangle(this.Location.X, this.Location.Y, (int)(this.m_StartBounds.Width * p), (int)(this.m_StartBounds.Height * p)) : this.m_StartBounds;
            this.Inventory.Bounds = bounds;

            if (p >= 1F)
            {
                this.m_Animating = false;
                this.Inventory.CanScanTo = true;
            }
        }

        private float UpdateBounds(int ms, bool collapse)
        {
            float xTick = this.TimeScale * ms;
            if (collapse) xTick = -xTick;
            // The step is cut to whole pixels each frame, so dropped fractions make the animation
            // take slightly longer than msSpeed.
            this.Location.X -= (int)xTick;

            // Location is not clamped, so p can go past 1 or below 0. The callers' comparisons
            // handle that by snapping to the final rectangle.
            float p = (this.EndBounds.X - this.Location.X) / this.XDist;
            // Y is interpolated linearly with the same p.
            this.Location.Y = (int)(this.EndBounds.Y + ((this.m_StartBounds.Y - this.EndBounds.Y) * p));

            return p;
        }

        private void UpdateCollapse(GameTime gameTime)
        {
            int ms = gameTime.ElapsedGameTime.Milliseconds;
            float p = this.UpdateBounds(ms, true);
            Rectangle bounds = p > 0F ? new Rectangle(this.Location.X, this.Location.Y, (int)(this.m_StartBounds.Width * p), (int)(this.m_StartBounds.Height * p)) : this.EndBounds;
            this.Inventory.Bounds = bounds;

            if (p <= 0F)
            {
                this.m_Animating = false;
                this.Inventory.Visible = false;
            }
        }
    }
}
