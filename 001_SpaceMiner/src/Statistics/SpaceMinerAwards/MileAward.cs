/*
 * Award worth 2 that is fulfilled once Logger.MetersWalked reaches 1609.344, the length of one
 * mile in meters.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class MileAward : XenominerAward
    {
        public MileAward()
        {
            AwardTitle = "A MILE IN MY SHOES";
            AwardDescription = "Travel 1609.344 meters or 1 mile.";
            AwardValue = 2;
        }

        public override bool CheckFulfilled()
        {
            return Logger.MetersWalked >= 1609.344;
        }
    }
}
