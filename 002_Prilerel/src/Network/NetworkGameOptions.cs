/*
 * Settings for a network game: the host player, world name, and integer privacy and difficulty
 * values.
 */
using Prilerel.GameObjects;

namespace Prilerel.Network
{
    public class NetworkGameOptions
    {
        public PlayerBase Host { get; set; }
        public string WorldName { get; set; }
        public int PrivacySettings { get; set; }
        public int Difficulty { get; set; }
    }
}
