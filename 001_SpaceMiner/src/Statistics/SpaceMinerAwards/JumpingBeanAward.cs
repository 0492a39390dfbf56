/*
 * Award worth 3 that counts as fulfilled once the logger's jump count reaches 10000 or more.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class JumpingBeanAward : XenominerAward
    {
        public JumpingBeanAward()
        {
            AwardTitle = "JUMPING BEAN";
            AwardDescription = "Jump 10000 times";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TimesJumped >= 10000;
        }
    }
}
