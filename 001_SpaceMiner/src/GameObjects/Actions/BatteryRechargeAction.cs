/*
 * Item action that tops up the player's carried batteries. Action spreads Recharge times the use
 * count across every Battery in the personal store, and AdjustMax caps how many uses are offered
 * to what those batteries can still take.
 */
namespace SpaceMiner.GameObjects.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SpaceMiner.GameObjects.Items;
    using SpaceMiner.Screens.Hud;
    using Prilerel.Audio;
    using Prilerel.Primitive;

    public class BatteryRechargeAction : ActionItem
    {
        public float Recharge { get; private set; }

        public BatteryRechargeAction()
        {
        }

        public BatteryRechargeAction(string name, float charge)
            : base(name)
        {
            this.Recharge = charge;
        }

        /// <summary>
        /// Each battery draws from the shared pool through the ref argument. A drop of more than
        /// 0.1 counts that battery as recharged, and the loop ends once the pool left before a
        /// battery's turn is below 0.001.
        /// </summary>
        public override void Action(Player player, int count)
        {
            var batteries = FindBatteries(player);
            var recharge = this.Recharge * count;

            int countRecharged = 0;
            foreach (var battery in batteries)
            {
                var last = recharge;
                battery.Recharge(ref recharge);
                if (last - recharge > 0.1)
                    countRecharged++;

                if (last < 0.001)
                    break;
            }

            var info = countRecharged == 1 ? "Battery recharged" : String.Format("{0} Batteries rechaged", countRecharged);
            HudMessages.QueueMessage(info, 30f);
            AudioManager.PlaySound(SoundType.BatteryRecharge);
        }

        private IEnumerable<Battery> FindBatteries(Player player)
        {
            return player.PersonalStore.GetType(typeof(Battery)).Cast<Battery>();
        }

        /// <summary>
        /// Missing charge is summed over all batteries. For example, 60 missing with Recharge 25
        /// gives ceil(2.4) = 3 uses, so a max of 5 becomes 3.
        /// </summary>
        public override int AdjustMax(Player player, int max)
        {
            var batteries = FindBatteries(player);
            var diff = batteries.Sum(b => b.Power - b.PowerAmount);
            return Math.Min(max, (int)Math.Ceiling(diff / this.Recharge));
        }

        protected override BaseItem Clone()
        {
            return new BatteryRechargeAction(Name, Recharge);
        }
    }
}
