/*
 * Gives players their starting gear and supplies, fetching each item from the item factory by
 * name. DefaultEquip swaps in the default backpack and any non-default standard gear and repairs
 * each slot. For players who had no backpack at all, it also adds supplies scaled by difficulty
 * and then the enhancement grants. PackageEquip instead hands out gear in tiers by player level.
 * Every grant goes through the five-argument Add. Enhancement codes live in static lists shared
 * for the life of the process, so EnableEnhancement must run before ApplyEnhancements for its
 * grants to appear.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects.Items;
using Prilerel;

namespace SpaceMiner.GameObjects
{
    public static class Equipinator2000
    {
        #region Lists
        /// <summary>
        /// Accepted enhancement codes. ApplyEnhancements matches the same literals in its switch,
        /// so a code added here also needs a case there to have any effect.
        /// </summary>
        private static readonly List<string> CodeList = new List<string> { "05281976", "08011970", "01262004" };
        /// <summary>
        /// Codes enabled so far, in activation order. Nothing here clears it, so every later
        /// ApplyEnhancements call repeats the grants of every enabled code.
        /// </summary>
        private static readonly List<string> ActivatedCodes = new List<string>();
        #endregion

        #region Main Functions

        /// <summary>
        /// Order matters here. The backpack is settled first so the old pack can be stored inside
        /// the new one. Standard gear is equipped next, and only then is the backpack set up and
        /// equipped.
        /// </summary>
        public static void DefaultEquip(Player player)
        {
            var backpack = player.GetEquipedItem(GearType.Backpack) as Backpack;

            // Captured before any swap because it decides whether the extras are granted. A player
            // who had any backpack, even one that gets replaced, receives none.
            bool noBackpack = backpack == null;
            if (noBackpack || backpack.Name != "DayTrek II")
            {
                backpack = DefaultItems.DefaultBackpack;
                // SetBackpack returns the pack that was worn before, and that pack is kept by
                // adding it to the new default backpack.
                BaseItem oldPack = player.SetBackpack(backpack);
                if (oldPack != null) backpack.Add(oldPack);
            }

            EquipStandard(player);
            backpack.Setup();
            backpack.Equip(true);

            if (!noBackpack)
                return;

            #region Sweet extras for those whom don't have the backpack

            // Setup Difficulty tiles
            var mode = PlayerOptions.Mode;
            // Any mode string other than the two matched below keeps 2. For example, Easy gives 3
            // of each medical item and Hard gives 1.
            var amt = 2; // Normal
            switch (mode)
            {
                case "Easy":
                    amt = 3;
                    break;
                case "Hard":
                    amt = 1;
                    break;
            }

            // MED
            Add(player, "Nanotech Rad", amt);
            Add(player, "Nanotech Med", amt);

            // BLASTER
            Add(player, "SRS Service Pistol");

            // PASSTHROUGH - keep last
            ApplyEnhancements(player);
            #endregion
        }

        /// <summary>
        /// Copies the level from the player data onto the player before choosing a loadout. Network
        /// games get one fixed set whatever the level.
        /// </summary>
        public static void PackageEquip(Player player, IPlayerMod playerData)
        {
            int level = player.PlayerLevel = playerData.PlayerLevel;
            if (GameManager.Game.IsXNANetwork)
            {
                EquipOldMP(player, level);
            }
            else
            {
                EquipOld(player, level);
            }
        }

        private static void EquipOldMP(Player player, int level)
        {
            Add(player, "Phoenix Helm");
            Add(player, "Dark Rise");
            Add(player, "Air Gordan");
            Add(player, "Outlander OpPack");
            Add(player, "Bigboy");
            Add(player, "Celrite+");
            Add(player, "LittleMan 7");
            Add(player, "F13j Assault Rifle");
        }

        /// <summary>
        /// Grants add up by tier, each threshold adding to those below it. For example, level 3
        /// gives the basic gear set with the darker chest variant, the materials (with the two
        /// 50-bar stacks packed into the container) and the rifle. A level of 0 or below grants
        /// nothing.
        /// </summary>
        private static void EquipOld(Player player, int level)
        {
            Containment sc = null;
            // The container exists only from level 3 up. Below that sc stays null, and items
            // passed with it go straight to the inventory.
            if (level > 2)
            {
                sc = ItemFactory.GetItem("StoreRite") as Containment;
                sc.PlaceImmediately = true;
            }

            if (level > 0)
            {
                // Above level 5 the first gear set is swapped whole for the alternate pieces. At
                // or below 5, the chest piece still depends on whether the level exceeds 2.
                var rev = level > 5;
                var dark = level > 2 ? "Dark Rise" : "Prospector Mk. II";

                Add(player, rev ? "Dok Zaius" : "Phoenix Helm");
                Add(player, rev ? "Oblivion" : dark);
                Add(player, rev ? "Gravity Boots" : "Air Gordan");
                Add(player, rev ? "SkyStrider Darkside" : "Outlander OpPack");
                Add(player, "Bigboy");
                Add(player, "Celrite+");
                Add(player, "LittleMan 7");
            }

            if (level > 1)
            {
                Add(player, "Stasis Containment Unit", 2, false);
                Add(player, "Amdentium", 2, false);

                Add(player, "Copper Bar", 50, sc);
                Add(player, "Aluminum Bar", 50, sc);
                Add(player, "Endurium Bar", 7);
                Add(player, "Gold Bar", 7);
                Add(player, "Diamond", 7);
            }

            if (level > 2) 
            {
                Add(player, "F13j Assault Rifle");
            }

            if (level > 3)
            {
                // Level 4 gives 100 of each building piece; level 5 and up give 1000.
                var amt = level > 4 ? 1000 : 100;
                Add(player, "Wall Panel", amt, sc);
                Add(player, "Grated Floor", amt, sc);
                Add(player, "Lit Wall Panel", amt, sc);
                Add(player, "Clear Glass", amt, sc);
            }

            if (level > 4)
            {
                Add(player, "Stack Storage", 2, false);
            }

            // The container is placed in the inventory last, after it has been filled, and never
            // on the hotbar.
            if (sc != null)
            {
                player.AddToInventory(sc, false, false);
            }
        }

        #endregion

        #region Helpers

        public static void EquipStandard(Player player)
        {
            EquipGear(player, GearType.Tank);
            EquipGear(player, GearType.Helmet);
            EquipGear(player, GearType.EVA);
            EquipGear(player, GearType.Battery);
            EquipGear(player, GearType.Pick);
            EquipGear(player, GearType.Boots);
        }
        
        /// <summary>
        /// Equips the default item for the slot unless the slot already holds the item whose name
        /// is checked. Suits and boots use trial variants in a trial game. The slot is then read
        /// again so that whatever is now equipped, kept or replaced, gets repaired.
        /// </summary>
        private static void EquipGear(Player player, GearType gearType)
        {
            var eq = player.GetEquipedItem(gearType);
            bool trial = GlobalHelpers.IsTrial;
            switch (gearType)
            {
                case GearType.Helmet:
                    if (eq == null || eq.Name != "MineXL Helmet")
                    {
                        player.Equip(DefaultItems.DefaultHelmet, true);
                    }
                    break;
                case GearType.EVA:
                    if (eq == null || eq.Name != "Emergency VacSuit")
                    {
                        player.Equip(trial ? DefaultItems.TrialSuit : DefaultItems.DefaultSuit, true);
                    }
                    break;
                case GearType.Boots:
                    if (eq == null || eq.Name != "Thickgrip Boots")
                    {
                        player.Equip(trial ? DefaultItems.TrialBoots : DefaultItems.DefaultBoots, true);
                    }
                    break;
                case GearType.Tank:
                    if (eq == null || eq.Name != "o24u Tank")
                    {
                        var tank = DefaultItems.DefaultTank;
                        // Only a newly equipped default tank is filled; a kept tank is repaired
                        // below but not refilled.
                        tank.Fill();
                        player.Equip(tank, true);
                    }
                    break;
                case GearType.Pick:
                    if (eq == null || eq.Name != "Rezinator xJ5")
                    {
                        player.Equip(DefaultItems.DefaulPick, true);
                    }
                    break;
                case GearType.Battery:
                    if (eq == null || eq.Name != "ExtreMax MultiBattery")
                    {
                        player.Equip(DefaultItems.DefaultBattery, true);
                    }
                    break;
            }
            eq = player.GetEquipedItem(gearType);
            eq.Repair();
            
        }

        private static void Add(Player player, string itemName)
        {
            Add(player, itemName, 1);
        }

        /// <summary>
        /// The shorter overloads default hotbar to true and containment to null, so the item goes
        /// to the inventory with hotbar placement allowed.
        /// </summary>
        private static void Add(Player player, string itemName, int amount)
        {
            Add(player, itemName, amount, true, null);
        }

        public static void Add(Player player, string itemName, int amount, bool hotbar)
        {
            Add(player, itemName, amount, hotbar, null);
        }

        private static void Add(Player player, string itemName, int amount, Containment containment)
        {
            Add(player, itemName, amount, true, containment);
        }

        /// <summary>
        /// A stackable item becomes a single stack of the requested amount, while a non-stackable
        /// one is cloned once per unit. For example, 50 of a stackable bar yields one item with
        /// Amount 50. Two of a non-stackable unit yield two clones, and the factory instance itself
        /// is never placed.
        /// </summary>
        public static void Add(Player player, string itemName, int amount, bool hotbar, Containment containment)
        {
            BaseItem item = ItemFactory.GetItem(itemName);
            if (item != null)
            {
                if (item.CanStack)
                {
                    item.Amount = amount;
                    amount = 1;
                }

                while (amount-- > 0)
                {
                    BaseItem newItem = item.CanStack ? item : item.CloneItem();
                    // When a containment is given, the hotbar flag has no effect.
                    if (containment != null)
                    {
                        containment.Add(newItem);   // this most likely won't work with CategoryItems.. but we'll cross that bridge when we get to it
                    }
                    else
                    {
                        player.AddToInventory(newItem, hotbar, true);
                    }
                }
            }
            else
            {
                // An unknown name adds nothing, and the message is printed only while a debugger
                // is attached.
                if (System.Diagnostics.Debugger.IsAttached) Console.WriteLine(String.Format("{0} doesn't exist", itemName));
            }
        }

        /// <summary>
        /// Fetches a battery by name and adds it to the inventory. With bAddFront set, it first
        /// discharges the battery by its power minus one. A name that does not resolve to a Battery
        /// adds nothing.
        /// </summary>
        private static void AddBattery(Player player, string battery, bool bAddFront)
        {
            var b = ItemFactory.GetItem(battery) as Battery;
            if (b == null) return;

            if (bAddFront)
            {
                b.Discharge(b.Power - 1);
            }
            player.AddToInventory(b);
        }

        #endregion

        #region Passthrough

        /// <summary>
        /// Adds a code to the ActivatedCodes list
        /// </summary>
        /// <param name="code"></param>
        public static bool EnableEnhancement(string code)
        {
            // Returns true only for a listed code that is not yet enabled. Unknown or repeated
            // codes return false and change nothing.
            var ret = false;
            // Only if the code has never been activated before
            if (!CodeList.Contains(code) || ActivatedCodes.Contains(code)) return false;

            ActivatedCodes.Add(code);
            ret = true;
            return ret;
        }

        /// <summary>
        /// This method is better left here, because it's such a mess
        /// </summary>
        /// <param name="player"></param>
        public static void ApplyEnhancements(Player player)
        {
            // Runs every enabled code in activation order. The first code grants a starter kit,
            // the second turns on the global hostile display, and the third grants a large gear
            // and building kit.
            foreach (var code in ActivatedCodes)
            {
                switch (code)
                {
                    case "05281976":
                        HappyDays(player);
                        break;
                    case "08011970":
                        GameplayScreen.ShowHostiles = true;
                        break;
                    case "01262004":
                        DunderMifflin(player);
                        break;
                }
            }
        }

        private static void HappyDays(Player player)
        {
            Add(player, "F13j Assault Rifle");
            Add(player, "Stasis Containment Unit", 5, false);
            Add(player, "StoreRite", 10, false);
            Add(player, "Centriforge 4D Fabricator");
        }

        private static void DunderMifflin(Player player)
        {
            Add(player, "SkyStrider Darkside");
            Add(player, "Centriforge 4D Fabricator");
            Add(player, "Nanotech Rad", 50);
            Add(player, "StoreRite", 5);

            /* Gear */
            Add(player, "Oblivion");
            Add(player, "Parhelion HazardSuit");

            /* Supplies */
            Add(player, "High Endurium Ore", 100);

            /* Sight */
            Add(player, "Truesight Specs");

            /* Auto Defense */
            Add(player, "F13j Assault Rifle");

            /* Structures */
            Add(player, "Massive Door Frame", 100);
            Add(player, "Door Panel", 100);
            Add(player, "Signal Switch", 100);

            /* Sensory */
            Add(player, "DataEnergy Relay 5x");
            Add(player, "MultiMode Repeater");
            Add(player, "Sync Source Relay");

            /* Maintenance */
            Add(player, "Condenser", 100);
            Add(player, "Duct", 100);
            Add(player, "Vent", 100);
        }

        #endregion
    }
}
