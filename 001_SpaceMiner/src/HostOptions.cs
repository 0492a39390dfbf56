/*
 * Holds the host's session settings as static values: whether the game is private, for friends or
 * public, and whose players may build.
 */
namespace SpaceMiner
{
    public class HostOptions
    {

        public enum GameType : int
        {
            Private = 0,
            Friends,
            Public
        }

        // Number represents the range of ownership
        public enum BuildOptions : int
        {
            /// <summary>
            /// Example of the range: 0 is the owner only, 1 adds friends, 2 is everyone.
            /// </summary>
            OwnerBuild = 0,
            FriendBuild,
            AllBuild

        }

        private static GameType gameType;

        public static GameType Game
        {
            get { return HostOptions.gameType; }
            set { HostOptions.gameType = value; }
        }

        private static BuildOptions buildOptions;

        public static BuildOptions Build
        {
            get { return HostOptions.buildOptions; }
            set { HostOptions.buildOptions = value; }
        }

        /// <summary>
        /// Defaults are set only here. The static fields otherwise start as Private and OwnerBuild,
        /// because those are the enums' zero values.
        /// </summary>
        private  HostOptions()
            {
                Game = GameType.Private;  // Default...
                Build = BuildOptions.OwnerBuild;
            }



    }
}
