/*
 * The award counts as fulfilled once the logger's total of removed blocks reaches 100, re-read on
 * each check.
 */
using Prilerel;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class DigItAward : XenominerAward
    {
        public DigItAward()
        {
            this.AwardTitle = "CAN YOU DIG IT?";
            this.AwardDescription = "Dig 100 times";
            this.AwardValue = 1;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TotalBlocksRemoved >= 100;
        }
    }
}
