/*
 * Award worth 2 that counts as fulfilled once the logged jump count is 1,000 or more, checked each
 * time CheckFulfilled runs.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{

    public class HipHopperAward : XenominerAward
    {
        public HipHopperAward()
            :
            base()
        {
            AwardTitle = "HIP HOPPER";
            AwardDescription = "Jump 1,000 times";
            AwardValue = 2;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TimesJumped >= 1000;
        }
    }
}
