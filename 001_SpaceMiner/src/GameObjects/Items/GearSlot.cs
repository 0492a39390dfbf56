/*
 * A Storage whose slot 0 holds the owner's equipped thruster pack and slot 1 the equipped power
 * pack, while later slots hold spare gear. Cached tank and battery lists are rebuilt from all
 * slots after each Add, Remove and RemoveAll. Breathing, thrust and power draw use the active
 * slot. When it fails, the fullest spare is swapped in and equipped on the owner. Packing and
 * RemoveAll cover only spare slots, because Setup refills the first two from the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel.IO;
using Prilerel;
using Microsoft.Xna.Framework;

namespace SpaceMiner.GameObjects.Items
{
    public class GearSlot : Storage
    {
        private const int TankIndex = 0;
        private const int BatteryIndex = 1;
        private const int StartIndex = 2;

        /// <summary>
        /// Sums the Time of every cached tank, spares and the active one alike.
        /// </summary>
        public float TotalAir
        {
            get
            {
                float air = 0;
                foreach (Tank tank in this._tanks)
                    air += tank.Time;
                return air;
            }
        }

        private List<Tank> _tanks = new List<Tank>(10);
        public float TotalPower
        {
            get
            {
                float power = 0;
                foreach (Battery battery in this._batteries)
                    power += battery.PowerAmount;
                return power;
            }
        }

        private List<Battery> _batteries = new List<Battery>(10);

        public GearSlot(int slots) : base ("Gear Slots", slots) { }

        /// <summary>
        /// Setup runs after base.SetOwner, so slots 0 and 1 reflect the new owner.
        /// </summary>
        public override void SetOwner(Player player)
        {
            base.SetOwner(player);
            this.Setup();
        }

        /// <summary>
        /// With no owner, the two slots are cleared directly in the array. UpdateCount then
        /// recounts, but the cached lists are rebuilt only on the next Add, Remove or RemoveAll.
        /// </summary>
        internal void Setup()
        {
            if (this.Owner != null)
            {
                this.Add(this.Owner.GetEquipedItem(GearType.ThrusterPack), TankIndex);
                this.Add(this.Owner.GetEquipedItem(GearType.PowerPack), BatteryIndex);
            }
            else
            {
                this.StoreItems[TankIndex] = null;
                this.StoreItems[BatteryIndex] = null;
            }

            this.UpdateCount();
        }

        public override bool Add(BaseItem item)
        {
            bool added = base.Add(item);
            this.FixLists();
            return added;
        }
        public override BaseItem Add(BaseItem item, int index)
        {
            BaseItem retItem= base.Add(item, index);
            this.FixLists();
            return retItem;
        }
        public override bool Remove(BaseItem item)
        {
            bool removed = base.Remove(item);
            this.FixLists();
            return removed;
        }

        /// <summary>
        /// Builds fresh lists from every slot and replaces the fields, so a list obtained earlier
        /// from GetTanks or GetBatteries does not see later changes. An item that is a Tank is
        /// never also checked as a Battery.
        /// </summary>
        private void FixLists()
        {
            var batteryList = new List<Battery>(10);
            var tankList = new List<Tank>(10);

            foreach (var storeItem in StoreItems)
            {
                var tank = storeItem as Tank;
                if (tank != null)
                    tankList.Add(tank);
                else
                {
                    var battery = storeItem as Battery;
                    if (battery != null)
                        batteryList.Add(battery);
                }
            }

            this._batteries = batteryList;
            this._tanks = tankList;
        }

        public List<Battery> GetBatteries()
        {
            return this._batteries;
        }

        public List<Tank> GetTanks()
        {
            return this._tanks;
        }

        private bool SwitchTank()
        {
            var tanks = this.GetTanks();
            // Picks the tank with the highest Amount. OrderBy is stable, so on a tie the one
            // earliest in the cached list wins.
            var next = tanks.OrderBy(tank => -tank.Amount).First();

            var index = Array.IndexOf(this.StoreItems, next);

            //already actively in use
            if (index == TankIndex)
                return false;

            // Swap: the currently equipped pack goes into the slot the new tank left, and the new
            // tank is equipped and placed in slot 0.
            var replace = this.Owner.GetEquipedItem(GearType.ThrusterPack);
            this.Owner.Equip(next, false);
            this.StoreItems[TankIndex] = next;
            //replace with the current one
            this.StoreItems[index] = replace;

            return true;
        }

        private bool SwitchBattery()
        {
            var batteries = this.GetBatteries();
            // Ranks batteries by PercentPower, not by absolute PowerAmount.
            var next = batteries.OrderBy(battery => -battery.PercentPower).First();

            var index = Array.IndexOf(this.StoreItems, next);

            //already actively in use
            if (index == BatteryIndex)
                return false;

            var replace = this.Owner.GetEquipedItem(GearType.PowerPack);
            this.Owner.Equip(next, false);
            this.StoreItems[BatteryIndex] = next;
            //replace with the current one
            this.StoreItems[index] = replace;

            return true;
        }

        public bool Thrust(ref float hours)
        {
            // Thrust and breathing draw from the same tanks.
            return this.Breathe(ref hours);
        }

        public bool Breathe(ref float hours)
        {
            // No air in any tank means false. If slot 0 is empty while spares still hold air, true
            // is returned without using anything.
            if (this.TotalAir == 0)
                return false;

            //first check if current tank is not null
            var current = this.StoreItems[TankIndex] as Tank;
            if (current == null)
                return true;

            // The same hours variable goes to each tank in turn, so whatever Use leaves in it
            // carries over to the next tank.
            while (!current.Use(ref hours))
            {
                if (!this.SwitchTank())
                    return false;
                current = this.StoreItems[TankIndex] as Tank;
            }

            return true;
        }

        public bool UsePower(float power)
        {
            //first check if current battery is not null
            var current = this.StoreItems[BatteryIndex] as Battery;
            // Unlike Breathe, an empty battery slot returns false.
            if (current == null)
                return false;

            // Each retry asks the next battery for the full power amount again.
            while (!current.Discharge(power))
            {
                if (!this.SwitchBattery())
                    return false;
                current = this.StoreItems[BatteryIndex] as Battery;
            }

            return true;
        }

        public IEnumerable<BaseItem> GetStoredItems()
        {
            // ToList takes a snapshot, which lets RemoveAll clear the slots afterwards and still
            // return their items.
            return Items.Skip(StartIndex).ToList();
        }

        public override IEnumerable<BaseItem> RemoveAll()
        {
            var ret = this.GetStoredItems();
            for (int i = StartIndex; i < this.Size; i++)
                StoreItems[i] = null;
            this.FixLists();
            // Count is set to 2 whether or not the tank and battery slots are actually filled.
            this.Count = StartIndex;
            return ret;
        }

        public GearSlot() { }

        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            // Only spare slots are written; the tank and battery come back through Setup from the
            // owner.
            ItemFactory.PackItems(buffer, this.StoreItems, StartIndex);
        }

        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            // Reads one item per slot from index 2 to the end of this array, and each Add rebuilds
            // the cached lists.
            for (int i = StartIndex; i < this.StoreItems.Length; i++)
            {
                Add(ItemFactory.Unpack(buffer), i);
            }
        }
    }
}
