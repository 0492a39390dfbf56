/*
 * Holds the game difficulty as static state. SetMode picks a set of multipliers, and each Adjust
 * method scales a passed value in place by the current mode's multiplier. Difficulty numbers 1 to
 * 3 map to Easy, Normal and Hard, in the same order as Modes.
 */
namespace SpaceMiner.GameObjects
{
    public class PlayerOptions
    {
        /// <summary>
        /// Called only through the static playerOptions field, so type initialization leaves the
        /// game in Normal mode.
        /// </summary>
        private PlayerOptions()
        {
            SetMode("Normal");
        }

        public const float LowAirWarning = 1.5f;
        public const float VeryLowAirWarning = 1;
        public const float LowBattery = 75;
        public const float VeryLowBattery = 50;

        static float oxygenFactor;
        static float requiredOxygenFactor;
        static float adjustDamageFactor;
        static float adjustPowerFactor;
        static float adjustChargeFactor;

        public static string Mode { get; private set; }

        /// <summary>
        /// Any mode other than Easy or Hard, including null, maps to 2.
        /// </summary>
        public static int GetDifficulty()
        {
            switch (Mode)
            {
                default: return 2;
                case "Easy": return 1;
                case "Hard": return 3;
            }
        }

        public static string GetDifficultyMode(int difficulty)
        {
            switch (difficulty)
            {
                default: return "Unknown";
                case 1: return "Easy";
                case 2: return "Normal";
                case 3: return "Hard";
            }
        }

        /// <summary>
        /// Unrecognised names fall through to Normal and are stored as Normal, so Mode only ever
        /// holds an entry of Modes. Normal's charge factor is 1.5, read from LowAirWarning.
        /// </summary>
        public static void SetMode(string mode)
        {
            switch (mode)
            {
                case "Easy":
                    // air better than default, radiation better than default, health damage better than default
                    oxygenFactor = 0.25f;
                    requiredOxygenFactor = 0.5f;
                    adjustDamageFactor = 0.25f;
                    adjustPowerFactor = 0.25f;
                    adjustChargeFactor = 2.0f;
                    break;
                case "Hard":
                    oxygenFactor = 1.0f;
                    requiredOxygenFactor = 2.0f;
                    adjustDamageFactor = 1.0f;
                    adjustPowerFactor = 1.0f;
                    adjustChargeFactor = 1.0f;
                    break;
                default:
                    // default settings
                    mode = "Normal";
                    oxygenFactor = 0.5f;
                    requiredOxygenFactor = 1.0f;
                    adjustDamageFactor = 0.5f;
                    adjustPowerFactor = 0.5f;
                    adjustChargeFactor = LowAirWarning;
                    break;
            }

            Mode = mode;
        }

        public static void AdjustAir(ref float air)
        {
            air = air * oxygenFactor;
        }

        /// <summary>
        /// Scales by requiredOxygenFactor, so radiation is halved on Easy and doubled on Hard.
        /// </summary>
        public static void AdjustRadation(ref float radiation)
        {
            radiation = radiation * requiredOxygenFactor;
        }

        /// <summary>
        /// For example, 40 damage becomes 10 on Easy and 20 on Normal, and stays 40 on Hard.
        /// </summary>
        public static void AdjustDamage(ref float damage)
        {
            damage = damage * adjustDamageFactor;
        }

        public static void AdjustPower(ref float power)
        {
            power = power * adjustPowerFactor;
        }

        public static void AdjustCharge(ref float power)
        {
            power = power * adjustChargeFactor;
        }
        
        /// <summary>
        /// Each entry's index plus one equals the number GetDifficulty returns for that mode.
        /// </summary>
        public static readonly string[] Modes = new string[] { "Easy", "Normal", "Hard" };

        static readonly PlayerOptions playerOptions = new PlayerOptions();
    }
}
