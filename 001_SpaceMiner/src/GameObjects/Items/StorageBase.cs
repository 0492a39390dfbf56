using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SpaceMiner.GameObjects.Items
{
    /// <summary>
    /// Gear holding a fixed number of item slots; an empty slot is null. Add(item) takes the first
    /// empty slot, Add(item, index) puts the item in that slot and hands back what was there.
    /// Equipped, a storage is the player's backpack.
    /// </summary>
    public abstract class StorageBase : Gear, IStorage
    {
        private const string SlotsAttribute = "Slots";
        private const string SlotAttribute = "Slot";

        protected StorageBase()
        {
        }

        protected StorageBase(string name, int slots)
            : base(name, GearType.Storage)
        {
            StoreItems = new BaseItem[slots];
        }

        /// <summary>
        /// The slots, in order. Clear replaces the array rather than emptying it.
        /// </summary>
        protected BaseItem[] StoreItems { get; set; }

        public int Size
        {
            get { return StoreItems.Length; }
        }

        /// <summary>
        /// Occupied slots, as UpdateCount last counted them.
        /// </summary>
        public int Count { get; protected set; }

        /// <summary>
        /// When set, only items it accepts can be added.
        /// </summary>
        public Func<BaseItem, bool> AddFilter { get; set; }

        /// <summary>
        /// Every slot in order, empty ones as null.
        /// </summary>
        public virtual IEnumerable<BaseItem> Items
        {
            get { return StoreItems; }
        }

        /// <summary>
        /// Null (an emptied slot) is always accepted.
        /// </summary>
        public bool CanAdd(BaseItem item)
        {
            return item == null || AddFilter == null || AddFilter(item);
        }

        /// <summary>
        /// False when the item is null, refused by AddFilter, or there is no empty slot.
        /// </summary>
        public virtual bool Add(BaseItem item)
        {
            if (item == null || !CanAdd(item))
                return false;

            int index = Array.IndexOf(StoreItems, null);
            if (index == -1)
                return false;

            StoreItems[index] = item;
            UpdateCount();
            return true;
        }

        public virtual BaseItem Add(BaseItem item, int index)
        {
            BaseItem oldItem = StoreItems[index];
            StoreItems[index] = item;
            UpdateCount();
            return oldItem;
        }

        /// <summary>
        /// Removes this exact instance.
        /// </summary>
        public virtual bool Remove(BaseItem item)
        {
            int index = IndexOf(item);
            if (item == null || index == -1)
                return false;

            StoreItems[index] = null;
            UpdateCount();
            return true;
        }

        /// <summary>
        /// Null for an index outside the slots, such as -1 for no selection.
        /// </summary>
        public BaseItem ItemAt(int index)
        {
            return index >= 0 && index < StoreItems.Length ? StoreItems[index] : null;
        }

        public int IndexOf(BaseItem item)
        {
            return Array.IndexOf(StoreItems, item);
        }

        /// <summary>
        /// The first item of that name, left in place; null when there is none.
        /// </summary>
        public BaseItem GetItem(string name)
        {
            return StoreItems.FirstOrDefault(item => item != null && item.Name == name);
        }

        /// <summary>
        /// Takes one of the named item out: one piece off a stack, or the whole item when it is the
        /// last. Null when there is none.
        /// </summary>
        public BaseItem GetFirst(string name)
        {
            BaseItem item = GetItem(name);
            if (item == null)
                return null;

            if (item.Amount > 1)
            {
                item.Amount--;
                BaseItem piece = item.CloneItem();
                piece.Amount = 1;
                return piece;
            }

            Remove(item);
            return item;
        }

        public void Clear()
        {
            StoreItems = new BaseItem[StoreItems.Length];
            Count = 0;
        }

        public void UpdateCount()
        {
            Count = StoreItems.Count(item => item != null);
        }

        #region Serializing

        /// <summary>
        /// The slot count, then each item with the slot it is in; empty slots are not written.
        /// </summary>
        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);
            element.Add(new XAttribute(SlotsAttribute, Size));
            for (int i = 0; i < StoreItems.Length; i++)
            {
                if (StoreItems[i] == null)
                    continue;
                XElement itemElement = StoreItems[i].Serialize();
                itemElement.Add(new XAttribute(SlotAttribute, i));
                element.Add(itemElement);
            }
            return element;
        }

        /// <summary>
        /// Reads every child element as an item; callers take out other children first. An item
        /// ItemFactory cannot create is left out.
        /// </summary>
        public override void Deserialize(XElement element)
        {
            base.Deserialize(element);
            StoreItems = new BaseItem[element.GetIntAttribute(SlotsAttribute, 0)];
            foreach (XElement itemElement in element.Elements())
            {
                BaseItem item = ItemFactory.Create(itemElement);
                int slot = itemElement.GetIntAttribute(SlotAttribute, -1);
                if (item != null && slot >= 0 && slot < StoreItems.Length)
                    StoreItems[slot] = item;
            }
            UpdateCount();
        }

        #endregion
    }
}
