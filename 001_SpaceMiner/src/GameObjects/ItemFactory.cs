/*
 * Builds one shared registry of every item prototype and hands out copies by name, by voxel type
 * or by numeric id. The static constructor registers each prototype through AddItem, which gives
 * it a sequential short id. Initialize must run next: it loads item properties and the item sheet,
 * and it fills the voxel-type-to-name map that GetName, GetDescription, GetBounds, GetOffset and
 * Create's fallback depend on. Items leave the game either as XML, which Create rebuilds by class
 * name, or as short ids in binary buffers through PackItems and UnpackItems. Both paths match an
 * item back to its prototype's id.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects.Actions;
using SpaceMiner.GameObjects.Items;
using Prilerel.IO;
using ZalbeTo;
using static Prilerel.GlobalHelpers;
using System.Xml.Linq;

#endregion

namespace SpaceMiner.GameObjects
{
    public static class ItemFactory
    {
        /// <summary>
        /// Passed to the Truesight Specs helmet in the same argument where the other helmets take a
        /// positive zoom such as 2, 4 or 8.
        /// </summary>
        public const int MineralScan = -1;
        public const int MineXLZoom = 2;
        public const int PhoenixZoom = 4;
        public const int DokZaiusZoom = 8;
        /// <summary>
        /// These three values go to BodyArmor in its last argument; several armors below reuse
        /// them, and others pass 1.0f directly.
        /// </summary>
        public const float EmergencyJetpack = 0f;
        public const float ProspectorJetpack = 0.75f;
        public const float WatchtowerJetpack = 1f;

        /// <summary>
        /// Prototypes keyed by display name. A repeated name replaces the earlier entry here, while
        /// the earlier id stays in dictionaryItemId.
        /// </summary>
        internal static Dictionary<string, BaseItem> dictionary;
        /// <summary>
        /// The same prototypes keyed by ItemId. Unpack uses it to turn a stored short back into an
        /// item.
        /// </summary>
        private static Dictionary<int, BaseItem> dictionaryItemId;
        /// <summary>
        /// Holds the last id handed out. AddItem pre-increments it, so ids start at 1 and 0 stays
        /// free to mean an empty slot in packed data.
        /// </summary>
        private static short curItemId = 0;
        /// <summary>
        /// Maps a VoxelType, cast to int, to the item name used for it. It stays empty until
        /// Initialize runs.
        /// </summary>
        private static readonly Dictionary<int, string> dictVoxelTypeName =
            new Dictionary<int, string>();
        /// <summary>
        /// Replaced wholesale by the "Items" content asset in Initialize. Until then every
        /// description, bounds and offset lookup falls back to its default.
        /// </summary>
        private static Dictionary<string, ItemProperty> dictProperties =
            new Dictionary<string, ItemProperty>();
        /// <summary>
        /// IsRegolith matches against this list. "Regolith" itself is not in it, so the alias name
        /// returns false.
        /// </summary>
        public static readonly List<string> RegolithList = new List<string>
                                    {
                                        "Red Regolith",
                                        "Yellow Regolith",
                                        "Surface Regolith",
                                        "Sand",
                                        "Brown Sand"
                                    };

        /// <summary>
        /// IsBasalt matches against this list. The plain "Basalt" item name is not included.
        /// </summary>
        public static readonly List<string> BasaltList = new List<string>
            {
                "Light Basalt",
                "Dark Basalt",
                "Common Basalt"
            };

        /// <summary>
        /// Bots that are supposed to end up in the inventory. Support original
        /// worlds that only had the bots in the workbench.
        /// </summary>
        public static readonly Queue<BotItem> InventoryBots = 
            new Queue<BotItem>();

        /// <summary>
        /// Initialize runs before the id is assigned, and the item goes into both lookups under
        /// that id. Ids stay positive only while fewer than 32767 items are added, because the
        /// counter is a short.
        /// </summary>
        private static void AddItem(BaseItem baseItem)
        {
            baseItem.Initialize();
            baseItem.ItemId = ++curItemId;
            dictionary[baseItem.Name] = baseItem;
            dictionaryItemId[baseItem.ItemId] = baseItem;
        }

        /// <summary>
        /// Runs once, before the first use of any static member. Ids come from the order of the
        /// AddItem calls below, and saved binary data stores those ids. Inserting, removing or
        /// reordering a call therefore shifts the ids of every later item and changes what old data
        /// unpacks to.
        /// </summary>
        static ItemFactory()
        {
            // 200 is only the starting capacity; more items can be added without limit here.
            dictionary = new Dictionary<string, BaseItem>(200);
            dictionaryItemId = new Dictionary<int, BaseItem>(200);

            #region Resources

            // Ice is the first call, so it gets id 1. Basalt follows with 2 and Light Basalt with
            // 3.
            AddItem(new VoxelStackItem("Ice", VoxelType.Ice));
            // GetItem redirects the name "Basalt" to "Common Basalt", so this prototype is
            // reachable only by id, by GetItems or by an XML name match in Create.
            AddItem(new GeneralItem("Basalt"));
            AddItem(new VoxelStackItem("Light Basalt", VoxelType.LightBasalt));
            AddItem(new VoxelStackItem("Common Basalt",
                VoxelType.CommonBasalt));
            AddItem(new VoxelStackItem("Dark Basalt", VoxelType.DarkBasalt));
            AddItem(new VoxelStackItem("Silicon", VoxelType.Silicon));
            AddItem(new VoxelStackItem("Iron Ore", VoxelType.IronOre));
            AddItem(new VoxelStackItem("Titanium Ore", VoxelType.TitaniumOre));
            AddItem(new VoxelStackItem("Gold Ore", VoxelType.GoldOre));
            AddItem(new VoxelStackItem("Copper Ore", VoxelType.CopperOre));
            AddItem(new VoxelStackItem("Aluminum Ore", VoxelType.AluminumOre));
            AddItem(new VoxelStackItem("Low Endurium Ore",
                VoxelType.LowEnduriumOre));
            AddItem(new VoxelStackItem("High Endurium Ore",
                VoxelType.HighEnduriumOre));
            AddItem(new VoxelStackItem("Red Crystal", VoxelType.RedCrystal));
            AddItem(new VoxelStackItem("Blue Crystal", VoxelType.BlueCrystal));
            AddItem(new VoxelStackItem("Green Crystal",
                VoxelType.GreenCrystal));
            AddItem(new VoxelStackItem("Yellow Crystal",
                VoxelType.YellowCrystal));
            AddItem(new VoxelStackItem("Magenta Crystal",
                VoxelType.MagentaCrystal));
            AddItem(new VoxelStackItem("White Crystal",
                VoxelType.WhiteCrystal));
            AddItem(new VoxelStackItem("Cyan Crystal", VoxelType.CyanCrystal));
            AddItem(new VoxelStackItem("Diamond", VoxelType.Diamond));
            AddItem(new VoxelStackItem("Concrete", VoxelType.Concrete));
            AddItem(new VoxelStackItem("Ferrocrete", VoxelType.Ferrocrete));
            AddItem(new VoxelStackItem("Titanocrete", VoxelType.Titaniumcrete));
            AddItem(new VoxelStackItem("Ceramic", VoxelType.Ceramic));
            AddItem(new VoxelStackItem("Clear Glass", VoxelType.ClearGlass));
            AddItem(new VoxelStackItem("Crash Foam", VoxelType.CrashFoam));
            AddItem(new VoxelStackItem("Cloudy Glass", VoxelType.CloudyGlass));
            AddItem(new VoxelStackItem("Xenotech Wall",
                VoxelType.XenotechWall));
            AddItem(new VoxelStackItem("Granite", VoxelType.Granite));
            AddItem(new VoxelStackItem("Grated Floor", VoxelType.GratedPanel));
            AddItem(new VoxelStackItem("Wall Panel", VoxelType.PanelWall));
            AddItem(new VoxelStackItem("Metal Panel", VoxelType.MetalPanel));
            AddItem(new VoxelStackItem("Lit Wall Panel",
                VoxelType.PanelWallLight));
            // Like "Basalt", GetItem never returns this entry by name: "Regolith" is redirected to
            // "Surface Regolith".
            AddItem(new GeneralItem("Regolith"));
            AddItem(new VoxelStackItem("Red Regolith", VoxelType.RedRegolith));
            AddItem(new VoxelStackItem("Yellow Regolith",
                VoxelType.YellowRegolith));
            AddItem(new VoxelStackItem("Surface Regolith",
                VoxelType.MixedRegolith));
            AddItem(new VoxelStackItem("Sand", VoxelType.Sand));
            AddItem(new VoxelStackItem("Brown Sand",
                VoxelType.BrownSand));
            AddItem(new VoxelStackItem("Conduit", VoxelType.Conduit));
            AddItem(new VoxelStackItem("Door Panel", VoxelType.DoorPanel));
            AddItem(new VoxelStackItem("Clear Glass", VoxelType.ClearGlass));
            AddItem(new VoxelStackItem("Structural Ferrocrete", VoxelType.StructuralFerrocrete));

            AddItem(new VoxelStackItem("Banded Wall", VoxelType.BandedWall));
            AddItem(new VoxelStackItem("Venator Eggs", VoxelType.VenatorEggs));
            AddItem(new VoxelStackItem("Nest Material", VoxelType.NestMaterial));

            AddItem(new VoxelStackItem("Sandstone", VoxelType.Sandstone));
            AddItem(new VoxelStackItem("Brown Sandstone", VoxelType.BrownSandstone));
            AddItem(new VoxelStackItem("Sandstone Striped", VoxelType.SandstoneStripes));
            AddItem(new VoxelStackItem("Brown Sandstone Striped", VoxelType.BrownSandstoneStripes));
            AddItem(new VoxelStackItem("Red Sandstone", VoxelType.SandstoneRed));
            AddItem(new VoxelStackItem("Yellow Sandstone", VoxelType.SandstoneLime));
            AddItem(new VoxelStackItem("Yellow Sandstone Striped", VoxelType.LimeStonestipes));
            AddItem(new VoxelStackItem("Red Sandstone Striped", VoxelType.SandstoneRedStripes));
            AddItem(new VoxelStackItem("Xenotech Surface", VoxelType.XenotechSurface));
            AddItem(new VoxelStackItem("Xenotech Light", VoxelType.XenotechLight));
            AddItem(new VoxelStackItem("Xenotech Glass", VoxelType.XenotechGlass));
            AddItem(new VoxelStackItem("Aluminum Cross Bars", VoxelType.AlluminumCrossBars));
            AddItem(new VoxelStackItem("Aluminum Facade", VoxelType.AlluminumFacade));
            AddItem(new VoxelStackItem("Ash", VoxelType.Ash));
            AddItem(new VoxelStackItem("Beveled Copper", VoxelType.BeveledDarkCopper));
            AddItem(new VoxelStackItem("Beveled Steel", VoxelType.BeveledDarkSteel));
            AddItem(new VoxelStackItem("Portal Light", VoxelType.PortalLight));
            AddItem(new VoxelStackItem("Wall Plating", VoxelType.WallPlating));
            AddItem(new VoxelStackItem("Fire Glazed Tile", VoxelType.FireGlazedTile));

            AddItem(new VoxelStackItem("Orange Crystal", VoxelType.OrangeCrystal));
            AddItem(new VoxelStackItem("Purple Crystal", VoxelType.PurpleCrystal));
            AddItem(new VoxelStackItem("Bloodstone", VoxelType.BloodStone));
            AddItem(new VoxelStackItem("MotherOfPearl", VoxelType.MotherOfPearl));
            AddItem(new VoxelStackItem("Fencing", VoxelType.Fencing));
            AddItem(new VoxelStackItem("PlasmaCage", VoxelType.PlasmaCage));
            AddItem(new VoxelStackItem("Grate", VoxelType.Grate));
            AddItem(new VoxelStackItem("Rough Hewn Granite", VoxelType.RoughHewnGranite));

            AddItem(new VoxelStackItem("Finished Granite", VoxelType.FinishedGranite));
            AddItem(new VoxelStackItem("Sandstone Blocks", VoxelType.SandstoneBlocks));
            AddItem(new VoxelStackItem("Sandstone Chunks", VoxelType.SandstoneChunks));
            AddItem(new VoxelStackItem("Brown Sandstone Blocks", VoxelType.BrownSandstoneBlocks));
            AddItem(new VoxelStackItem("Finished Brown Sandstone", VoxelType.FinishedBrownSandstone));
            AddItem(new VoxelStackItem("Yellow Sandstone Blocks", VoxelType.YellowSandstoneBlocks));
            AddItem(new VoxelStackItem("Red Sandstone Blocks", VoxelType.RedSandstoneBlocks));
            AddItem(new VoxelStackItem("Yellow Sandstone Chunks", VoxelType.YellowSandstoneChunks));
            AddItem(new VoxelStackItem("Red Sandstone Chunks", VoxelType.RedSandstoneChunks));

            // Light disks are registered in the resource block, so their ids fall between the
            // stone items and the bars.
            AddItem(new LightDisk("Red Light", LightColors.Red));
            AddItem(new LightDisk("Green Light", LightColors.Green));
            AddItem(new LightDisk("Blue Light", LightColors.Blue));
            AddItem(new LightDisk("Yellow Light", LightColors.Yellow));
            AddItem(new LightDisk("Cyan Light", LightColors.Cyan));
            AddItem(new LightDisk("Magenta Light", LightColors.Magenta));
            AddItem(new LightDisk("White Light", LightColors.White));

            // GetRandomBar looks up these six names with the dictionary indexer, so renaming one
            // here makes that method throw.
            AddItem(new GeneralItem("Steel Bar"));
            AddItem(new GeneralItem("Aluminum Bar"));
            AddItem(new GeneralItem("Gold Bar"));
            AddItem(new GeneralItem("Titanium Bar"));
            AddItem(new GeneralItem("Endurium Bar"));
            AddItem(new GeneralItem("Copper Bar"));

            #endregion
            #region Solar Panels

            AddItem(new SolarPanel("Class A Solar Array", 1600, 0.75f, 0.0f, 15, 1));
            AddItem(new SolarPanel("Atmosphere Direct", 3200, 0.8f, 0.0f, 30, 2));
            AddItem(new SolarPanel("ZOMG Converter", 4800, 0.9f, 0.0f, 60, 3));
            
            #endregion
            #region Core Systems

            AddItem(new GeneralItem("PPU"));
            AddItem(new GeneralItem("C3PU"));
            AddItem(new GeneralItem("GHOSTCore"));

            AddItem(new GeneralItem("65002b Capacitor"));
            AddItem(new GeneralItem("78003c Capacitor"));
            AddItem(new GeneralItem("MaxCap"));
            AddItem(new GeneralItem("FUB"));
            AddItem(new GeneralItem("OCP MX Circuit"));
            AddItem(new GeneralItem("X4 Board"));

            AddItem(new Helmet("MineXL Helmet", 10.0f, 0.9f, 2000,
                Helmet.HelmColor.MetalHallide, 12, MineXLZoom));
            AddItem(new Helmet("Phoenix Helm", 20.0f, 0.8f, 1000,
                Helmet.HelmColor.MetalHallide, 16, PhoenixZoom));
            AddItem(new Helmet("Dok Zaius", 30.0f, 0.6f, 200,
                Helmet.HelmColor.MetalHallide, 20, DokZaiusZoom));

            AddItem(new BodyArmor("Emergency VacSuit", 18.0f, 0.9f,
                EmergencyJetpack));
            AddItem(new BodyArmor("Prospector Mk. II", 36.0f, 0.75f,
                ProspectorJetpack));
            AddItem(new BodyArmor("Watchtower EnviroSuit-D", 52.0f, 0.5f,
                WatchtowerJetpack));

            AddItem(new Boots("Thickgrip Boots", 5.0f, 0.9f));
            AddItem(new Boots("Air Gordan", 15.0f, 0.7f));
            AddItem(new GravityBoots("Gravity Boots", 10.0f, 0.9f));

            AddItem(new Backpack("DayTrek II", 24, 4));
            AddItem(new Backpack("Outlander OpPack", 32, 5));
            AddItem(new Backpack("SkyStrider Darkside", 40, 6));

            AddItem(new Battery("ExtreMax MultiBattery", 250));
            AddItem(new Battery("Celrite+", 400));
            AddItem(new Battery("SpectreTech Power Pro", 600));

            // GravPad and the other parameterless constructors below set their own name; AddItem
            // keys them by whatever Name holds after construction.
            AddItem(new GravPad());

            // Both refill actions pass the same gas type and differ only in name, so each one gets
            // its own id.
            AddItem(new TankRefillAction("Regolith Oxygen Refill",
                SpaceMiner.GameObjects.Items.GasType.Oxygen));
            AddItem(new TankRefillAction("Ice Oxygen Refill",
                SpaceMiner.GameObjects.Items.GasType.Oxygen));
            AddItem(new BatteryRechargeAction("Copper-Zinc Recharge", 100.0f));
            AddItem(new BatteryRechargeAction("Nickel-Iron Recharge", 200.0f));

            AddItem(new Tank("o24u Tank", GasType.Oxygen, 6.0f, 0.0f));
            AddItem(new Tank("Bigboy", GasType.Oxygen, 12.0f, 0.0f));
            AddItem(new Tank("RJ-45", GasType.Oxygen, 24.0f, 0.0f));

            AddItem(new Containment("Stasis Containment Unit", 24, 1));
            AddItem(new Containment("Stack Storage", 48, 2));
            AddItem(new Containment("StoreRite", 72, 3));

            AddItem(new Relay("DataEnergy Relay 5x", 50, 1));
            AddItem(new Relay("MultiMode Repeater", 100, 2));
            AddItem(new Relay("Sync Source Relay", 200, 3));

            AddItem(new Centriforge());

            AddItem(new BasicMinerTool("Rezinator xJ5", GearType.All,
                6, 1));
            AddItem(new BasicMinerTool("LittleMan 7", GearType.All,
                12, 2));
            AddItem(new BasicMinerTool("Fatboy 9x", GearType.All,
                18, 3));

            AddItem(new Core("Singlex Processing Core",
                1, 1));
            AddItem(new Core("Amdentium",
                10, 2));
            AddItem(new Core("Threadless Process Array",
                100, 3));

            AddItem(new NanotechMed());
            AddItem(new NanotechRad());

            #endregion
            #region HazardStuff

            AddItem(new Switch("Signal Switch"));
            AddItem(new DoorFrame("Dual Panel Door Frame", 1));
            AddItem(new DoorFrame("Heavy Door Frame", 2));
            AddItem(new DoorFrame("Massive Door Frame", 3));
            AddItem(new Pistol("SRS Service Pistol", 10.0f));
            AddItem(new MachineGun("F13j Assault Rifle", 5.0f));

            AddItem(new BodyArmor("Dark Rise", 100.0f, 0.45f, 1.0f));
            AddItem(new BodyArmor("Oblivion", 75.0f, 0.35f, 1.0f));
            AddItem(new BodyArmor("Parhelion HazardSuit", 150.0f, 0.9f,
                ProspectorJetpack));
            AddItem(new Boots("SolAsylum HazardBoots", 75.0f, 0.9f));
            AddItem(new Helmet("Sundog HazardHood", 100.0f, 0.9f, 200,
                Helmet.HelmColor.MetalHallide, 20, 4));

            AddItem(new VoxelStackItem("Reinforced Glass",
                VoxelType.ReinforcedGlass));
            AddItem(new VoxelStackItem("Crate",
                VoxelType.Crate));
            AddItem(new VoxelStackItem("BioCrate",
                VoxelType.BioCrate));
            AddItem(new VoxelStackItem("GoldBars",
                VoxelType.GoldBars));
            AddItem(new VoxelStackItem("SilverBars",
                VoxelType.SilverBars));
            AddItem(new VoxelStackItem("CopperBars",
                VoxelType.CopperBars));
            AddItem(new VoxelStackItem("EnduriumBars",
                VoxelType.EnduriumBars));
            AddItem(new VoxelStackItem("AmmoCrate",
                VoxelType.AmmoCrate));
            AddItem(new VoxelStackItem("GravPanel",
                VoxelType.GravPanel));
            AddItem(new VoxelStackItem("Condenser",
                VoxelType.Condenser));
            AddItem(new VoxelStackItem("Duct",
                VoxelType.Duct));
            AddItem(new VoxelStackItem("Vent",
                VoxelType.Vent));

            // This is the item that uses MineralScan as its zoom argument instead of one of the
            // positive zoom constants.
            AddItem(new Helmet("Truesight Specs", 5.0f, 0.85f, 2000,
                SpaceMiner.GameObjects.Items.Helmet.HelmColor.MetalHallide,
                12, MineralScan));

            AddItem(new VoxelStackItem("Obsidian", VoxelType.Obsidian));
            AddItem(new VoxelStackItem("MagmaStone", VoxelType.MagmaStone));
            AddItem(new VoxelStackItem("MagmaMolten", VoxelType.MagmaMolten));
            AddItem(new VoxelStackItem("GlacialIce", VoxelType.GlacialIce));
            #endregion
        }

        /// <summary>
        /// Backing field for ItemSheet; it stays null until Initialize loads the texture.
        /// </summary>
        static Texture2D itemSheet;
        public static Texture2D ItemSheet
        {
            get { return itemSheet; }
            private set { itemSheet = value; } 
        }

        /// <summary>
        /// Must be called after content is available and before any lookup by voxel type. Before
        /// that call, GetName returns "Light Basalt" for every type, and Create cannot remap stack
        /// items by voxel type.
        /// </summary>
        public static void Initialize(ContentManager contentManager)
        {
            dictProperties = contentManager.Load<Dictionary<string,
                ItemProperty>>("Items");
            // When two properties share a voxel type, the one enumerated later wins the map entry.
            // Properties whose Type is None are skipped.
            foreach (string name in dictProperties.Keys)
            {
                VoxelType voxelType = dictProperties[name].Type;
                if (voxelType != VoxelType.None)
                    dictVoxelTypeName[(int) voxelType] = name;
            }
            // These assignments come after the loop, so they override whatever the loaded
            // properties mapped for these voxel types.
            dictVoxelTypeName[(int) VoxelType.SingleXCore] = "Singlex Processing Core";

            dictVoxelTypeName[(int)VoxelType.AtmosphereDirectSolarArray] = "Class A Solar Array";
            dictVoxelTypeName[(int) VoxelType.DatEnRelay5x] =
                "DataEnergy Relay 5x";
            dictVoxelTypeName[(int)VoxelType.StasisContainmentUnit] = "Stasis Containment Unit";

            // There is no plain regolith anymore, so just map it to already existing.
            dictVoxelTypeName[(int) VoxelType.Regolith] = "Surface Regolith";
            // Both the old and the mixed regolith types resolve to "Surface Regolith", so either
            // one creates that item through GetItem(VoxelType).
            dictVoxelTypeName[(int) VoxelType.MixedRegolith] = "Surface Regolith";

            // Loaded last, so ItemSheet is set only when the property load above did not throw.
            ItemSheet = contentManager.Load<Texture2D>("ItemSheet");
        }

        /// <summary>
        /// Rebuilds an item from XML and ties it to a registered prototype's id, so that PackItems
        /// can write it later. The result is null for null input, an unresolvable class, an
        /// unregistered remapped name or a bot.
        /// </summary>
        public static BaseItem Create(XElement element)
        {
            if (element == null)
                return null;

            // A missing ClassName yields an empty string, which leaves only the namespace prefix
            // to resolve.
            string className = XmlUtils.GetAttribute(element, "ClassName", string.Empty);
            // crazy hack to get this while constantly messing around with
            // class names.
            Type type =
                Type.GetType(string.Format("SpaceMiner.GameObjects.{0}",
                className)) ??
                Type.GetType(string.Format("SpaceMiner.GameObjects.Items.{0}",
                className));

            // Type.GetType returns null rather than throwing when no type is found in either
            // namespace, so an unknown class name simply produces no item.
            if (type == null)
                return null;

            // The resolved type needs a parameterless constructor. A type that is not a BaseItem
            // becomes null here and falls through to the final return null.
            BaseItem baseItem = Activator.CreateInstance(type) as BaseItem;

            if (baseItem != null)
            {
                // This is the same Initialize call AddItem makes on prototypes, and it runs before
                // the saved values from the element are applied.
                baseItem.Initialize();
                baseItem.Deserialize(element);

                // A name that still exists in the registry takes the prototype's id, so the item
                // packs under the same number that Unpack maps back to that prototype.
                if (dictionary.ContainsKey(baseItem.Name))
                {
                    baseItem.ItemId = dictionary[baseItem.Name].ItemId;
                }
                else if (baseItem is VoxelStackItem
                    && dictVoxelTypeName.ContainsKey((int) baseItem.VoxType))
                {
                    // Example: a saved stack whose name is no longer registered, but whose VoxType
                    // is MixedRegolith, is renamed "Surface Regolith" and takes that item's id.
                    baseItem.Name = dictVoxelTypeName[(int) baseItem.VoxType];
                    BaseItem result;
                    if (dictionary.TryGetValue(dictVoxelTypeName[(int)baseItem.VoxType],
                            out result))
                    {
                        baseItem.ItemId = result.ItemId;
                    }
                    else
                    {
                        // The voxel type mapped to a name, but no prototype carries that name, so
                        // the item is dropped.
                        return null;
                    }
                }
            }

            // The bot is queued for later handling and the caller gets null. To the caller this
            // looks the same as a failed load.
            if (baseItem is BotItem)
            {
                InventoryBots.Enqueue(baseItem as BotItem);
                return null;
            }

            return baseItem;
        }

        /// <summary>
        /// The returned object comes from the prototype's CloneItem, never the registered instance
        /// itself. A name that is unknown after aliasing returns null.
        /// </summary>
        public static BaseItem GetItem(string itemName)
        {
            switch (itemName)
            {
                case "Basalt":
                    itemName = "Common Basalt";
                    break;
                case "Regolith":
                    itemName = "Surface Regolith";
                    break;
            }

            // The lookup is case-sensitive and exact, so "red regolith" returns null.
            if (!dictionary.ContainsKey(itemName)) return null;
            return dictionary[itemName].CloneItem();
        }

        /// <summary>
        /// Amount is set only on a successful lookup, so an unknown name still returns null instead
        /// of throwing.
        /// </summary>
        public static BaseItem GetItem(string itemName, int amount)
        {
            BaseItem ret = GetItem(itemName);
            if (ret != null) ret.Amount = amount;
            return ret;
        }

        /// <summary>
        /// An unmapped type goes through GetName's "Light Basalt" fallback, so it yields a Light
        /// Basalt item rather than null. A mapped name with no prototype still yields null.
        /// </summary>
        public static BaseItem GetItem(VoxelType type)
        {
            return GetItem(GetName(type));
        }

        /// <summary>
        /// Matches the exact runtime type, so subclasses of the requested type are left out. The
        /// query runs lazily over the registered prototypes themselves, not over clones, so
        /// changing a yielded item changes the registry.
        /// </summary>
        public static IEnumerable<BaseItem> GetItems(Type type)
        {
            return dictionary.Values.Where(baseItem => 
                baseItem.GetType() == type);
        }

        /// <summary>
        /// Returns an empty string for unknown names and for every name before Initialize loads the
        /// properties.
        /// </summary>
        public static string GetDescription(string item)
        {
            ItemProperty ip;
            return dictProperties.TryGetValue(item, out ip) ? ip.Description :
                string.Empty;
        }

        /// <summary>
        /// This fallback also means GetItem(VoxelType) never returns null for a type missing from
        /// the map.
        /// </summary>
        public static string GetName(VoxelType voxelType)
        {
            string name;
            return dictVoxelTypeName.TryGetValue((int)voxelType, out name) 
                ? name : "Light Basalt";
        }

        /// <summary>
        /// Returned by GetBounds for any item without loaded properties, including every item
        /// before Initialize.
        /// </summary>
        private static readonly Rectangle Bounds36_36 =
            new Rectangle(0, 36, 54, 36);
        public static Rectangle GetBounds(string item)
        {
            ItemProperty ip;
            return dictProperties.TryGetValue(item, out ip) ? ip.Bounds :
                Bounds36_36;
        }

        /// <summary>
        /// Vector2.Zero is the offset for names without loaded properties.
        /// </summary>
        public static Vector2 GetOffset(string item)
        {
            ItemProperty ip;
            return dictProperties.TryGetValue(item, out ip)
                ? ip.Offset
                : Vector2.Zero;
        }

        /// <summary>
        /// Checks exact string equality against RegolithList.
        /// </summary>
        public static bool IsRegolith(string name)
        {
            return RegolithList.Contains(name);
        }

        /// <summary>
        /// Checks exact string equality against BasaltList.
        /// </summary>
        public static bool IsBasalt(string name)
        {
            return BasaltList.Contains(name);
        }

        /// <summary>
        /// Reads one entry written by PackItems. A leading 0 means an empty slot. An id with no
        /// registered prototype also returns null, and nothing past the id is read.
        /// </summary>
        public static BaseItem Unpack(DynamicCustomBinaryBuffer buffer)
        {
            short itemId = buffer.ReadShort();
            if (itemId == 0)
            {
                return null;
            }
            else
            {
                BaseItem result = null;

                if (dictionaryItemId.TryGetValue(itemId, out result))
                {
                    // The registry prototype is cloned before UnPack fills it, so the stored
                    // prototype is not the object being filled.
                    result = result.CloneItem();
                    result.UnPack(buffer);
                }
                return result;
            }
        }

        /// <summary>
        /// Writes one entry per slot from startIndex to the end of the array. Example: a 10-slot
        /// array with startIndex 4 writes 6 entries. UnpackItems must then read with the same
        /// startIndex into an array of the same length to stay aligned.
        /// </summary>
        public static void PackItems(DynamicCustomBinaryBuffer buffer, BaseItem[] items,
            int startIndex = 0)
        {
            for (int i = startIndex; i < items.Length; i++ )
            {
                BaseItem item = items[i];
                if (item == null)
                {
                    // An empty slot is written as a lone 0 short, which Unpack reads back as null.
                    buffer.Write((short) 0);
                }
                // Needs a unique id.
                else if (item.ItemId == 0)
                {
                    // An item with no registered id is written as empty too, so it unpacks as null
                    // rather than as a broken entry.
                    buffer.Write((short) 0);
                }
                else
                {
                    // Unpack reads a short id first, so the item's Pack output has to begin with
                    // its ItemId for the round trip to find the prototype again.
                    item.Pack(buffer);
                }
            }
        }
        /// <summary>
        /// Each slot from startIndex on is overwritten, including with null for empty or
        /// unrecognised entries. Slots before startIndex are left untouched.
        /// </summary>
        public static void UnpackItems(DynamicCustomBinaryBuffer buffer,
            BaseItem[] items, int startIndex)
        {
            for (int i = startIndex; i < items.Length; i++)
            {
                items[i] = Unpack(buffer);
            }
        }

        /// <summary>
        /// Get a random ingot/manufactured item as a stack of 50.
        /// </summary>
        /// <returns></returns>
        public static BaseItem GetRandomBar()
        {
            // Each of these names must match a bar registered in the static constructor, because
            // the indexer below throws on a missing key.
            string[] bars = { "Steel Bar", "Aluminum Bar", "Gold Bar",
                "Titanium Bar", "Endurium Bar", "Copper Bar" };
            // The bar is chosen by index from GlobalRandom, so each name in the array is one
            // possible result.
            int index = GlobalRandom.Next(bars.Length);
            BaseItem item = dictionary[bars[index]].CloneItem();
            // Amount is set on the clone, so the registered prototype keeps its own amount.
            item.Amount = 50;
            return item;
        }
    }
}
