/*
 * Grants the award, worth 1, once the logger records five or more alien kills.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class BugSquasher : XenominerAward
    {
        public BugSquasher()
        {
            AwardTitle = "Bug Squasher";
            AwardDescription = "Kill 5 Aliens";
            AwardValue = 1;
        }

        public override bool CheckFulfilled()
        {
            return (Logger.AliensKilled >= 5);
        }
    }
}
