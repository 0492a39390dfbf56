/*
 * Holds shared, process-wide mutable state in static fields and properties: the spawn position,
 * world seed and id, game clock, graphics and screen handles, HUD colours and assorted flags. Any
 * code can read or write these values, so they carry over from one world to the next unless the
 * reset method restores them. That method mirrors some of the field initializers and has to be
 * kept in step with them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Network;


namespace Prilerel
{
    public static class GlobalHelpers
    {

        #region temp hack to allow easy tutorials = do not tuch
        static public bool[] tutorialsTemp;
        #endregion

        #region temp naming hack..., makes it easier to create new worlds
        static public string worldName { get; set; }
        #endregion

        public static void ResetThisFuckingStupidStaticClassBullshit()
        {
            // Restores only a subset of the statics to their declared starting values; fields not
            // listed here, such as SpawnHeightSet, endurium, Spawn or SpawnPoint, keep whatever
            // the last world left in them.
            tutorialsTemp = null;
            worldName = null;
            WorldId = 0;
            GamePlayTimeTemp = GlobalHelpers.StartTime;
            PlayerData = null;

            WorldSeed = 10000;
            SpawnHeight = 0;
            botPosition = Vector3.Zero;
            placedBot = false;
            HostIsSaving = false;
        }

        #region initial spawn hack

        /// <summary>
        /// Year 1, January 1, 18:00; GamePlayTimeTemp starts from this value and the reset method
        /// sets it back to it.
        /// </summary>
        public readonly static DateTime StartTime = new DateTime(1, 1, 1, 18, 0, 0);
        public static DateTime GamePlayTimeTemp = GlobalHelpers.StartTime;

        public static uint WorldSeed = 10000;
        public static int SpawnHeight = 0;
        public static int Spawn = 5000;

        /// <summary>
        /// Computed once during static initialization from Spawn and SpawnHeight: with Spawn 5000,
        /// X and Z are 5000*16+8 = 80008 and Y is 0. Later writes to Spawn or SpawnHeight,
        /// including the reset, do not recompute it.
        /// </summary>
        public static Vector3i SpawnPoint = new Vector3i(((Spawn * 16) + 8), SpawnHeight, ((Spawn * 16) + 8));

        public static bool SpawnHeightSet = false;

        #endregion

        #region fixed spawnpoint colors for map

        public static Color HudBlueColor = new Color(12, 144, 246);
        public static Color HudGreenColor = new Color(90, 255, 40); 
        public static Color HudRedColor = new Color(255, 90, 40);
        public static Color HudYellowColor = new Color(255, 255, 51);

        #endregion

        #region various things

        public static bool IsTrial
        {
            // Read-only pass-through to the network handler's trial flag; it stores no value of
            // its own.
            get { return PrilerelNetworkHandler.NetworkHandler.IsTrialMode; }
        }
        public static GraphicsDevice graphicsDevice;
        public static byte[] PlayerData;
        public static PlayerIndex? ControllingPlayer;
        public static ScreenManager screenManager;

        public static Random GlobalRandom = new Random();

        public static bool ShowXboxButtons { get; set; }
        public static int endurium = 0;

        public static int totalBlocks = 0;

        public static Vector3 botPosition = Vector3.Zero;
        public static Vector3i BotPilonPosition;

        public static bool placedBot = false;
        #endregion

        #region static device access

        public static float GameScale { get; set; }

        public static string GameTitle { get; set; }

        public static Vector3 GetSpawnPoint()
        {
            // Adds 0.5 on each axis to the integer spawn point, so (80008, 0, 80008) becomes
            // (80008.5, 0.5, 80008.5).
            return SpawnPoint.asVector3() + new Vector3(0.5f, 0.5f, 0.5f);
        }

        public static int screenHeight;

        public static uint WorldId;

        #endregion

        public static bool GiftRandomBars { get; set; }

        public static bool HostIsSaving
        {
            get;
            set;
        }

        public static bool IsMagmaEnabled
        {
            get;
            set;
        }
        
    }
}
