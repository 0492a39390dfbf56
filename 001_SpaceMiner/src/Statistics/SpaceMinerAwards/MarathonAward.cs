/*
 * Three awards, each with a title, description and award value set in its constructor.
 * CheckFulfilled compares one Logger total against a fixed threshold.
 */
using SpaceMiner.Statistics;
using Prilerel.Primitive;
using Microsoft.Xna.Framework;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class MarathonAward : XenominerAward
    {
        public MarathonAward()
        {
            AwardTitle = "MOON MARATHON";
            AwardDescription = "Travel 49,195 meters or 26 miles and 385 yards";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            // Met at 42195 meters walked or more.
            return Logger.MetersWalked >= 42195;
        }
    }
    
    public class TreasureHunterAward : XenominerAward
    {
        public TreasureHunterAward()
        {
            AwardTitle = "TREASURE HUNTER";
            AwardDescription = "Dig 1000 blocks";
            AwardValue = 2;
        }

        public override bool CheckFulfilled()
        {
            // Inclusive: exactly 1000 blocks counts.
            return Logger.TotalBlocksRemoved >= 1000;
        }
    }

    public class FeetInCloudsAward : XenominerAward
    {
        public FeetInCloudsAward()
        {
            AwardTitle = "FEET IN THE CLOUDS";
            AwardDescription = "Spend one hour standing on the ceiling";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            // Strictly greater than 3600, so exactly 3600 does not count.
            return Logger.TimeSpentOnCeiling > 3600;
        }
    }
}
