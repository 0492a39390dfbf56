/*
 * Refills the player's tanks of one gas type. GetTanks gathers the matching tanks from every
 * storage, and AdjustMax caps a requested count by their free space. Action then pours
 * RefillAmount per count into those tanks in order, queues a HUD message, plays a sound and
 * updates the player's warnings.
 */
using System.Collections.Generic;
using System.Linq;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.GameObjects.Actions
{
    public class TankRefillAction : ActionItem
    {
        private readonly SpaceMiner.GameObjects.Items.GasType gasType;

        public float RefillAmount { get; private set; }

        public TankRefillAction(string name, SpaceMiner.GameObjects.Items.GasType gasType) : base(name)
        {
            // Each unit of count adds 4 to the amount poured. The parameterless constructor leaves
            // RefillAmount at 0.
            this.RefillAmount = 4f;
            this.gasType = gasType;
        }

        public TankRefillAction()
        {
        }

        /// <summary>
        /// Refill as much as possible given the 
        /// desired refill amount.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="count"></param>
        public override void Action(Player player, int count)
        {
            // Try to refill as much as possible
            float toRefill = this.RefillAmount * count;
            // Example: RefillAmount 4 and count 3 give 12 to pour, and Fill lowers toRefill by
            // whatever each tank accepts.
            int tanksFilled = 0;

            foreach (var tank in this.GetTanks(player, this.gasType))
            {
                float before = toRefill;
                tank.Fill(ref toRefill);

                // A tank counts as filled only if it took more than 0.01, so full tanks passed on
                // the way aren't counted. The loop stops once less than 0.001 remains.
                if (before - toRefill > 0.01)
                {
                    tanksFilled++;
                }

                if (toRefill < 0.001)
                {
                    break;
                }
            }

            // Zero tanks and several tanks both use the plural text, so an empty refill reads "0
            // Tanks filled".
            string filledText = tanksFilled == 1 ? "Tank filled" : string.Format("{0} Tanks filled", tanksFilled);
            SpaceMiner.Screens.Hud.HudMessages.QueueMessage(filledText, 30f);
            Prilerel.Audio.AudioManager.PlaySound(Prilerel.Audio.SoundType.recharge_station_fill);

            player.UpdateWarnings();
        }

        protected override BaseItem Clone()
        {
            // Can only have one instance of these
            return this;
        }

        public IEnumerable<SpaceMiner.GameObjects.Items.Tank> GetTanks(Player player, SpaceMiner.GameObjects.Items.GasType gasType)
        {
            var toRefill = new List<SpaceMiner.GameObjects.Items.Tank>();

            foreach (var storage in player.StorageList)
            {
                // Tanks are collected in StorageList order, which is also the order Action fills
                // them in.
                toRefill.AddRange(storage.GetType(typeof (SpaceMiner.GameObjects.Items.Tank)).OfType<SpaceMiner.GameObjects.Items.Tank>().Where(tank => tank.Contents == gasType));
            }

            return toRefill;
        }

        public override int AdjustMax(Player player, int max)
        {
            var tanks = this.GetTanks(player, this.gasType);
            float tankSpace = tanks.Sum(tank => tank.Capacity - tank.Time);
            // Free space 9 with RefillAmount 4 gives Ceiling(2.25) = 3, so a requested max of 5
            // becomes 3. Rounding up lets the last partial refill still be used.
            return System.Math.Min(max, (int)System.Math.Ceiling(tankSpace / this.RefillAmount));
        }
    }
}
