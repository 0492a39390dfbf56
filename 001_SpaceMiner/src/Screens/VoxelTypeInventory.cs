using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.InventoryDisplay;

namespace SpaceMiner.Screens
{
    /// <summary>
    /// Picker over block types. It has no player, and Select moves no items.
    /// </summary>
    public class VoxelTypeInventory : InventoryBlock
    {
        #region Constructor
        private VoxelTypeInventory(IStorage storage, InventoryItems items)
            : base(null, storage, items)
        {
            
        }
        #endregion  

        #region Methods
        /// <summary>
        /// Creates an inventory block that stores voxel types.
        /// </summary>
        /// <param name="bounds">Bounds of inventory block.</param>
        /// <param name="items">Items to get textures from.</param>
        public static InventoryBlock CreateInventory(Rectangle bounds, InventoryItems items)
        {
            // Why go so complicated? Because this item is never stored in a container,
            // thus the name of the item must be accurate always -- this seemed like the
            // way to get around such a potential problem. 
            Player player = Player.PlayerOne;
            // Each distinct block type found across the containers appears once.
            IList<VoxelTypeItem> voxelItems = GetItems(player);
            // Fixed at 24 slots. ItemCount is this capacity, so the grid is sized for 24 cells
            // whatever the number of types.
            Storage storage = new Storage(string.Empty, 24);
            foreach (var item in voxelItems)
            {
                storage.Add(item);
            }

            // The constructor is private, so instances exist only here, already initialized.
            VoxelTypeInventory voxelTypes = new VoxelTypeInventory(storage, items);
            voxelTypes.Initialize(bounds);
            return voxelTypes;
        }

        /// <summary>
        /// Gets all VoxelTypeItems from the passed in inventories.
        /// </summary>
        /// <param name="player">Player to look for items in.</param>
        /// <returns>Returns a list of unique voxel type items.</returns>
        private static IList<VoxelTypeItem> GetItems(Player player)
        {
            // Get all containers
            List<Storage> containers = new List<Storage>(new[]{(Storage)player.PersonalStore });
            // The personal store comes first, so its types lead the list.
            containers.AddRange(player.GetExternalStorage(true).Select(a => a.Container));

            // Get all voxel types in each of the containers
            List<string> uniqueNames = new List<string>();
            foreach (Storage storage in containers)
            {                
                uniqueNames.AddRange(storage.Items.OfType<VoxelTypeItem>().Select(a => a.Name));
            }

            // Get unique names
            return uniqueNames.Distinct().Select(a => ItemFactory.GetItem(a) as VoxelTypeItem).ToList();
        }

        /// <summary>
        /// Voxel type select returns the current Scan from the shift.
        /// </summary>
        /// <returns>Returns the current scan.</returns>
        public override BaseItem Select()
        {
            // Returns the scanned item directly, never picking or swapping, so storage is
            // unchanged.
            return CurrentScan;
        }
        #endregion
    }
}
