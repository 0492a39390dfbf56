/*
 * A 550 by 400 dialog that lists the build version, the world seed and the player's logged
 * statistics under Gameplay, Player Health and Blocks headings. A B button takes the player back.
 */
namespace SpaceMiner
{
    using System;
    using System.Reflection;
    using Microsoft.Xna.Framework.Content;
    using SpaceMiner.GameObjects;
    using SpaceMiner.Statistics;
    using Prilerel;
    using Prilerel.Screens.Menu;

    public class StatsScreen : FadeDialog
    {
        public StatsScreen()
            : base("XENOMINER USER STATISTICS")
        {
            this.SetWidth(550);
            this.SetHeight(400);
        }

        public override void LoadContent()
        {
            this.AddDisplayButton("B", "b-back");

            base.LoadContent();
            var p1 = Player.PlayerOne;
            var logger = p1.Logger;

            this.AddText(string.Format("Build Version: {0}", Assembly.GetExecutingAssembly().GetName().Version), true);
            this.AddText(string.Format("Game Seed: {0}", GlobalHelpers.WorldSeed), true);

            // Empty lines space out the sections. AddText's flag is true for headings and false
            // for the values under them.
            this.AddText("", false);
            this.AddText("Gameplay", true);
            // Counts are cast to int, so fractional meters, health and rads are dropped rather
            // than rounded.
            this.AddText(string.Format("Total Meters Walked: {0} ", (int)logger.MetersWalked), false);
            this.AddText(string.Format("Time on walls: {0}", this.format(logger.TimeSpentOnWall)), false);
            this.AddText(string.Format("Time on ceiling: {0}", this.format(logger.TimeSpentOnCeiling)), false);
            this.AddText(string.Format("Total time played: {0}", this.format(logger.TotalTime)), false);

            this.AddText("", false);
            this.AddText("Player Health", true);
            this.AddText(string.Format("Hit Points: {0}/{1}", (int)p1.HitPoints, (int)p1.MaxHitPoints), false);
            this.AddText(string.Format("Total Health Lost: {0}", (int)logger.HealthLost), false);
            this.AddText(string.Format("Rad Level: {0}", (int)p1.RadLevel), false);
            this.AddText(string.Format("Rad Received: {0}", (int)logger.RadsReceived), false);
            this.AddText(string.Format("Number of deaths: {0}", logger.TotalDeaths), false);

            this.AddText("", false);
            this.AddText("Blocks", true);
            this.AddText(string.Format("Total Blocks Added/Removed: {0}/{1}", logger.TotalBlocksAdded, logger.TotalBlocksRemoved), false);
        }

        /// <summary>
        /// Drops the fraction of the seconds value before converting, then uses TimeSpan's default
        /// text. For example, 3725.9 gives 01:02:05 and 90061 gives 1.01:01:01.
        /// </summary>
        private string format(double time)
        {
            var ts = new TimeSpan((long)time * TimeSpan.TicksPerSecond);
            return ts.ToString();
        }
    }
}
