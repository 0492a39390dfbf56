/*
 * Defines an award that counts as fulfilled once the logger records at least 100 units of received
 * radiation.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class TanAward : XenominerAward
    {
        public TanAward()
        {
            AwardTitle = "NICE TAN!";
            AwardDescription = "Receive 100 units of radiation";
            AwardValue = 1;
        }

        public override bool CheckFulfilled()
        {
            return Logger.RadsReceived >= 100f;
        }
    }
}
