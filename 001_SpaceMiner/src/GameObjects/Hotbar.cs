/*
 * Quick-select bar created with 8 slots, plus a separate bot storage. A single cursor runs through
 * the main slots and then the bot slots. Added items are routed by type, and whenever the item
 * under the cursor changes, ISwitchSelect items are switched off or on. XML output nests the bots
 * in a botData child, while Pack and UnPack cover only the main items.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SpaceMiner.GameObjects.Items;
using Prilerel.IO;

namespace SpaceMiner.GameObjects
{
    public class Hotbar : Storage
    {
        public Storage Bots;

        public Hotbar() : this(1) { }

        protected Hotbar(int botSlots) : base("Hotbar", 8) 
        {
            Bots = new Storage("bots", botSlots);
        }

        public int CurrentIndex { get; private set; }

        public bool HasBot { get { return Bots.Count > 0; } }

        /// <summary>
        /// With Size 8 and Bots.Count 1, HotbarSize is 9.
        /// </summary>
        protected int HotbarSize { get { return Size + Bots.Count; } }

        public void Next()
        {
            // Wraps past the end: with HotbarSize 9, moving on from 8 returns to 0.
            if (++CurrentIndex == HotbarSize)
                CurrentIndex = 0;
        }

        public void Previous()
        {
            // Wraps below zero to the last index, which lands on a bot slot whenever Bots.Count is
            // above 0.
            if (--CurrentIndex < 0)
                CurrentIndex = (HotbarSize - 1);
        }

        public BaseItem CurrentItem
        {
            get
            {
                // Indices at or past Size are shifted into the bot storage. For example, index 8
                // with Size 8 reads Bots slot 0.
                var index = CurrentIndex - Size;
                return index >= 0 ?  Bots.ItemAt(index) : ItemAt(CurrentIndex);
            }
        }

        public override void SetOwner(Player player)
        {
            base.SetOwner(player);

            SetStorageOwner(this, player);
            SetStorageOwner(Bots, player);
        }

        public SpaceMiner.GameObjects.Items.BotItem GetBot(Guid botId)
        {
            // Returns null when no bot has this DeployId.
            var result = Bots.Items.FirstOrDefault(e => (e as BotItem) != null && (e as BotItem).DeployId == botId);
            return (BotItem)result;
        }

        private void SetStorageOwner(Storage storage, Player player)
        {
            var count = storage.Size;
            for (int i = 0; i < count; i++)
            {
                var item = storage.ItemAt(i);
                if (item != null)
                    item.SetOwner(player);
            }
        }

        public override bool Add(BaseItem item)
        {
            // Bots skip the HotbarItem check. Any other item must be non-null and flagged
            // HotbarItem, otherwise false is returned without calling the base.
            if (item is BotItem)
                return Bots.Add(item);

            return (item != null && item.HotbarItem) && base.Add(item);
        }

        public void Update(BaseItem item)
        {
            if (IndexOf(item) == CurrentIndex)
                UpdateItemSwitch(item, true);
        }

        public override BaseItem Add(BaseItem item, int index)
        {
            // Only when the current slot is replaced is the displaced item switched off, followed
            // by switching the new one on.
            var oldItem = base.Add(item, index);
            if (index == CurrentIndex)
            {
                UpdateItemSwitch(oldItem, false);
                UpdateItemSwitch(item, true);
            }

            return oldItem;
        }

        public override bool Remove(BaseItem item)
        {
            // The index is read before base.Remove changes the slots.
            var index = IndexOf(item);

            var result = base.Remove(item);

            if (index == CurrentIndex)
                UpdateItemSwitch(item, false);

            return result;
        }

        private void UpdateItemSwitch(BaseItem baseItem, bool onOff)
        {
            var toggle = baseItem as ISwitchSelect;
            if (toggle != null)
                toggle.Switch(onOff);
        }

        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            ItemFactory.PackItems(buffer, StoreItems, 0);
        }

        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            UnpackItems(buffer, 0);
        }

        public override XElement Serialize(string elementName)
        {
            XElement el = base.Serialize(elementName);
            el.Add(Bots.Serialize("botData"));
            return el;
        }

        public override void Deserialize(XElement element)
        {
            XElement hotbarEl = element.Element("botData");
            // The bot child is detached from the passed element before the base reads it, and is
            // then handed to Bots. As a result, the caller's element loses this child.
            if (hotbarEl != null)
                hotbarEl.Remove();

            base.Deserialize(element);
            
            if (hotbarEl != null)
                Bots.Deserialize(hotbarEl);
        }
    }
}
