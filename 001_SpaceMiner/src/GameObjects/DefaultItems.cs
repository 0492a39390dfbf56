/*
 * Names the starting and trial equipment, and fetches each item from ItemFactory by that name,
 * casting it to the expected type. Each property does a new factory lookup every time it is read.
 * The `as` cast yields null when the lookup result is not of the expected type.
 */
using SpaceMiner.GameObjects.Items;
using Prilerel.IO;

namespace SpaceMiner.GameObjects
{
    public static class DefaultItems
    {
        /// <summary>
        /// These strings are the keys ItemFactory looks up, so they must match item names it knows.
        /// </summary>
        public const string Suit = "Emergency VacSuit";
        public const string Helmet = "MineXL Helmet";
        public const string Boots = "Thickgrip Boots";
        public const string Backpack = "DayTrek II";
        public const string Pick = "Rezinator xJ5";
        public const string Battery = "ExtreMax MultiBattery";
        public const string Tank = "o24u Tank";

        public static Backpack DefaultBackpack
        {
            get { return ItemFactory.GetItem(Backpack) as Backpack; }
        }

        /// <summary>
        /// The name must resolve to a VoxelStackItem, because Amount is set on the cast result
        /// without a null check. The returned item carries the given amount.
        /// </summary>
        public static VoxelStackItem GetVoxelStackItem(string name, int amount)
        {
            var stackItem = ItemFactory.GetItem(name) as VoxelStackItem;
            stackItem.Amount = amount;
            return stackItem;
        }

        public static Armor DefaultHelmet
        {
            get { return ItemFactory.GetItem(Helmet) as Helmet; }
        }

        public static Armor DefaultSuit
        {
            get { return ItemFactory.GetItem(Suit) as BodyArmor; }
        }

        public static Armor TrialSuit
        {
            get { return ItemFactory.GetItem("Watchtower EnviroSuit-D") as BodyArmor; }
        }

        public static BasicMinerTool DefaulPick
        {
            get { return ItemFactory.GetItem(Pick) as BasicMinerTool; }
        }

        public static Boots DefaultBoots
        {
            get { return ItemFactory.GetItem(Boots) as Boots; }
        }

        public static Boots TrialBoots
        {
            get { return ItemFactory.GetItem("Gravity Boots") as Boots; }
        }

        public static Tank DefaultTank
        {
            get { return ItemFactory.GetItem(Tank) as Tank; }
        }

        public static Battery DefaultBattery
        {
            get { return ItemFactory.GetItem(Battery) as Battery; }
        }
    }
}
