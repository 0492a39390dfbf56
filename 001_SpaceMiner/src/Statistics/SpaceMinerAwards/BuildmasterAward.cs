/*
 * Grants the award, worth 2, once the logged total of placed blocks reaches 1,000 or more.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class BuildmasterAward : XenominerAward
    {
        public BuildmasterAward() : base()
        {
            AwardTitle = "BLOCK BUILDMASTER";
            AwardDescription = "Place 1,000 Blocks";
            AwardValue = 2;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TotalBlocksAdded >= 1000;
        }
    }
}
