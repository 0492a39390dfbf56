/*
 * Adds stack-aware storage to StorageBase: merging on add, removal by name, per-name totals, type
 * queries and binary serialization. Slots in StoreItems can be null, so every query skips empty
 * entries. Stackable items first fill same-name stacks that still have room and only then take new
 * slots. Removal by name checks that the full amount is present before it touches any stack, and
 * it drains the smallest stacks first. Pack writes base state before the items, and UnPack reads
 * them back in that same order.
 */
using System.Collections.Generic;
using System.Linq;
using Prilerel.IO;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Items
{
    public class Storage : StorageBase
    {
        public Storage(string name, int slots) : base(name, slots) {
        }

        protected override BaseItem Clone() {
            return new Storage(Name, Size);
        }

        public override bool Add(BaseItem item) {
            if(item == null) return false;

            if(item.IsStackable()) {
                var noFull = from baseItem in StoreItems
                             where baseItem != null && (item.Name == baseItem.Name && baseItem.Amount < baseItem.MaxAmount)
                             select baseItem;

                // Any stops at the first stack whose Combine returns true, and the add then
                // succeeds. Otherwise the code below looks at whatever item.Amount is left.
                if(noFull.Any(baseItem => baseItem.Combine(item))) return true;

                //If still left over, then make new slot or overflow
                if(item.Amount > item.MaxAmount) {
                    // A leftover larger than MaxAmount is split and each part is added separately.
                    // All stops at the first part that fails, and the parts added before it stay
                    // stored. A leftover of exactly 0 counts as fully placed.
                    var items = item.Split();
                    return items.All(baseItem => base.Add(baseItem));
                } else if(item.Amount == 0) return true;
            }

            return base.Add(item);
        }

        public bool Remove(BaseItem item, bool specificItem) {
            // With specificItem false, the name-based override runs, and it still tries the exact
            // instance first. With true, only that exact instance can be removed.
            if(!specificItem) return Remove(item);
            return base.Remove(item);
        }

        public override bool Remove(BaseItem item) {
            // Removing the exact instance comes first, and the by-name fallback runs only when
            // that instance is not stored.
            if(base.Remove(item)) return true;

            if(item.IsStackable()) {
                var baseItems = from baseItem in StoreItems
                                where baseItem != null && baseItem.Name == item.Name
                                select baseItem;

                //Check to see if we have enough
                var items = baseItems.OrderBy(baseItem => baseItem.Amount);
                // Returns false without changing anything when all same-name stacks together hold
                // less than the requested amount.
                if(item.Amount > items.Sum(baseItem => baseItem.Amount)) return false;

                var toRemove = new List<BaseItem>();
                // Stacks are drained smallest first, and the value each stack's Remove returns is
                // written back as the amount still owed, which also changes the caller's item. For
                // example, with stacks of 3 and 10 and a request of 5, the 3-stack empties leaving
                // 2 owed, and the 10-stack then drops to 8.
                foreach(var baseItem in items) {
                    item.Amount = baseItem.Remove(item.Amount);
                    if(baseItem.Amount == 0) toRemove.Add(baseItem);
                    if(item.Amount == 0) break;
                }

                // Emptied stacks are removed only after the loop, because removing them while
                // enumerating a query over StoreItems would change the collection being
                // enumerated.
                foreach(var baseItem in toRemove) {
                    base.Remove(baseItem);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the storage's own owner and passes it on to every item in a non-empty slot.
        /// </summary>
        public override void SetOwner(Player player) {
            Owner = player;
            foreach(var item in StoreItems.Where(baseItem => baseItem != null)) {
                item.SetOwner(player);
            }
        }

        /// <summary>
        /// Get the total amount stored of an item type by its name; "Regolith" and "Basalt"
        /// match every item that ItemFactory classifies as such.
        /// </summary>
        /// <param name="name">The name of the item type to search for.</param>
        /// <returns>The name and the total amount of the matching items.</returns>
        public virtual AvailableType GetAvailableTypes(string name) {
            List<BaseItem> items;
            switch(name) {
                case "Regolith":
                    items = (from baseItem in StoreItems
                             where baseItem != null && ItemFactory.IsRegolith(baseItem.Name)
                             select baseItem).ToList();
                    break;
                case "Basalt":
                    items = (from baseItem in StoreItems
                             where baseItem != null && ItemFactory.IsBasalt(baseItem.Name)
                             select baseItem).ToList();
                    break;
                default:
                    items = (from baseItem in StoreItems
                             where baseItem != null && baseItem.Name == name
                             select baseItem).ToList();
                    break;
            }
            // Summing an empty match list gives 0, so a name with no matches returns that name
            // with Amount 0.
            var amount = items.Sum(baseItem => baseItem.Amount);
            return new AvailableType {Name = name, Amount = amount};
        }

        /// <summary>
        /// Matches the exact runtime type only, so instances of subclasses are not returned. The
        /// result is a new list and is not affected by later changes to the slots.
        /// </summary>
        public virtual IEnumerable<BaseItem> GetType(System.Type type) {
            var items = new List<BaseItem>();
            items.AddRange(from baseItem in StoreItems
                           where baseItem != null && baseItem.GetType() == type
                           select baseItem);
            return items;
        }

        /// <summary>
        /// Removes all of the current items from the store and returns them.
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<BaseItem> RemoveAll() {
            var items = from baseItem in StoreItems
                        where baseItem != null
                        select baseItem;
            var copy = Items;
            Clear();
            return items;
        }

        #region Serializing

        public Storage() {
        }

        /// <summary>
        /// Base state is written before the items, and UnPack depends on this order.
        /// </summary>
        public override void Pack(DynamicCustomBinaryBuffer buffer) {
            base.Pack(buffer);
            PackItems(buffer);
        }

        public void PackItems(DynamicCustomBinaryBuffer buffer) {
            ItemFactory.PackItems(buffer, StoreItems);
        }

        public override void UnPack(DynamicCustomBinaryBuffer buffer) {
            base.UnPack(buffer);
            UnpackItems(buffer);
        }

        /// <summary>
        /// Empties every slot before filling from the buffer at the given offset, then calls
        /// UpdateCount so the count matches the loaded slots.
        /// </summary>
        public void UnpackItems(DynamicCustomBinaryBuffer buffer, int offset = 0) {
            Clear();
            ItemFactory.UnpackItems(buffer, StoreItems, offset);
            UpdateCount();
        }
        #endregion

    }
}
