/*
 * Award granted once the logged time on walls goes strictly above 3600, matching the one-hour
 * description; exactly 3600 does not yet count.
 */
using Prilerel.AwardSystem;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class SpidermanAward : XenominerAward
    {
        public SpidermanAward()
            : base()
        {
            this.AwardTitle = "SPIDERMAN, SPIDERMAN...";
            this.AwardDescription = "Spend one hour standing on the walls";
            this.AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            return (Logger.TimeSpentOnWall > 3600);
        }
    }
}
