using SpaceMiner.GameObjects.Items;
using SpaceMiner.InventoryDisplay;

namespace SpaceMiner.Screens.Inventory
{
    /// <summary>
    /// The screen that shows external storage blocks and the player's backpack.
    /// </summary>
    public interface IExtStorageHandler
    {
        /// <summary>
        /// Opens (expand) or closes the block of a container.
        /// </summary>
        void HandleStorage(InventoryBlock inventory, bool expand);

        /// <summary>
        /// Shows a newly equipped backpack.
        /// </summary>
        void UpdateBackpack(Backpack backpack);
    }
}
