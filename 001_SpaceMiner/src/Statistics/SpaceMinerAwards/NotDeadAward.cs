/*
 * Tracks how long the player stays at or below 1.0 hit points, measured in session time. The first
 * low check records a start time, and any check above 1.0 clears it. The award is granted once a
 * later low check finds more than 60 has passed since that start.
 */
using SpaceMiner.GameObjects;
using SpaceMiner.Statistics;

namespace SpaceMiner.Statistics.SpaceMinerAwards
{
    public class NotDeadAward : XenominerAward
    {
        bool _waiting;
        double _currentTime;
        double _startTime;

        public NotDeadAward() 
        {
            AwardTitle = "I'M NOT DEAD YET!";
            AwardDescription = "Have 10% HP left for 60 Seconds";
            AwardValue = 3;
        }

        public override bool CheckFulfilled()
        {
            _currentTime = Logger.SessionTime;

            if (_player.HitPoints > 1.0f)
            {
                _waiting = false;
                return false;
            }
            if (_player.HitPoints <= 1.0f && !_waiting)
            {
                _waiting = true;
                _startTime = Player.PlayerOne.Logger.SessionTime;
                return false;
            }
            if (_player.HitPoints <= 1.0f && _waiting && (_currentTime - _startTime) > 60)
                return true;
            else
                return false;
        }
    }

}
