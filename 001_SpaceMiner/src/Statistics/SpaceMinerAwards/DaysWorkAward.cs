/*
 * Grants the award, worth 3, once session time strictly exceeds 8 × 3600 = 28,800, which is eight
 * hours counted in seconds.
 */
using SpaceMiner.Statistics;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class DaysWorkAward : XenominerAward
    {
        public DaysWorkAward()
        {
            AwardTitle = "ALL IN A DAYS WORK";
            AwardDescription = "Play 8 hours in one session";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {

            return Logger.SessionTime > (8 * 3600);

        }
    }
}
