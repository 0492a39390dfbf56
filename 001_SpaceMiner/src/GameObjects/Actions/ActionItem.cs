/*
 * Abstract base for items that act on a player. Action applies the effect count times over, and
 * AdjustMax lets a subclass lower a requested count to what the player can actually use.
 */
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.GameObjects.Actions
{
    public abstract class ActionItem : BaseItem
    {
        /// <summary>
        /// Activate this item .
        /// </summary>
        /// <param name="player"></param>
        /// <param name="count"></param>
        public abstract void Action(Player player, int count);
        protected ActionItem(string name) : this()
        {
            Name = name;
        }

        public ActionItem()
        {
        }
        public abstract int AdjustMax(Player player, int max);
    }
}
