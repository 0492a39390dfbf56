using Prilerel.AwardSystem;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    /// <summary>
    /// Award
    /// "ONE GIANT LEAP"
    /// You just jumped for the first time
    /// </summary>
    public class LeapAward : XenominerAward
    {
        public LeapAward() : base()
        {
            this.AwardValue = 1;
            this.AwardTitle = "ONE GIANT LEAP";
            this.AwardDescription = "Your very first jump. Welcome to XenoMiner!";
        }

        /// <summary>
        /// Any positive TimesJumped meets it, so the first recorded jump earns it.
        /// </summary>
        public override bool CheckFulfilled()
        {
            return Logger.TimesJumped > 0;
        }
    }
}
