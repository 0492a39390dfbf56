/*
 * Accumulates per-player statistics in public counters that callers bump through small methods and
 * that awards read. Removing blocks can also trigger tutorials: certain ores show the Endurium
 * tutorial, and enough dug dirt can show the Forge tutorial.
 */
using ZalbeTo;
using SpaceMiner.GameObjects;

namespace SpaceMiner.Statistics
{
    public class PlayerLogger
    {
        public float MetersWalked;
        public int TimesJumped;
        public float FurthestDistanceTravelled;
        public int TotalDeaths;
        public float HealthLost;
        public float OxygenUsed;
        public float RadsReceived;

        public int TotalBlocksRemoved;
        public int TotalBlocksAdded;

        public int TotalBlocksBotRemoved;
        public int TotalBlocksBotAdded;
        public int TotalBotsAdded;

        public double TotalTime;
        public double SessionTime;

        public double TimeSpentOnCeiling;
        public double TimeSpentOnWall;

        public int AliensKilled = 0;
        /// <summary>
        /// Indexed by the voxel type cast to byte, so the 256 slots cover every index the cast can
        /// produce.
        /// </summary>
        public int[] BlockTypesRemoved = new int[256];
        public int[] BlockTypesAdded = new int[256];
        public int[] BlockTypesBotRemoved = new int[256];
        public int[] BlockTypesBotAdded = new int[256];

        public void AddKill()
        {
            this.AliensKilled++;
        }

        public void AddTotalTime(double time)
        {
            TotalTime += time;
        }

        public void AddSessionTime(double time)
        {
            SessionTime += time;
        }

        public void AddCeilingTime(double time)
        {
            // Ceiling time counts only when the player's personal down has a Y of exactly 1; any
            // tilt fails the exact comparison.
            if (Player.PlayerOne.PlayerController.PersonalDown.Y == 1f)
                TimeSpentOnCeiling+= time;
        }

        public void AddWallTime(double time)
        {
            // Wall time counts only when personal down has a Y of exactly 0.
            if (Player.PlayerOne.PlayerController.PersonalDown.Y == 0f)
                TimeSpentOnWall+= time;
        }

        public void AddMetersWalked(float Distance)
        {
            MetersWalked += Distance;
        }

        public void CountBots()
        {
            this.TotalBotsAdded++;
        }

        public void CountJumps()
        {
            this.TimesJumped++;
        }

        public void DiedAgain()
        {
            this.TotalDeaths++;
        }

        public void LogDamage(float Damage)
        {
            this.HealthLost += Damage;
        }

        public void AddOxygen(float Oxygen)
        {
            this.OxygenUsed += Oxygen;
        }

        public void LogRads(float Rads)
        {
            // Zero or negative doses are ignored, so the total never decreases.
            if (Rads > 0)
                this.RadsReceived += Rads;
        }

        public void BlocksRemoved(ZalbeTo.VoxelType block)
        {
            BlockTypesRemoved[(byte)block]++;
            TotalBlocksRemoved++;
            
            //show tutorial messages
            if (block == VoxelType.TiberiumOre || block == VoxelType.CrystalEndurium)
            {
                GameWorld.ShowTutorial(TutorialTypes.Endurium);
            }

            // Reads the player-one logger rather than this instance; the fourth dirt block removed
            // is the first to pass the check of more than 3.
            if (Player.PlayerOne.Logger.BlockTypesRemoved[(int)ZalbeTo.VoxelType.Dirt] > 3)
            {
                // The Forge tutorial also needs either the digging tutorial already shown or game
                // time past 22 hours into the day.
                if (GameWorld.GAMEWORLD.tutorials.Shown[(int)TutorialTypes.Digging] || GameWorld.GAMEWORLD.gameplayTime.TimeOfDay.TotalHours > 22)
                {
                    GameWorld.ShowTutorial(TutorialTypes.Forge);
                }
            }
        }

        public void BlocksAdded(ZalbeTo.VoxelType block)
        {
            BlockTypesAdded[(byte)block]++;
            TotalBlocksAdded++;
        }

        public void BlocksBotRemoved()
        {
            TotalBlocksBotRemoved++;
        }

        public void BlocksBotAdded()
        {
            TotalBlocksBotAdded++;
        }
    }
}
