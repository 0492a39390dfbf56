/*
 * An award worth 2, fulfilled once Logger.AliensKilled reaches 100, since the check uses
 * greater-or-equal.
 */
namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class AlienAssassin :  XenominerAward
    {
        //Constructor
        public AlienAssassin()
            : base()
        {
            AwardTitle = "Alien Assassin";
            AwardDescription = "Eliminate 100 Aliens";
            AwardValue = 2;
        }


        public override bool CheckFulfilled()
        {
            return Logger.AliensKilled >= 100;
        }
    }
}
