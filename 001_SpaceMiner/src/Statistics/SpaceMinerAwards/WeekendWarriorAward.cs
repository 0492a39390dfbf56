/*
 * Award worth 1 that is fulfilled once the logged count of placed blocks reaches 100, and that
 * keeps the base grant.
 */
using SpaceMiner;
using Prilerel;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
  public class WeekendWarriorAward : XenominerAward
  {
    public WeekendWarriorAward()
    {
      this.AwardTitle = "WEEKEND WARRIOR";
      this.AwardDescription = "Place 100 blocks";
      this.AwardValue = 1;
    }

    public override bool CheckFulfilled()
    {
      return Logger.TotalBlocksAdded >= 100;
    }
  }
}
