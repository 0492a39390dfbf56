/*
 * Defines an award whose CheckFulfilled turns true once the logger's alien kill count reaches
 * 10000.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class EndursReturn : XenominerAward
    {
        public EndursReturn()
        {
            AwardTitle = "Endur's Return";
            AwardDescription = "Wipe out the alien threat (10000 aliens)";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            return Logger.AliensKilled >= 10000;
        }
    }
}
