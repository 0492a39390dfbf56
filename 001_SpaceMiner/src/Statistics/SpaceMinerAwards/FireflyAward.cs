/*
 * An award worth 2 that counts as fulfilled once the logged radiation total reaches 1,000 or more.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class FireflyAward : XenominerAward
    {
        public FireflyAward()
        {
            this.AwardTitle = "FIREFLY";
            this.AwardDescription = "Receive 1,000 units of radiation";
            this.AwardValue = 2;
        }

        public override bool CheckFulfilled()
        {
            return (Logger.RadsReceived >= 1000);
        }
    }
}
