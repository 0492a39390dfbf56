using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    /// <summary>
    /// A panel of the inventory screen: a grid of item boxes that the scan moves over, and that
    /// items are picked from and put into.
    /// </summary>
    public interface IInventory
    {
        bool Visible { get; }
        bool CanScanTo { get; }
        bool CanScroll { get; }
        Rectangle Bounds { get; }

        /// <summary>
        /// The item in the scanned box, or null.
        /// </summary>
        BaseItem CurrentScan { get; }

        void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime);
        void DrawSelected(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime);
        void DrawSelected(SpriteBatch spriteBatch, float transitionAlpha);

        /// <summary>
        /// Moves the scan; false when it leaves the panel, with rect the box it left from.
        /// </summary>
        bool Move(Direction direction, out Rectangle rect);

        /// <summary>
        /// Takes the scan in from rect, coming from another panel; false when it cannot enter.
        /// </summary>
        bool Reset(Rectangle rect, BaseItem item, Direction direction);

        void Scroll(Direction direction);
        bool CanSelect();

        /// <summary>
        /// Picks up the scanned item, or puts the held one down; returns the item picked up.
        /// </summary>
        BaseItem Select();

        void ResetSelection(BaseItem item);
        bool CanAdd(BaseItem item);
        void Add(BaseItem item);

        /// <summary>
        /// Takes the selected or scanned item out, for dropping; null when nothing comes out.
        /// </summary>
        BaseItem Remove();
    }
}
