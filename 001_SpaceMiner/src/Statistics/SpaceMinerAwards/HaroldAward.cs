/*
 * Award worth 3 that is fulfilled once the logged radiation received reaches 10,000, and that
 * keeps the base grant.
 */
using SpaceMiner;
using Prilerel;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
  public class HaroldAward : XenominerAward
  {
    public HaroldAward()
    {
      this.AwardTitle = "HELLO HAROLD";
      this.AwardDescription = "Receive 10,000 units of radiation";
      this.AwardValue = 3;
    }

    public override bool CheckFulfilled()
    {
      return Logger.RadsReceived >= 10000f;
    }
  }
}
