/*
 * Grants the award, worth 3, once the logged total of placed blocks reaches 10,000 or more;
 * BuildmasterAward applies the same test at 1,000.
 */
using SpaceMiner.Statistics;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class NormAward : XenominerAward
    {
        public NormAward()
            : base()
        {
            AwardTitle = "JUST CALL ME NORM";
            AwardDescription = "Place 10,000 blocks";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TotalBlocksAdded >= 10000;
        }
    }
}
