/*
 * Runs one game session: it builds the voxel world and its subsystems from a world name, then
 * advances and renders them each frame, and finally saves and tears them down. A single live
 * instance is published through the static GAMEWORLD, so static helpers elsewhere reach it without
 * a reference. Update advances the game clock, network sync, bots, items, player, mobs and
 * autosave. Draw renders opaque terrain, sky, actors, then transparent glass, particles and HUD.
 * Saving gathers serializable snapshots on the calling thread and writes them on a background
 * thread. Quitting as a network host waits for remote clients' saves, or 30 seconds, before the
 * final save and StopWorld.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Helpers;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.NetworkMessages;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.Structures;
using Prilerel.World;
using SpaceMiner.BOT;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.BotScripts;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.IO;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.Screens;
using SpaceMiner.Screens.Hud;
using SpaceMiner.Screens.Networking;
using SpaceMiner.Statistics;
using SpaceMiner.XM_TerrainSystem;
using AiLab.WorldModel;
using ZalbeTo;
using Prilerel.ParticleSystems;
using AiLab.EntityObjects;
using Prilerel.GameObjects;
using SpaceMiner.GameObjects.Mobs;
using SpaceMiner.Networking.NetMessages.WorldChange;
using Prilerel.TerrainSystem;
using SpaceMiner.Screens.Hud;
using static SpaceMiner.EffectVoxMap;


namespace SpaceMiner
{
    public class GameWorld
    {
        #region Variables
        /// <summary>
        /// Set by the constructor before anything else, so the static helpers below can reach the
        /// running session during and after initialization; each helper copies it into a local
        /// first and returns early when it is null.
        /// </summary>
        public static GameWorld GAMEWORLD;

        private Random random = new Random();
        private const int AUTOSAVE_INTERVAL_SECONDS = 600;
        public WorldItems WorldItems = new WorldItems();
        private readonly ScreenManager _screenManager;
        private readonly PlayerIndex _playerIndex;
        public World world;

        public Xenominer_TerrainSystem _terrainSystem;

        public BotContainer _bots = new BotContainer();
        public Dictionary<string, BotScript> botPrograms = new Dictionary<string, BotScript>();
        public TutorialManager tutorials;

        public readonly AwardManager AwardManager = new AwardManager();

        public GraphicsDevice graphicsDevice;
        public Vector3 LightDir;

        public string WorldName;

        public float noiseAmount = 0.02f;
        public bool doNoisePostProcess = false;
        public bool doWigglePostProcess = false;
        public float prTime;
        public float totalPRTime = 0;

        /// <summary>
        /// Milliseconds between position broadcasts in a network game.
        /// </summary>
        private double LatencyStep = 200.0;
        /// <summary>
        /// Time of the last position broadcast. Starting at double.MinValue makes the first elapsed
        /// check huge, so positions go out on the very first networked frame.
        /// </summary>
        private double LatencyTotal = double.MinValue;

        public DateTime gameplayTime;
        public Microsoft.Xna.Framework.GameTime gameWorldGameTime;

        private bool dead = false;
        /// <summary>
        /// Latch for the host's time-of-day broadcast, so only one message is sent per 15-minute
        /// mark even though that mark lasts many frames.
        /// </summary>
        private bool valueFlag = false;
        /// <summary>
        /// Seconds accumulated since the last autosave check; despite the name it counts elapsed
        /// time, not a timestamp.
        /// </summary>
        private double LastAutoSaveTime = 0;

        /// <summary>
        /// Day of the month on which each hourly star announcement last played: index 0 for 6:00, 1
        /// for 12:00, 2 for 18:00, 3 for 0:00. Starting at 0 lets the first day trigger, since days
        /// start at 1.
        /// </summary>
        private readonly int[] _flags = new int[4];

        public enum Distance
        {
            Near,
            Normal,
            Far
        }
        /// <summary>
        /// Stored as a 0..100 option value; Brightness divides by 100, so the default 50 gives 0.5.
        /// </summary>
        private int _brightness = 50;
        public Distance DrawDist = Distance.Normal;

        private bool _saving = false;
        public bool IsSaving 
        {
            get { return _saving; }
            private set { _saving = value; }
        }
        private bool _quitting = false;
        public bool IsQuitting
        {
            get { return _quitting; }
            private set { _quitting = value; }
        }
        private bool _stopping = false;
        public bool IsStopping 
        {
            get { return _stopping; }
            private set { _stopping = value; }
        }
        private bool _hostExiting = false;
        public bool IsHostExiting
        {
            get { return _hostExiting; }
            private set { _hostExiting = value; }
        }

        private uint _gameId;
        public uint GameId { get { return _gameId; } set { _gameId = value; } }

        public float Brightness { get { return _brightness / 100f; } }

        public bool UseAvatars { get { return _useAvatars; } }
        private bool _useAvatars = false;
        public float AspectRatio { get { return graphicsDevice.Viewport.AspectRatio; } }

        public void ResetPlayer()
        {
        }

        public float Radiation
        {
            get
            {
                return _radiation;
            }
            private set
            {
                _radiation = value;
            }
        }
        /// <summary>
        /// Starts at 0, but the constructor sets it to 5 before the first GetRadiation call.
        /// </summary>
        private float _radiation = 0f;

        public bool IsLocal
        {
            get { return _local; }
            private set { _local = value; }
        }
        private bool _local = false;
        #endregion

        public List<EntityBase> AIRenderList = new List<EntityBase>();

        /// <summary>
        /// Refilled by world.GetRenderList each Draw and handed back through PostRenderSwap at the
        /// end of Draw.
        /// </summary>
        public RenderList _mRenderList = new RenderList();
        protected Frustrum _drawFrustrum = new Frustrum();

        /// <summary>
        /// Per-frame copy of the world avatar list, taken in Update and read by DrawPlayers,
        /// DrawPlayerNames and CheckSanity.
        /// </summary>
        public WorldAvatarListSnapShot _avatarSnapshot = new WorldAvatarListSnapShot();

        #region Helper Methods
        public static void AddScreen(GameScreen screen)
        {
            if (GAMEWORLD == null)
                return;

            GAMEWORLD._screenManager.AddScreen(screen, GAMEWORLD._playerIndex);
        }
        public static void ShowTutorial(TutorialTypes tutorialType)
        {
            if (GAMEWORLD == null || GAMEWORLD.tutorials == null)
                return;

            GAMEWORLD.tutorials.ShowTutorial(tutorialType, GAMEWORLD._playerIndex);
        }
        public static void UpdateLoadProgress()
        {
            GameWorld gw = GAMEWORLD;
            if (gw == null)
                return;

            // Runs a world update from the local player's current view so terrain keeps streaming
            // while a load screen polls GetLoadPercent.
            gw.world.Update(Player.PlayerOne.PlayerController.GatherViewState());
        }
        public static int GetLoadPercent()
        {
            GameWorld gw = GAMEWORLD;
            if (gw == null)
                return 0;

            // InitialLoadPercent is a 0..1 fraction; 0.456 becomes 45 after truncation.
            return (int)(gw.world.InitialLoadPercent * 100f);
        }
        public static void ResetRespawn()
        {
            GameWorld gw = GAMEWORLD;
            if (gw != null)
                gw.dead = false;
        }

        #endregion

        #region Initialization Methods

        /// <summary>
        /// Assigns GAMEWORLD before Initialize so static helpers used during setup already see this
        /// instance. Options are applied after Initialize because SetOptions reads the player
        /// controller and the camera was just reset. A local game initializes items and bots as
        /// host; a client only initializes items. Items synced from a host are unpacked before
        /// world.LoadContent and world.Start begin running the world.
        /// </summary>
        public GameWorld(ScreenManager screenManager, PlayerIndex controllingPlayer, string worldName, DateTime gameTime, bool localGame, SpaceMiner.Networking.NetMessages.SyncWorldItemsMessage worldItems, SpaceMiner.XM_TerrainSystem.BiomeTypeLogger biomeTypeLog)
        {
            GAMEWORLD = this;
            graphicsDevice = screenManager.Game.GraphicsDevice;
            _bots = new BotContainer();
            _local = localGame;

            _screenManager = screenManager;
            _playerIndex = controllingPlayer;

            Radiation = 5;
            gameplayTime = gameTime;
            WorldName = worldName;

            GlobalHelpers.worldName = WorldName;

            Player.PlayerOne.PlayerController.Camera.ResetCamera(AspectRatio);
            Initialize(WorldName, screenManager.Game.GraphicsDevice, biomeTypeLog, new StructureSystem());

            SetOptions(OptionsIO.Options);

            if (localGame)
            {
                WorldItems.InitNetworkGameAsHost(Player.PlayerOne);
                _bots.InitNetworkGameAsHost(Player.PlayerOne);
            }
            else
            {
                WorldItems.InitNetworkGameAsClient(Player.PlayerOne);
            }

            #region initializing worlditems
            if (worldItems != null)
            {
                WorldItems.UnPackItems(worldItems);
            }
            #endregion

            GlowCubeAnimate.Init(screenManager.Game.GraphicsDevice);

            world.LoadContent();
            world.Start();

            if (GlobalHelpers.GiftRandomBars)
                Player.PlayerOne.Drop(ItemFactory.GetRandomBar());
        }

        public void ClearSwitchList()
        {
            WorldItems.switchVoxelList.Clear();
        }

        public bool IsReady()
        {
            return world != null && !IsQuitting && !IsStopping;
        }

        /// <summary>
        /// Order matters: the terrain system must exist before the World is built from it, and the
        /// life system gets mob templates before the world starts. Two named default bot programs
        /// are registered first, then saved bots, scripts, awards, tutorials and the lock change
        /// log are loaded for this world name.
        /// </summary>
        private void Initialize(string worldName, GraphicsDevice graphicsDevice, 
            SpaceMiner.XM_TerrainSystem.BiomeTypeLogger biomeTypeLogger, StructureSystem structures)
        {
            GlobalHelpers.botPosition = Vector3.Zero;

            BotScript temp = new BotScript();
            temp.Name = "Tunnel";
            temp.botScript = "0mdAAAAAAAAAAAau";
            temp.SetMacro('A', "afaumf");
            // Keyed by Name; Dictionary.Add throws if the same name is added twice.
            botPrograms.Add(temp.Name, temp);

            temp = new BotScript();
            temp.Name = "Tower";
            temp.botScript = "0mdafmfAAAAAAB";
            temp.SetMacro('A', "afmfbz2lafmfbz2lafmfbz2aumubd2l");
            temp.SetMacro('B', "afmfbz3lafmfbz3lafmfbz3aumubd3l");
            botPrograms.Add(temp.Name, temp);

            BotIOList bots = new BotIOList();
            bots.Load(worldName);
            
            BotScriptIOList botScripts = new BotScriptIOList();
            botScripts.Load(worldName);

            Player.PlayerOne.ConnectBots(_bots);
            // Awards are initialized before the saved award list for this world is loaded.
            AwardManager.InitializeAwards();

            AwardListIO awardList = new AwardListIO();
            awardList.Load(worldName);
            
            TutorialListIO tutList = new TutorialListIO();
            tutList.Load(worldName);

            tutorials = new TutorialManager();

            // A tutorial-shown array carried over in GlobalHelpers replaces the new manager's
            // Shown array.
            if (GlobalHelpers.tutorialsTemp != null)
                tutorials.Shown = GlobalHelpers.tutorialsTemp;

            VLockChangeLog.Load(worldName);

            // Uses the biome log passed in when there is one; otherwise it tries to load one for
            // this world, and a failed load leaves it null for the terrain system.
            BiomeTypeLogger biomeTypeLog = null;
            if (biomeTypeLogger != null)
                biomeTypeLog = biomeTypeLogger;
            else
            {
                biomeTypeLog = new BiomeTypeLogger();
                if (!biomeTypeLog.Load(worldName))
                    biomeTypeLog = null;
            }
            _terrainSystem = Xenominer_TerrainSystem.InitializeSystem(GlobalHelpers.WorldSeed, biomeTypeLog);

            // Template mobs at the origin with id 0, handed to the life system together with the
            // local player's id and position.
            List<EntityBase> moblist = new List<EntityBase>();
            moblist.Add(new HunterMob(0, Vector3.Zero));
            moblist.Add(new NestSwarmerMob(0, Vector3.Zero));

            LifeManager.StartLifeSystem(Player.PlayerOne.UniqueId, Player.PlayerOne.Position, moblist);

            this.world = new World(graphicsDevice, true, this._terrainSystem, false, structures);


            ParticleSystemManager.Manager.ParticleSystemOrigin = GlobalHelpers.GetSpawnPoint();

            WorldData.SyncWorldItems();

            if(ParticleSystemTaskList.ps_TaskList_ForThread == null)
                ParticleSystemTaskList.RegisterPSTaskList();
        }

        #endregion

        /// <summary>
        /// Copies saved options into the static audio, tutorial and life managers and into this
        /// instance. Sensitivity maps linearly: 0 gives 0.5, 75 gives 1.5, 150 gives 2.5.
        /// DrawDistance is cast straight to the Distance enum, so 0 is Near, 1 Normal and 2 Far.
        /// </summary>
        public void SetOptions(OptionsIO options)
        {
            TutorialManager.StopShowing = !options.ShowTutorials;
            AudioManager.PlaySounds = options.PlaySounds;
            LifeManager.PeacefulMode = options.PeacefulMode;
            Player player = Player.PlayerOne;

            if (player != null && player.PlayerController != null)
            {
                PlayerController playerController = player.PlayerController;
                playerController.InvertY = options.InvertY;
                playerController.Sensitivity = (float)options.Sensitivity / 75 + 0.5f;
            }
            DrawDist = (Distance)options.DrawDistance;
            _brightness = options.Brightness;
            _useAvatars = options.UseAvatars;
        }

        #region Updates
        /// <summary>
        /// In a network game the host re-sends the time of day every 15 in-game minutes, and
        /// positions of players and mobs go out at least 200 ms apart. Input and tutorials are
        /// handled before the pause check. A covered screen pauses the simulation only in single
        /// player, since network games must keep running. Dead players stop after item updates,
        /// before lighting, player and mob updates.
        /// </summary>
        public void Update(GameTime gameTime, bool gameActive, bool gameScreenCovered)
        {
            //Update game time.
            gameWorldGameTime = gameTime;
            
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                // The else also clears the latch on clients, which never send. Example: at 6:15
                // the host sends once and latches; at 6:16 the latch clears; at 6:30 it sends
                // again.
                if (PrilerelNetworkHandler.NetworkHandler.IsHost && gameplayTime.TimeOfDay.Minutes % 15 == 0)
                {
                    if (!valueFlag)
                    {
                        NetworkMessage message = SetTimeOfDayMessage.PackMessage(gameplayTime);
                        PrilerelNetworkHandler.NetworkHandler.SendMessageIO(message);
                        valueFlag = true;
                    }
                }
                else
                    valueFlag = false;

                TimeSpan span2 = gameTime.TotalGameTime;
                double netTime = span2.TotalMilliseconds;
                // Example: with the last send at 1000 ms, a frame at 1150 ms sends nothing and one
                // at 1201 ms sends and stores 1201.
                if (netTime - LatencyTotal > LatencyStep)
                {
                    LatencyTotal = netTime;
                    GameObjects.Players.PlayerSystem.SendPlayerPositions();
                    if (LifeManager.LifeSystem != null)
                    {
                        LifeManager.LifeSystem.SendMobPositions();
                    }
                }
            }

            WorldAvatarList.WorldAvatars.CopyList(this._avatarSnapshot);

            HandleInput(gameTime, gameScreenCovered);

            if (gameScreenCovered && !(PrilerelNetworkHandler.NetworkHandler.IsNetworkGame))
            {
                return;
            }

            if (!IsQuitting && world != null)
            {
                // Game time runs TIMEFACTOR times faster than real elapsed time.
                gameplayTime = gameplayTime.AddSeconds(gameTime.ElapsedGameTime.TotalSeconds * World.TIMEFACTOR);

                WorldItems.PowerGrid.Update(this, gameTime);
                SkySphere.CreateShootingStars(gameTime, Player.PlayerOne.PlayerController.Position, gameplayTime);
                VoxelCube_Animate.Update(gameTime);
                GlowCubeAnimate.Update(gameTime);

                BotUpdate(gameTime);
                //update player system for all network players.
                GameObjects.Players.PlayerSystem.Update(gameTime);

                // The world is not streamed around the player until a spawn location is set.
                if (Player.PlayerOne.PlayerController.SpawnLocationSet)
                    world.Update(Player.PlayerOne.PlayerController.GatherViewState());

                WorldItems.Update(gameTime, gameplayTime);

                if (dead)
                    return;
                // The angle makes a full turn per 24 game hours. At 0:00 the vector is (0, -1,
                // 0.2), at 6:00 (1, 0, 0.2), at 12:00 (0, 1, 0.2); it is normalized afterwards.
                LightDir = new Vector3((float)(Math.Sin(gameplayTime.TimeOfDay.TotalHours / 24 * Math.PI * 2)), -(float)(Math.Cos(gameplayTime.TimeOfDay.TotalHours / 24 * Math.PI * 2)), 0.2f);
                LightDir.Normalize();

                Player.PlayerOne.Update(gameTime);

                WorldItems.MaybePickupItem(Player.PlayerOne, gameplayTime);
                PlayerUpdates();

                ObjectLogger.Update(gameTime, AIRenderList, Player.PlayerOne.PlayerController.Camera.position);

                // The death screen is queued once, because the dead flag makes later frames return
                // earlier, and ResetRespawn clears it again.
                if (Player.PlayerOne.HitPoints <= 0)
                {
                    dead = true;
                    GlobalHelpers.screenManager.AddScreen(new DeathScreen(), null);
                    return;
                }

                #region Update Agent

                if (LifeManager.LifeSystem != null)
                    LifeManager.LifeSystem.Update(gameTime, Player.PlayerOne.Position);
                BulletManager.Update(gameTime, AIRenderList, Player.PlayerOne.PlayerController.Camera.position);

                // Autosave only counts time while the game is active.
                if (gameActive)
                    UpdateAutoSave(gameTime);

                ParticleSystemManager.Manager.PushTasks();

                #endregion

            }
        }

        /// <summary>
        /// Random walk of up to ±0.5 per call, clamped into a 10-wide band just below a target
        /// taken from the world's radiation value at the player. Above 3 the target is blend × 6.66
        /// × 4 (5 gives 133.2, band 123.2..133.2). At 3 or below it is scaled by how far daylight
        /// is above moonlight, 0 at night and 1 in full sun, so at night the band is 0..0 and
        /// radiation drops to 0.
        /// </summary>
        public float GetRadiation(Player player)
        {
            Radiation += (float)(random.NextDouble() - 0.5);

            int blend = world.RadiationAt(player.Position);
            int lblend = world.LightLevelAt(player.Position);

            float blendLevel = 0;
            if (blend > 3)
            {
                blendLevel = (float)blend * 6.66f * 4;
            }
            else
            {
                blendLevel = (float)blend * 6.66f * ((DayLightLevel() - World.MOONINTENSITY) / (1 - World.MOONINTENSITY)) * 4;
            }

            Radiation = MathHelper.Clamp(Radiation, (float)Math.Max(0, blendLevel - 10), (float)blendLevel);
            return Radiation;
        }

        /// <summary>
        /// At most one announcement per frame because of the else-if chain. Each fires on the first
        /// frame of its hour and then not again until a different day of the month, since the day
        /// is stored in _flags. Day-of-month values recur across months, so the check is against
        /// the day number only.
        /// </summary>
        private void PlayerUpdates()
        {
            if (gameplayTime.Hour == 6 && gameplayTime.Day != _flags[0])
            {
                _flags[0] = gameplayTime.Day;
                AudioManager.PlayCue(Prilerel.Audio.SoundType.Instance, GameEmotion.SunRiseTextTimerStart.ToString(), true);
                HudMessages.QueueMessage("Local star rising, prepare for accelerated radiation bombardment.", 20);
            }
            else if (gameplayTime.Hour == 12 && gameplayTime.Day != _flags[1])
            {
                _flags[1] = gameplayTime.Day;
                HudMessages.QueueMessage("Local star has achieved relative orbital zenith.", 20);
                AudioManager.PlayCue(Prilerel.Audio.SoundType.Instance, GameEmotion.MaxSunTextTimerStart.ToString(), true);
            }
            else if (gameplayTime.Hour == 18 && gameplayTime.Day != _flags[2])
            {
                _flags[2] = gameplayTime.Day;
                AudioManager.PlayCue(Prilerel.Audio.SoundType.Instance, GameEmotion.SunSetTextTimerStart.ToString(), true);
                HudMessages.QueueMessage("Local star passing below the horizon.", 20);
            }
            else if (gameplayTime.Hour == 0 && gameplayTime.Day != _flags[3])
            {
                _flags[3] = gameplayTime.Day;
                HudMessages.QueueMessage("Local star has achieved relative orbital nadir", 20);
                AudioManager.PlayCue(Prilerel.Audio.SoundType.Instance, GameEmotion.MidnightTextTimerStart.ToString(), true);
            }
        }

        #region BotStuff

        /// <summary>
        /// Places the pending starting bot once when a non-zero botPosition has been set. Only
        /// single player or the host actually creates it, but every peer marks it placed so the
        /// check stops. Bots are updated from the last index down so RemoveBot on a finished bot
        /// does not shift bots still to be visited.
        /// </summary>
        private void BotUpdate(GameTime gameTime)
        {
            if (!GlobalHelpers.placedBot && GlobalHelpers.botPosition != Vector3.Zero)
            {
                if (!PrilerelNetworkHandler.NetworkHandler.IsNetworkGame || PrilerelNetworkHandler.NetworkHandler.IsHost)
                {
                    _bots.AddBot(new Bot(GlobalHelpers.botPosition, Vector3.Forward, "1", null, PrilerelNetworkHandler.NetworkHandler.ThisGamer));
                }
                GlobalHelpers.placedBot = true;
            }

            int numBots = _bots.BotCount;
            for (int i = numBots - 1; i >= 0; i--)
            {
                Bot bot = _bots.GetBot(i);
                bot.Update(gameTime);
                if (bot.done == true)
                {
                    _bots.RemoveBot(bot);
                }
            }
        }

        #endregion

        #region Input Handling

        /// <summary>
        /// Runs every frame before the pause check, and does nothing while dead. The tutorial
        /// conditions are re-evaluated each frame and call ShowTutorial whenever they hold, reading
        /// tutorial state by index in Shown.
        /// </summary>
        private void HandleInput(GameTime gameTime, bool gameScreenCovered)
        {
            bool isPaused = false;

            if (dead)
                return;

            tutorials.Update(gameTime);
            AwardManager.Update(gameTime);

            if (!gameScreenCovered)
            {
                if (!tutorials.Shown[0])
                    ShowTutorial(TutorialTypes.FirstLoad);
            }

            if (isPaused && Player.PlayerOne.Logger.SessionTime > 30.0)
            {
                if (tutorials.Shown[0])
                    ShowTutorial(TutorialTypes.TrialIntro);
            }

            // Mining1 needs Shown[0] set and Shown[2] clear, plus either a time past 21:00 or
            // Shown[16] together with BeganMining; once Shown[2] is set the else branch requests
            // Mining2 instead.
            if (tutorials.Shown[0] && !tutorials.Shown[2]
                && (gameplayTime.TimeOfDay.TotalHours > 21 || (tutorials.Shown[16] && tutorials.BeganMining)))
            {
                ShowTutorial(TutorialTypes.Mining1);
            }
            else if (tutorials.Shown[2])
                ShowTutorial(TutorialTypes.Mining2);

            if (isPaused && gameplayTime.TimeOfDay.TotalHours > 8)
                ShowTutorial(TutorialTypes.Trial);

            // FirstSunRise is requested between 5:00 and 7:00, BuildShelter from just after
            // midnight to 7:00, and Helmet between 3:00 and 7:00, so several requests can come in
            // the same frame.
            if (gameplayTime.TimeOfDay.TotalHours > 5 && gameplayTime.TimeOfDay.TotalHours < 7)
                ShowTutorial(TutorialTypes.FirstSunRise);

            if (gameplayTime.TimeOfDay.TotalHours > 0 && gameplayTime.TimeOfDay.TotalHours < 7)
                ShowTutorial(TutorialTypes.BuildShelter);

            if(gameplayTime.TimeOfDay.TotalHours > 3)
            {
                if(gameplayTime.TimeOfDay.TotalHours < 7)
                    ShowTutorial(TutorialTypes.Helmet);
            }
        }

        #endregion

        /// <summary>
        /// Unpacks a 16-bit light value as 4-bit channels: bits 12-15 red, 8-11 green, 4-7 blue,
        /// each divided by 15. Example 0xF840 gives (1.0, 0.533, 0.267, 1). The low nibble holds
        /// sunlight and is read by SunLevel instead. A zero level returns an all-zero vector, alpha
        /// included.
        /// </summary>
        public Vector4 LightLevel(Vector3 position)
        {
            int level = world.LightLevelAt(position);

            if (level == 0)
                return new Vector4(0f);

            int r = (level & 0xF000) >> 12;
            int g = (level & 0x0F00) >> 8;
            int b = (level & 0x00F0) >> 4;

            float rf = ((float)r) / 15;
            float gf = ((float)g) / 15;
            float bf = ((float)b) / 15;

            return new Vector4(rf, gf, bf, 1.0f);
        }

        /// <summary>
        /// Uses only the low nibble of the light value, scaled by the time of day. Example: nibble
        /// 15 at noon gives 1.0; at night it gives MOONINTENSITY; nibble 0 gives 0 at any hour.
        /// </summary>
        public float SunLevel(Vector3 position)
        {
            int level = world.LightLevelAt(position);

            level = level & 15;

            if (level == 0)
                return 0f;

            return ((float)level) / 15 * DayLightLevel();
        }

        /// <summary>
        /// A radiation value of 3 or less defers to sunlight, so exposure follows the sun there.
        /// Above 3, the low nibble is scaled to 0..4: 9 gives 9 / 15 × 4 = 2.4.
        /// </summary>
        public float RadiationLevel(Vector3 position)
        {
            int level = world.RadiationAt(position);

            if (level <= 3)
                return SunLevel(position);

            level = level & 15;

            return ((float)level) / 15 * 4;
        }


        public bool ValidWorldPositin(Vector3 position)
        {
            return world.ValidWorldPosition(position);
        }

        /// <summary>
        /// Piecewise over the hour of day: moonlight before morning twilight and after dark, 1
        /// between dawn and dusk. In the ramps the level changes by (1 - MOONINTENSITY) per game
        /// hour. Example: half an hour after MORNINGTWILIGHTSTART it is 0.5 × (1 - m) + m, and it
        /// reaches 1 one hour after that start.
        /// </summary>
        public float DayLightLevel()
        {
            double timeOfday = gameplayTime.TimeOfDay.TotalHours;

            if (timeOfday < World.MORNINGTWILIGHTSTART)
            {
                return World.MOONINTENSITY;

            }
            else if (timeOfday < World.DAWNSTART)
            {
                double delta = (timeOfday - World.MORNINGTWILIGHTSTART);

                return (float)(delta * (1 - World.MOONINTENSITY)) + World.MOONINTENSITY;
            }
            else if (timeOfday < World.DUSKSTART)
            {
                return 1f; //sun 

            }
            else if (timeOfday < World.DARKSTART)
            {
                double delta = 1 - (timeOfday - World.DUSKSTART);

                return (float)(delta * (1 - World.MOONINTENSITY)) + World.MOONINTENSITY;
            }
            else
            {
                return World.MOONINTENSITY;
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Opaque terrain is drawn first, then items, sky, planets, aurora, atmosphere, bots, door
        /// glow, players and mobs. Glass terrain, glass cubes, glow cubes and particles follow,
        /// after the opaque geometry they blend over. The HUD comes last, and the render list is
        /// handed back to the world at the end. The frustum is built from the local camera each
        /// frame.
        /// </summary>
        public void Draw(GameTime gameTime, bool ShowHud)
        {
            if (IsQuitting || world == null)
                return;

            Matrix VP = Player.PlayerOne.Camera.viewMatrix * Player.PlayerOne.Camera.projectionMatrix;
            _drawFrustrum.Update(ref VP);

            float dtime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            world.GetRenderList(ref _mRenderList);

            float dayLightLevel = DayLightLevel();

            float lightLevel;
            Vector4 lightColor = Player.PlayerOne.GetLightColor(out lightLevel);

            EffectsHelper.RenderVChunks(Player.PlayerOne.PlayerController.Camera, _mRenderList,
                Player.PlayerOne.PersonalDown, dayLightLevel, Brightness, lightColor, lightLevel, LightDir, _drawFrustrum);

            WorldItems.DrawWorldItems(gameTime, Player.PlayerOne, Brightness, _drawFrustrum);
            SkySphere.Draw(Player.PlayerOne.PlayerController, DayLightLevel(), (float)gameplayTime.TimeOfDay.TotalHours);
            
            PlanetRenderer.Draw(Player.PlayerOne.PlayerController, (float)gameplayTime.TimeOfDay.TotalHours);
            AuroraRenderer.DrawAurora(gameTime, Player.PlayerOne.PlayerController);
            
            SkySphere.DrawAtmosphere(Player.PlayerOne.PlayerController, DayLightLevel(), (float)gameplayTime.TimeOfDay.TotalHours);

            BotModel.RenderBots(Player.PlayerOne.PlayerController.Camera.viewMatrix, Player.PlayerOne.PlayerController.Camera.projectionMatrix, _bots, Player.PlayerOne.PlayerController.Camera.position, gameTime);

            for (int i = 0; i < WorldItems.doorFrameList.Count; i++)
            {
                if (WorldItems.doorFrameList[i] != null)
                {
                    WorldItems.doorFrameList[i].DrawDoorGlowCubes(Player.PlayerOne, gameTime);
                }
            }
            
            ObjectLogger.Draw(Player.PlayerOne.PlayerController.Camera);

            DrawPlayers(Player.PlayerOne.Camera, gameTime);


            // AIRenderList is replaced here and read by ObjectLogger and BulletManager in the next
            // Update. Mobs are updated in Draw, then culled with radius 3 using positions relative
            // to the player, so the frustum test works in player-relative space.
            if (LifeManager.LifeSystem != null)
            {
                AIRenderList = LifeManager.LifeSystem.GetRenderList();
                for (int i = 0; i < AIRenderList.Count; i++)
                {
                    SMEntityBase ent = AIRenderList[i] as SMEntityBase;
                    if (ent != null)
                    {
                        ent.Update(gameTime);

                        if (_drawFrustrum.CullTest(ent.Position - Player.PlayerOne.Position, 3) != Frustrum.CullResult.Outside)
                            ent.Draw(Player.PlayerOne, this);
                    }
                }
            }
                
            BulletManager.Render(Player.PlayerOne.PlayerController.Camera);

            EffectsHelper.RenderGlassVChunks(Player.PlayerOne.PlayerController.Camera, _mRenderList,
                Player.PlayerOne.PersonalDown, dayLightLevel, Brightness, lightColor, lightLevel, LightDir, _drawFrustrum);
            EffectsHelper.RenderVoxelCubesGlass(Player.PlayerOne.PlayerController.Camera.viewMatrix, Player.PlayerOne.PlayerController.Camera.projectionMatrix, Player.PlayerOne.PlayerController.Camera.position);

            if (GlowCubeAnimate.RenderReady)
                EffectsHelper.RenderGlowCubes(Player.PlayerOne.PlayerController.Camera);

            ParticleSystemManager.Manager.Draw(dtime, Player.PlayerOne.PlayerController.Camera.psViewMatrix, Player.PlayerOne.PlayerController.Camera.projectionMatrix);

            //Draw the players hud.
            if (ShowHud)
                Player.PlayerOne.Draw(gameTime, Brightness);

            world.PostRenderSwap(ref _mRenderList);
        }

        /// <summary>
        /// Draws every avatar in the snapshot taken during Update except the local player.
        /// </summary>
        public void DrawPlayers(Camera camera, GameTime gameTime)
        {
            for (int i = 0; i < this._avatarSnapshot.Length; i++)
            {
                PlayerBase other = this._avatarSnapshot.UnsafeAccess(i) as PlayerBase;
                if (other != null && other != Player.PlayerOne)
                {
                    other.DrawPlayer(camera, gameTime, 0f, Vector3.Zero, Vector4.Zero);
                }
            }
        }

        /// <summary>
        /// The developer check result is cached in isDev, where -1 means not yet computed, so it
        /// runs once per avatar. Names are centered by shifting left half their measured width and
        /// drawn red for developers.
        /// </summary>
        public void DrawPlayerNames(SpriteBatch sb)
        {
            for (int i = 0; i < this._avatarSnapshot.Length; i++)
            {
                PlayerBase other = this._avatarSnapshot.UnsafeAccess(i) as PlayerBase;
                if (other != null && other != Player.PlayerOne)
                {

                    if (other.isDev == -1)
                        other.isDev = other.GamerTag.IsDeveloper() ? 1 : 0;

                    if (other.GamerTag != null)
                    {
                        float len = GameFonts.MediumFont.MeasureString(other.GamerTag).X;

                        sb.DrawString(GameFonts.MediumFont, other.GamerTag, other.screenPosition - new Vector2(len / 2, 0), other.isDev == 1 ? Color.Red : other.ScreenNameColor);
                    }
                }
            }
        }

        #endregion

        #region Quit Methods

        /// <summary>
        /// Clears only the depth buffer; the color argument has no effect with this option.
        /// </summary>
        public void Clear()
        {
            graphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1, 0);
        }

        /// <summary>
        /// When the network handler reports a network save in progress, a gather screen is shown
        /// instead of quitting; otherwise the session ends at once without a save.
        /// </summary>
        public void GatherQuit()
        {
            if (PrilerelNetworkHandler.NetworkHandler.HandleNetworkSave(Player.PlayerOne))
            {
                AddScreen(new QuitGatherScreen());
                return;
            }
            else
            {
                Quit(true);
            }
        }

        /// <summary>
        /// Start time of a host exit, checked against the 30-second limit in HostExitUpdate; it
        /// only matters once Quit has set it.
        /// </summary>
        DateTime speedTimmer = DateTime.MaxValue;
        /// <summary>
        /// Guards _available and _hostSavingClients, which the client-save threads change.
        /// </summary>
        object _debugmessageslock = new object();

        public void Quit()
        {
            Quit(false);
        }

        /// <summary>
        /// Three outcomes. If dontShowScreen is set or a network save is being handled, the game
        /// resets without saving. A network host instead begins a staged exit: it counts remote
        /// gamers, broadcasts an end-game message and leaves the final save to HostExitUpdate. Any
        /// other player saves and stops the world in the background.
        /// </summary>
        private void Quit(bool dontShowScreen)
        {
            if (dontShowScreen || PrilerelNetworkHandler.NetworkHandler.HandleNetworkSave(Player.PlayerOne))
            {
                IsQuitting = true;
                GameManager.ResetGame();
                return;
            }

            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                IsQuitting = false;
                _hostExiting = true;
                _available = PrilerelNetworkHandler.NetworkHandler.NumberOfRemoteGamers;

                NetworkMessage msg = HostEndGameMessage.PackMessage();
                msg.Broadcast = true;
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                msg.Gamer_To = null;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
                speedTimmer = DateTime.UtcNow;
            }
            else
            {
                IsQuitting = true;
                Save(true);
            }
        }

        /// <summary>
        /// Called while a host is exiting. It keeps the world updating with the screen treated as
        /// covered, then does the final save once every client save has finished and every counted
        /// client has been saved, or after 30 seconds.
        /// </summary>
        public void HostExitUpdate(GameTime gameTime)
        {
            if (!_hostExiting)
                return;

            Update(gameTime, true, true);

            bool avail = false;
            lock (_debugmessageslock)
            {
                avail = _hostSavingClients == 0 && !(_available > 0);
            }

            double timeElapsed = (DateTime.UtcNow - speedTimmer).TotalSeconds;
            bool timeOut = timeElapsed > 30;

            if (avail || timeOut)
            {
                IsQuitting = true; 
                Save(true);
                _hostExiting = false;
            }
        }

        /// <summary>
        /// Returns at once while already saving or after StopWorld. Each snapshot is built on the
        /// calling thread in its own try, so one failing leaves only that one null and the rest are
        /// still written. The writing runs on a new thread; IsSaving stays true until that thread's
        /// finally clears it, which blocks overlapping saves.
        /// </summary>
        public void Save(bool quitWorld)
        {
            if (IsStopping || IsSaving)
                return;

            IsSaving = true;

            PlayerIO playerLists = null;
            BotScriptIOList bscLists = null;
            WorldIO worldLists = null;
            BotIOList botLists = null;
            AwardListIO awardList = null;
            TutorialListIO tutList = null;


            try
            {
                playerLists = new PlayerIO(Player.PlayerOne);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            try
            {
                worldLists = new WorldIO(true);

            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            try
            {
                botLists = new BotIOList(_bots);

            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            try
            {
                bscLists = new BotScriptIOList(botPrograms);

            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            try
            {
                awardList = new AwardListIO(AwardManager.AwardLookup);


            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            try
            {
                tutList = new TutorialListIO(tutorials);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }

            try
            {
                ThreadStart ts = () =>
                {
                    _saveWorld(playerLists, worldLists, botLists,
                        bscLists, awardList, tutList, _terrainSystem.BiomeTypeLog, quitWorld);
                };

                Thread t = new Thread(ts);
                t.Start();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        /// <summary>
        /// Runs on the save thread and writes nothing in trial mode. Saved parts are written in a
        /// fixed order, then the lock log and biome log, and finally the world itself, which also
        /// stops the session when quitWorld is set. The script list is written only when it has at
        /// least one entry.
        /// </summary>
        private void _saveWorld(PlayerIO playerLists, WorldIO worldLists, 
            BotIOList botLists, BotScriptIOList bscLists, AwardListIO awardList, 
            TutorialListIO tutList, BiomeTypeLogger biomeTypeLogger, bool quitWorld)
        {
            try
            {
                if (GlobalHelpers.IsTrial == false)
                {
                    if (playerLists != null)
                        playerLists.Save(WorldName);

                    if (worldLists != null)
                    {
                        worldLists.SerializeVersion = 3;
                        worldLists.Save(WorldName);
                    }

                    if (botLists != null)
                        botLists.Save(WorldName);

                    if (bscLists != null && bscLists.BotScriptList.Count() > 0)
                        bscLists.Save(WorldName);

                    if (awardList != null)
                        awardList.Save(WorldName);

                    if (tutList != null)
                        tutList.Save(WorldName);

                    try
                    {
                        VLockChangeLog.Save();
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex);
                    }

                    if (biomeTypeLogger != null)
                        biomeTypeLogger.Save(WorldName);

                    try
                    {
                        _saveWorldFromQuit(quitWorld);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            finally
            {
                IsSaving = false;
            }


        }

        /// <summary>
        /// World save failures are logged and do not prevent StopWorld when quitting.
        /// </summary>
        private void _saveWorldFromQuit(bool quitWorld)
        {
            try
            {
                this.world.SaveWorld(quitWorld);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }

            if (quitWorld)
            {
                try
                {
                    StopWorld(true);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                }
            }
        }

        /// <summary>
        /// Runs only once, since IsStopping makes later calls return and also turns IsReady false.
        /// With block set it polls every 10 ms until the world reports its save finished, then
        /// stops the world, flushes voxel lock data and clears the static player and spawn state.
        /// Any exception stops the remaining teardown but is only logged.
        /// </summary>
        public void StopWorld(bool block)
        {
            if (IsStopping)
                return;

            try
            {
                IsStopping = true;
                
                StopSounds();

                if (block == true)
                {
                    while (world.SavePercent() != 1)
                    {
                        Thread.Sleep(10);
                    }
                }
                world.Stop();

                StorageContainerIO.DeInit();
                VLockChangeLog.FlushLog();
                VoxelLock.Flush();

                Player.PlayerOne = null;
                GlobalHelpers.SpawnHeight = 0;
                GlobalHelpers.SpawnHeightSet = false;

                LifeManager.StopLifeSystem();
                ObjectLogger.DeInit();
                GameObjects.Players.PlayerSystem.ResetPlayers();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        private void StopSounds()
        {
            try
            {
                _bots.StopSound();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
            try
            {
                AudioManager.StopScreenSounds();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        #endregion

        #region Network

        /// <summary>
        /// Also true when there is no world, so callers treat a missing world like the error voxel
        /// value 254.
        /// </summary>
        public bool IsErrorVoxel(Vector3 position)
        {
            return world == null || world.VoxelAt(position) == 254;
        }

        /// <summary>
        /// The voxel value at the position indexes the codex's Walkable table.
        /// </summary>
        public bool IsWalkable(Vector3 position)
        {
            var vc = VET_TerrainSystem._voxelCodex;

            int val = (int)world.VoxelAt(position);

            return vc.Walkable[val];
        }

        /// <summary>
        /// Placement is refused on a voxel the local player occupies or on a Core voxel.
        /// </summary>
        public bool CanPlace(Vector3i worldPosition)
        {
            return !(Player.PlayerOne.PlayerController.IsPlayerVoxel(worldPosition)
                || (VoxelType)world.VoxelAt(worldPosition) == VoxelType.Core);
        }

        public void DropList(IEnumerable<BaseItem> items, Vector3 position, Vector3 launchVector)
        {
            WorldItems.DropList(items, position, launchVector, gameplayTime);
        }

        public void Drop(BaseItem item, Vector3 position, Vector3 launchVector)
        {
            WorldItems.Drop(item, position, launchVector, gameplayTime);
        }

        public void DropItem_DROP_FromNetwork(DropItemMessage_Drop msg, PrilerelNetworkGamer from)
        {
            WorldItems.DropItem_DROP_FromNetwork(msg, from, gameplayTime);
        }

        public void DropItem_ACK_FromNetwork(DropItemMessage_ACK msg)
        {
            WorldItems.DropItem_ACK_FromNetwork(msg, gameplayTime);
        }

        /// <summary>
        /// Starts at 1 and adds the processing power of each core that lies within 30 units on the
        /// XZ plane (900 is 30 squared), or that sits in range of a relay that also covers the
        /// queried position. Example: from (0,0), a core at (20,20) has distance squared 800 and
        /// counts; one at (40,0) has 1600 and counts only through such a relay. Each core is added
        /// at most once because of the continue.
        /// </summary>
        public int GetProcessingPower(Vector2 worldPosition)
        {
            int power = 1;
            List<Relay> relays = WorldItems.PowerGrid.Relays.Where((relay) => { return relay.InRange(worldPosition); }).ToList<Relay>();
            var cores = WorldItems.ItemsInWorld.GetAllItemsAsList(typeof(Core));
            for (int i = 0; i < cores.Count; i++)
            {
                if (cores[i] is Core)
                {
                    Core core = cores[i] as Core;
                    Vector2 position = new Vector2(core.Position.X, core.Position.Z);
                    if ((worldPosition - position).LengthSquared() <= 900)
                    {
                        power += core.ProcessingPower;
                        continue;
                    }
                    if (relays.Any((relay) => { return relay.InRange(position); }))
                    {
                        power += core.ProcessingPower;
                        continue;
                    }

                }
            }
            return power;
        }

        public IInteractive GetInteractive(Vector3i target)
        {
            return GetInteractive(target, false);
        }

        /// <summary>
        /// A voxel item at the target wins; with voxelOnly nothing else is checked. Otherwise the
        /// first bot whose integer position equals the target is returned, or null.
        /// </summary>
        public IInteractive GetInteractive(Vector3i target, bool voxelOnly)
        {
            VoxelTypeItem vti = WorldItems.ItemsInWorld.FindItem(target) as VoxelTypeItem;
            if (vti != null)
                return vti as IInteractive;

            if (voxelOnly)
                return null;

            for (int i = 0; i < _bots.BotCount; i++)
            {
                Bot b = _bots.GetBot(i);
                if (b.iPosition == target)
                    return b;
            }

            return null;
        }

        #region host issues
        int solution = 0;
        /// <summary>
        /// False until the world's initial load has finished. True when any other avatar is closer
        /// than maxRange to the position. Otherwise a rotating counter lets every fifth such call
        /// through: starting from 0 the calls return false, false, false, false, true, and then
        /// repeat.
        /// </summary>
        public bool CheckSanity(Vector3 msgPos, int maxRange)
        {
            if (world == null || world.InitalLoadFinished == false)
                return false;

            for (int i = 0; i < this._avatarSnapshot.Length; i++)
            {
                PlayerBase other = this._avatarSnapshot.UnsafeAccess(i) as PlayerBase;
                if (other != null && other != Player.PlayerOne 
                    && (Vector3.DistanceSquared(other.Position, msgPos) < maxRange * maxRange))
                {
                    return true;
                }
            }

            solution = (solution + 1) % 5;

            return solution == 0;
        }

        #endregion

        /// <summary>
        /// Switches items and bots to host mode when a network session starts from this game.
        /// </summary>
        public void GameStarted()
        {
            WorldItems.InitNetworkGameAsHost(Player.PlayerOne);
            _bots.InitNetworkGameAsHost(Player.PlayerOne);

            HudMessages.QueueMessage("[NETWORK GAME]");
        }

        /// <summary>
        /// Tells every open ConnectingScreen that the join succeeded.
        /// </summary>
        public void GameJoined()
        {
            var screens = _screenManager.GetScreens();

            foreach (var screen in screens)
            {
                if (screen is ConnectingScreen)
                {
                    (screen as ConnectingScreen).OnJoin(true);
                }
            }
        }

        /// <summary>
        /// Ends the session without saving, then shows the end reason in a message box.
        /// </summary>
        public void SessionEnded(string endReason)
        {
            Quit(true);
            MessageBox box = MessageBox.CreateOk("Disconnected", endReason, -1);
            AddScreen(box);
        }

        /// <summary>
        /// Remote gamers still to be saved during a host exit; each finished client save lowers it.
        /// </summary>
        private int _available = 0;
        /// <summary>
        /// Client saves whose threads have not yet finished.
        /// </summary>
        private int _hostSavingClients = 0;

        /// <summary>
        /// Rebuilds the remote player from the received message and saves it on its own thread. The
        /// counter goes up under the lock before the thread starts, so HostExitUpdate never sees
        /// zero while the save is pending.
        /// </summary>
        public void HostAutoSavesClient(NetworkMessage playerData)
        {
            Player player = new Player(playerData.Gamer_From, playerData);
            PlayerIO playerLists = new PlayerIO(player, playerData.Gamer_From);

            lock (_debugmessageslock)
            {
                _hostSavingClients++;
            }
            Thread netSave = new Thread(() => { this.netHostSave(playerLists); });
            netSave.Start();


            HudMessages.QueueMessage(string.Format("[SAVING {0}]", playerLists.GetNetworkGamerTag()));
        }

        /// <summary>
        /// Writes into the Network folder under the world name, then lowers both counters together
        /// under the same lock HostExitUpdate reads.
        /// </summary>
        private void netHostSave(PlayerIO playerLists)
        {
            playerLists.Save(string.Format("{0}\\Network", WorldName));

            lock(_debugmessageslock)
            {
                _hostSavingClients--;
                _available--;
            }
        }

        public static void AnnouncePlayer(PlayerBase player)
        {
            if (player != null && player.GamerTag != null)
                HudMessages.QueueMessage(string.Format("[Network] Player {0} has connected.", player.GamerTag));
        }

        /// <summary>
        /// The avatar is looked up by its cleaned gamertag, as avatars are stored; a gamer with no
        /// matching avatar only gets the disconnect message.
        /// </summary>
        public void RemoveNetworkPlayer(PrilerelNetworkGamer removeGamer)
        {
            HudMessages.QueueMessage(string.Format("[Network] Player {0} has disconnected.", removeGamer.Gamertag));

            Player remove = WorldAvatarList.WorldAvatars.FindAvatar(
                StringCleaner.GetCleanString(removeGamer.Gamertag, GameFonts.MediumFont)) as Player;

            if (remove != null)
            {
                GameObjects.Players.PlayerSystem.RemoveNetworkPlayer(remove);

                LifeManager.LifeSystem.RemovePlayer(remove);
            }
        }

        /// <summary>
        /// Finds the door frame by exact position and operates it; messages for an unknown position
        /// are ignored. InteractDoorNetwork below searches the same way.
        /// </summary>
        public void OperateDoor(DoorOperateMsg dopMsg)
        {
            int target;
            for (target = 0; target < WorldItems.doorFrameList.Count; target++)
            {
                if (WorldItems.doorFrameList[target].Position == dopMsg.Position)
                {
                    break;
                }
            }
            if (target == WorldItems.doorFrameList.Count)
            {
                return;
            }
            WorldItems.doorFrameList[target].OperateDoor(dopMsg.Position, false);

        }

        public void InteractDoorNetwork(DoorInteractMsg msg)
        {
            int target;
            for (target = 0; target < WorldItems.doorFrameList.Count; target++)
            {
                if (WorldItems.doorFrameList[target].Position == msg.Position)
                {
                    break;
                }
            }
            if (target == WorldItems.doorFrameList.Count)
            {

                return;
            }
            WorldItems.doorFrameList[target].InteractDoorNetwork(msg);
        }

        #endregion

        #region AutoSave
        /// <summary>
        /// Skipped in trial mode. After more than 600 seconds of active play it saves locally, but
        /// only when the network handler did not take over the save and a storage device exists.
        /// The timer restarts either way, so a skipped save waits another full interval.
        /// </summary>
        private void UpdateAutoSave(GameTime gameTime)
        {
            if (GlobalHelpers.IsTrial)
                return;

            LastAutoSaveTime += gameTime.ElapsedGameTime.TotalSeconds;

            if (LastAutoSaveTime > AUTOSAVE_INTERVAL_SECONDS)
            {
                bool c = PrilerelNetworkHandler.NetworkHandler.HandleNetworkSave(Player.PlayerOne);
                if (c == false && StorageContainerIO.DeviceExists)
                {
                    Save(false);
                }
                LastAutoSaveTime = 0;
            }

        }
        #endregion

        #region Statics
        /// <summary>
        /// Null while no session is running.
        /// </summary>
        public static PowerGrid GetGrid()
        {
            GameWorld gw = GAMEWORLD;
            if (gw == null)
                return null;

            return gw.WorldItems.PowerGrid;
        }

        /// <summary>
        /// False for a null position; otherwise any voxel other than Empty or Core can be targeted,
        /// read through the static World.WORLD rather than this instance.
        /// </summary>
        public static bool CanTarget(Vector3i? position)
        {
            if (position == null)
                return false;

            VoxelType type = (VoxelType)World.WORLD.VoxelAt(position.Value);

            return type != VoxelType.Empty && type != VoxelType.Core;
        }
        #endregion
    }
}
