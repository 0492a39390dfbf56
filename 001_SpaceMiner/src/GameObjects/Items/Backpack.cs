/*
 * A backpack is a Storage that also owns a GearSlot holding tank, battery and spare gear. Air,
 * power, thrust and breathing calls all go straight to GearSlots. Items, GetType, RemoveAll and
 * GetAvailableTypes merge results from both containers. Serialization writes GearSlots as a child
 * XML element placed first, and in binary after the base content. CopyFrom moves another
 * backpack's contents into this one. SetOwner passes the owner down only while the backpack is the
 * player's equipped one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel.IO;
using System.Xml.Linq;
using Prilerel;
using Microsoft.Xna.Framework;
using ZalbeTo;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Items
{
    public class Backpack : Storage
    {
        private const string GearSlotsElement = "GearSlots";
        private GearSlot _gearSlots;
        public GearSlot GearSlots
        {
            get { return _gearSlots; }
            private set { _gearSlots = value; }
        }

        public Backpack(string name, int storageSlots, int gearSlots)
            : base(name, storageSlots)
        {
            this.GearSlots = new GearSlot(gearSlots);
        }

        /// <summary>
        /// Returns every item that could not be placed. Gear items go in first, then storage items,
        /// and rejects from both are collected.
        /// </summary>
        public IEnumerable<BaseItem> CopyFrom(Backpack backpack)
        {
            // Takes this backpack out of the source's storage first, so it is not carried over
            // into itself below.
            backpack.Remove(this);

            var gearItems = backpack.GearSlots.RemoveAll();
            // The source backpack's owner is taken over. Setup then fills the tank and battery
            // slots from that owner's equipped gear before the spare gear is added.
            this.GearSlots.SetOwner(backpack.Owner);
            this.GearSlots.Setup();
            // ToList forces the Where to run now, so the gear adds happen before the storage items
            // are processed.
            var excessItems = gearItems.Where(item => !this.GearSlots.Add(item)).ToList();

            var storeItems = backpack.RemoveAll();
            excessItems.AddRange(storeItems.Where(item => !this.Add(item)));

            // Leftovers that cannot be dropped are forced into the last slots. With Size 10 and
            // three such items, slots 7 to 9 are overwritten, and whatever Add(item, i) returns
            // for each slot is appended to the result. If there are more such items than Size,
            // index clamps to 0 and only the first Size of them are placed.
            var moveItems = excessItems.Where(item => item != null && !item.Droppable).ToList();
            var index = this.Size - moveItems.Count;
            index = index < 0 ? 0 : index;
            for (int i = index; i < this.Size; i++)
            {
                var moveItem = moveItems[i - index];
                var overflow = this.Add(moveItem, i);
                excessItems.Remove(moveItem);
                excessItems.Add(overflow);
            }

            return excessItems;
        }

        /// <summary>
        /// Storage items come first, then the gear slots' entries from index 2 on; the tank and
        /// battery slots are left out.
        /// </summary>
        public override IEnumerable<BaseItem> Items
        {
            get
            {
                var list = new List<BaseItem>(base.Items);
                list.AddRange(this.GearSlots.GetStoredItems());
                return list;
            }
        }

        public float TotalAir
        {
            get { return this.GearSlots.TotalAir; }
        }
        public bool Thrust(ref float hours)
        {
            return this.GearSlots.Thrust(ref hours);
        }
        public bool Breathe(ref float hours)
        {
            return this.GearSlots.Breathe(ref hours);
        }

        public float TotalPower
        {
            get { return this.GearSlots.TotalPower; }
        }

        public bool UsePower(float power)
        {
            return this.GearSlots.UsePower(power);
        }

        public List<Battery> GetBatteries()
        {
            return this.GearSlots.GetBatteries();
        }

        public List<Tank> GetTanks()
        {
            return this.GearSlots.GetTanks();
        }

        public override void SetOwner(Player player)
        {
            // If there is no current owner, the new player stands in as the old one. Owner is
            // always updated. Propagation to the contents is skipped when both are null, or when a
            // player is given and the backpack is not the old owner's equipped item of its Type.
            // Clearing the owner with null does propagate, which empties the tank and battery
            // slots through GearSlots.SetOwner.
            Player oldPlayer = this.Owner ?? player;
            this.Owner = player;

            if (oldPlayer == null
                || (player != null && oldPlayer.GetEquipedItem(this.Type) != this))
                return;

            base.SetOwner(player);

            if (this.GearSlots == null)
                return;

            this.GearSlots.SetOwner(player);
        }

        public bool HasSpace()
        {
            // Compares only this storage's array length with its Count; free gear slots are not
            // counted.
            return this.StoreItems.Length > this.Count;
        }

        protected override BaseItem Clone()
        {
            // Builds a new backpack with the same name and slot counts; no contents are carried
            // over here.
            return new Backpack(Name, Size, GearSlots.Size);
        }

        public override AvailableType GetAvailableTypes(string name)
        {
            AvailableType available = base.GetAvailableTypes(name);
            // The amount found in the gear slots is added to the amount found in main storage for
            // the same name.
            available.Amount += this.GearSlots.GetAvailableTypes(name).Amount;
            return available;
        }

        public void Setup()
        {
            this.GearSlots.Setup();
        }

        public override string GetInformation(bool withName)
        {
            return String.Format("{0}Slots: {1}\nAuxiliary Slots: {2}",
                        base.GetInformation(withName), this.Size, this.GearSlots.Size);
        }

        /// <summary>
        /// Gear slot matches come before storage matches, which is the opposite of the order used
        /// by Items.
        /// </summary>
        public override IEnumerable<BaseItem> GetType(Type type)
        {
            var list = new List<BaseItem>(this.GearSlots.GetType(type));
            list.AddRange(base.GetType(type));
            return list;
        }

        public override IEnumerable<BaseItem> RemoveAll()
        {
            // GearSlot.RemoveAll clears only index 2 on, so the tank and battery stay in place.
            var list = base.RemoveAll().ToList();
            list.AddRange(GearSlots.RemoveAll());
            return list;
        }

        /// <summary>
        /// Leaves GearSlots null until Deserialize assigns one from a GearSlots child element.
        /// </summary>
        public Backpack() { }

        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);

            // AddFirst puts the gear element ahead of the base content. Deserialize looks it up by
            // name.
            element.AddFirst(this.GearSlots.Serialize(GearSlotsElement));

            return element;
        }

        public override void Deserialize(XElement element)
        {
            // The gear element is detached from the passed element before base.Deserialize runs,
            // so base parsing never meets it. Note that this changes the caller's XElement.
            XElement gear = element.Element(GearSlotsElement);
            if (gear != null)
            {
                // The cast yields null if the factory builds something other than a GearSlot.
                this.GearSlots = ItemFactory.Create(gear) as GearSlot;
                gear.Remove();
            }
            base.Deserialize(element);
        }

        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            base.Pack(buffer);

            // Written after the base content, so UnPack must read the base content first, in the
            // same order.
            this.GearSlots.Pack(buffer);
        }

        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            base.UnPack(buffer);

            this.GearSlots.UnPack(buffer);
        }
    }
}
