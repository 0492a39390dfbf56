/*
 * A gold-valued award (value 3) that is met once Logger.TotalTime exceeds 144000, which is 40 ×
 * 3600.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    using SpaceMiner.Statistics;

    public class WorkWeekAward : XenominerAward 
    {
        public WorkWeekAward()
        {
            this.AwardTitle = "WORK WEEK";
            this.AwardDescription = "Play for 40 hours";
            this.AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            return Logger.TotalTime > 144000.0;
        }
    }
}
