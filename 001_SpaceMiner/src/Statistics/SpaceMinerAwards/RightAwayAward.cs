/*
 * Award for deploying a first bot: fulfilled once the logger's TotalBotsAdded, which CountBots
 * increments, is above zero.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class RightAwayAward : XenominerAward
    {
        public RightAwayAward()
        {
            AwardTitle = "RIGHT AWAY, SIR!";
            AwardDescription = "Deploy your first bot";
            AwardValue = 1;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TotalBotsAdded > 0;
        }
    }
}
