/*
 * A full-screen screen that takes over from all other screens while a world is loaded, saved,
 * joined over the network or converted from other files, drawing rotating rings and a status line.
 * Static entry points clear the ScreenManager and push a new instance in one LoadingState. Draw
 * raises _loadingIsSlow once the screen is active, and Update does no work until then. Update then
 * polls the work for the current state and, when it is done, swaps in the gameplay screen or
 * resets the game. Join collects host messages through SyncUpdate and then switches to Load. A
 * finished conversion starts a normal load through LoadSave.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Prilerel.Screens;
using Prilerel;
using Prilerel.TerrainSystem;
using Prilerel.Network;
using SpaceMiner.XM_TerrainSystem;
using SpaceMiner.Screens;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.Networking;
using SpaceMiner.Networking.GameState;
using System.Collections.Generic;
using System.Text;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects.Items.Modules;
#endregion

namespace SpaceMiner
{
    // The loading screen coordinates transitions between the menu system and the
    // game itself. It loads, saves, converts or synchronizes the world while
    // showing an animation and the current progress.
    public class LoadingScreen : GameScreen
    {
        #region Enums
        /// <summary>
        /// Selects the branch in Update, the text in UpdateLoadText and the measured text size in
        /// CurrentState. None is the starting value and is set when conversion completes; Update
        /// handles it in the same branch as Load.
        /// </summary>
        private enum LoadingState
        {
            None,
            Load,
            Save,
            Join,
            Convert
        }
        #endregion

        #region Fields
        /// <summary>
        /// Milliseconds between steps of the dot animation for Save and Join. _deltaTime starts at
        /// this value, so the first elapsed frame already exceeds it and sets the text at once.
        /// </summary>
        private const int _loadingDelay = 400;

        /// <summary>
        /// Latched true by Draw once the screen is active; until then Update returns right after
        /// the base update.
        /// </summary>
        private bool _loadingIsSlow;
        /// <summary>
        /// Reused status line drawn at the centre; UpdateLoadText rewrites it in place.
        /// </summary>
        private StringBuilder _statusTextBuilder = new StringBuilder(15);
        private LoadingState _State = LoadingState.None;
        private readonly GameplayScreen _gamePlayScreen;
        private readonly SpriteFont _smallFont = XenoMinerFonts.MediumDigitalFont;
        private readonly Texture2D _backgroundTexture = PrilerelResources.Background;
        private readonly Texture2D copyRightTexture = PrilerelResources.TitleCopyright;

        /// <summary>
        /// Half the scaled size of the widest text the state can show, subtracted from the viewport
        /// centre to centre the status line.
        /// </summary>
        private Vector2 _smallStringSize;
        /// <summary>
        /// Last load percent written to the text; starting at -1 makes even 0% trigger the first
        /// write.
        /// </summary>
        private int _statusTextCount = -1;
        private int _deltaTime = _loadingDelay;

        /// <summary>
        /// Dots appended to "Saving" or "Synching Data", cycling 1, 2, 3.
        /// </summary>
        private int _dotCount = 0;


        /// <summary>
        /// Starting angles in radians of the two outer rings, a third of a turn and three quarters
        /// of a turn.
        /// </summary>
        private float _outter1Rot = (MathHelper.TwoPi / 3F);
        private float _outter2Rot = MathHelper.Pi * 1.5F;
        /// <summary>
        /// Life-mode flag sent by the host during Join, held until DoJoinLoad passes it to the life
        /// manager.
        /// </summary>
        private bool NewLifeMode = true;

        private Texture2D inner_Rings;
        private Vector2 inner_Rings_Origin;

        private Texture2D outter_Rings1;

        private Texture2D outter_Rings2;

        private Vector2 viewPortCenter;

        /// <summary>
        /// Static so it carries over from LoadNew to the Update that finishes the load; cleared
        /// after the new world's first save.
        /// </summary>
        private static bool newWorld;

        /// <summary>
        /// This and the next two fields are set only by the conversion constructor and read when
        /// conversion finishes.
        /// </summary>
        private PlayerIndex playerIndex;
        private ScreenManager screenManager;
        private WorldIOManager worldIOManager;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor for Load, Save and Join; screen is null when SaveGame creates it.
        /// </summary>
        private LoadingScreen(LoadingState state, GameplayScreen screen)
        {
            CurrentState = state;
            _gamePlayScreen = screen;
            
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Conversion constructor: makes a WorldIOManager for the current world name, syncs world
        /// items and starts converting the given files with a RockLavaTerrainGenerator. Progress is
        /// polled by Update and UpdateLoadText; _gamePlayScreen stays unset here.
        /// </summary>
        private LoadingScreen(LoadingState state, PlayerIndex playerIndex, ScreenManager screenManager, List<String> vlockFiles)
        {
            CurrentState = state;
            this.playerIndex = playerIndex;
            this.screenManager = screenManager;

            worldIOManager = new WorldIOManager(GlobalHelpers.worldName);

            WorldData.SyncWorldItems();

            worldIOManager.StartConversion(vlockFiles, new RockLavaTerrainGenerator());
        }

        /// <summary>
        /// Setting the state also measures the longest text that state can show, such as "Loading:
        /// 100%" rather than the current percent, so the centring offset stays fixed while the
        /// digits change.
        /// </summary>
        private LoadingState CurrentState
        {
            get
            {
                return _State;
            }
            set
            {
                _State = value;
                switch(_State)
                {
                    case LoadingState.Save:
                        _smallStringSize = _smallFont.MeasureString("Saving...");
                        break;
                    case LoadingState.Join:
                        _smallStringSize = _smallFont.MeasureString("Synching Data...");
                        break;
                    case LoadingState.Convert:
                        _smallStringSize = _smallFont.MeasureString("Converting: 100%");
                        break;
                    default:
                        _smallStringSize = _smallFont.MeasureString("Loading: 100%");
                        break;
                }

                // Halved, then scaled: a 200 by 30 measure at Scale 1 gives an offset of 100 by
                // 15.
                _smallStringSize = _smallStringSize / 2 * GameScreen.Scale;
            }
        }

        public override void LoadContent()
        {
            inner_Rings = Content.Load("Inner_Rings");
            outter_Rings1 = Content.Load("Outter_Rings1");
            outter_Rings2 = Content.Load("Outter_Rings2");

            // The inner ring's centre is also passed as the origin for both outer rings in Draw.
            inner_Rings_Origin = new Vector2(inner_Rings.Width / 2f, inner_Rings.Height / 2f);

            // Centre of the viewport in pixels; rings and status text are placed relative to it.
            viewPortCenter = new Vector2(Viewport.Width / 2f, Viewport.Height / 2f);
        }

        /// <summary>
        /// Creats a new world and loads it.
        /// </summary>
        /// <param name="screen"></param>
        public static void LoadNew(GameplayScreen screen)
        {
            // Raised before the screen is pushed so Update saves the world once its initial load
            // finishes.
            newWorld = true;
            LoadScreen(screen.ScreenManager, LoadingState.Load, screen.ControllingPlayer, screen);
        }

        public static void LoadJoin(GameplayScreen screen)
        {
            // Join begins by syncing with the host; DoJoinLoad moves the screen to Load when all
            // data has arrived.
            LoadScreen(screen.ScreenManager, LoadingState.Join, screen.ControllingPlayer, screen);
        }

        public static void LoadSave(GameplayScreen screen)
        {
            // Same as LoadNew without the save after loading; also used when a conversion
            // finishes.
            LoadScreen(screen.ScreenManager, LoadingState.Load, screen.ControllingPlayer, screen);
        }

        public static void SaveGame(ScreenManager screenManager)
        {
            // No gameplay screen or player is given; Update only waits for saving to end and
            // resets the game.
            LoadScreen(screenManager, LoadingState.Save);
        }

        public static void ConvertSave(ScreenManager screenManager, PlayerIndex playerIndex, List<String> vlockFiles)
        {
            LoadScreen(screenManager, LoadingState.Convert, playerIndex, vlockFiles: vlockFiles);
        }

        /// <summary>
        /// Clears the current screens and creates a loading screen.
        /// </summary>
        private static void LoadScreen(ScreenManager screenManager, LoadingState state,
            PlayerIndex? playerIndex2 = null, GameplayScreen screen = null, List<String> vlockFiles = null)
        {
            // Tell all the current screens to transition off.
            screenManager.ClearScreens(false);
            screenManager.DrawCursor = false;

            LoadingScreen loadingScreen = null;

            if(state == LoadingState.Convert)
            {
                // Reads playerIndex2.Value, so the Convert state needs a player index; ConvertSave
                // supplies one.
                loadingScreen = new LoadingScreen(state, playerIndex2.Value, screenManager, vlockFiles); 
            }
            else
            {
                // Both Load/Join and Save take this constructor; Save passes a null screen.
                loadingScreen = new LoadingScreen(state, screen);
            } 

            // Insert the loading screen into the screen manager.
            screenManager.AddScreen(loadingScreen, playerIndex2);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base update runs the transition even before any loading work starts.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // No work until Draw has shown at least one frame.
            if(!_loadingIsSlow)
                return;

            switch(_State)
            {
                case LoadingState.Load:
                // None shares this branch with Load.
                default:
                    {
                        GameWorld world = GameWorld.GAMEWORLD;

                        if(world.world.InitalLoadFinished)
                        {
                            // The loading screen removes itself and initializes the gameplay
                            // screen before that screen is added.
                            ScreenManager.RemoveScreen(this);
                            _gamePlayScreen.Initialize();
                            ScreenManager.AddScreen(_gamePlayScreen, ControllingPlayer);
                            if(newWorld)
                            {
                                // A new world is saved once right after its first load, then the
                                // static flag is cleared for later loads.
                                GameWorld.GAMEWORLD.Save(false);
                                newWorld = false;
                            } 
                        }
                        else
                        {
                            // Advances the progress that GetLoadPercent reports to UpdateLoadText.
                            GameWorld.UpdateLoadProgress();
                        }
                        break;
                    }
                case LoadingState.Save:
                    {
                        GameWorld world = GameWorld.GAMEWORLD;
                        // Waits until a world exists, is no longer saving and the host is not
                        // exiting before resetting.
                        if(world != null && !world.IsSaving && !world.IsHostExiting)
                        {
                            GameManager.ResetGame();
                        }
                        break;
                    }
                case LoadingState.Join:
                    {
                        // Updates the network state each frame so that incoming sync messages
                        // reach SyncUpdate.
                        Networking.GameState.NetworkGameState.NETWORKGameState.Update(gameTime);
                        DoJoinLoad();
                        break;
                    }
                case LoadingState.Convert:
                    {
                        // Only an exact 1f counts as finished.
                        float per = worldIOManager.ConversionPercent();
                        if(per == 1f)
                        {
                            // Written directly rather than through CurrentState, so no text is
                            // remeasured and later updates leave this branch.
                            _State = LoadingState.None;
                            worldIOManager.FinalizeConvert();

                            // The stored manager and player build the new gameplay screen. The
                            // fields are then cleared. LoadSave pushes a fresh LoadingScreen in
                            // the Load state.
                            GameplayScreen screen = new GameplayScreen(screenManager, playerIndex, true);
                            screenManager = null;
                            worldIOManager = null;

                            LoadSave(screen);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Receives host messages once DoJoinLoad has registered this screen. Each known code
        /// stores one piece of data and raises its flag; other codes are ignored, and a repeated
        /// code overwrites the earlier value.
        /// </summary>
        public void SyncUpdate(NetworkMessage msg)
        {
            switch(msg.Code)
            {
                case NetCode.LifeModeSetting:
                    NewLifeMode = UpdateGameSettings.UnPack(msg);
                    _lifeModeReceived = true;
                    break;
                case NetCode.WorldInfo:
                    WorldInfo wInfo = WorldInfo.UnPack(msg);
                    GlobalHelpers.GamePlayTimeTemp = wInfo.Time;
                    GlobalHelpers.WorldSeed = wInfo.WorldSeed;
                    GlobalHelpers.WorldId = wInfo.WorldId;
                    GlobalHelpers.Spawn = wInfo.Spawn;
                    GlobalHelpers.SpawnHeight = wInfo.SpawnHeight;
                    GlobalHelpers.worldName = PrilerelNetworkHandler.GetSaveLocation(wInfo.WorldId);
                    // The world info carries the terrain system as a number, cast here to the
                    // terrain version enum.
                    Xenominer_TerrainSystem._TerrainVersion = (Xenominer_TerrainSystem.TerrainVersion)wInfo.TerrainSystemType;
                    _worldInfoReceived = true;
                    break;
                case NetCode.VLockChangeLog:
                    VLockChangeLogMsg.UnPack(msg);
                    _vlockChangeLogReceived = true;
                    break;
                case NetCode.Player:
                    // The raw message is kept because both PlayerSystem.GetPlayer and
                    // LoadPlayerContainments read it later.
                    _playerData = msg;
                    _playerDataReceived = true;
                    break;
                case NetCode.WorldItemsSync:
                    _syncWorldItemsMessage = SyncWorldItemsMessage.UnPackMessage(msg);
                    _worldItemsReceived = true;
                    break;
                case NetCode.BiomeTypeLog:
                    _biomeTypeLog = BiomeTypeLogMessage.UnPack(msg);
                    _biomeTypeLogReceived = true;
                    break;
                case NetCode.SyncUniqueID:
                    _uniqueId = SyncUniqueID.UnPackMessage(msg);
                    _uniqueIdReceived = true;
                    break;
            }
        }

        /// <summary>
        /// Join progress flags. The request flag makes the sync request go out once, and DoJoinLoad
        /// waits until all seven received flags are true.
        /// </summary>
        protected bool _syncRequestedFromHost;
        protected bool _worldInfoReceived;
        protected bool _vlockChangeLogReceived;
        protected bool _worldItemsReceived;
        protected bool _playerDataReceived;
        protected bool _lifeModeReceived;
        protected bool _uniqueIdReceived;
        protected bool _biomeTypeLogReceived;

        private SyncWorldItemsMessage _syncWorldItemsMessage;
        private NetworkMessage _playerData;
        private int _uniqueId;
        private BiomeTypeLogger _biomeTypeLog;

        /// <summary>
        /// Runs on every Join update. The first call registers this screen with the network state
        /// and sends a SyncRequest to the host. Once every piece has arrived it unregisters,
        /// registers the unique id, builds the player, their containments and the game world, then
        /// switches to Load so Update waits for the initial load like a local one.
        /// </summary>
        private void DoJoinLoad()
        {
            if(!_syncRequestedFromHost)
            {
                NetworkGameState.NETWORKGameState.RegisterLoadingScreenCall(this);
                NetworkMessage syncReqMsg = SyncRequest.PackMessage(PrilerelNetworkHandler.NetworkHandler.ThisGamer);
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(syncReqMsg);
                _syncRequestedFromHost = true;
            }

            if(_worldInfoReceived && _vlockChangeLogReceived && _worldItemsReceived
                && _playerDataReceived && _lifeModeReceived && _uniqueIdReceived
                 && _biomeTypeLogReceived)
            {
                NetworkGameState.NETWORKGameState.RegisterLoadingScreenCall(null);

                // Registered before the player is built from the host's player data.
                PrilerelNetworkHandler.NetworkHandler.RegisterUniqueId(_uniqueId);
                Player.PlayerOne = PlayerSystem.GetPlayer(GlobalHelpers.worldName, PrilerelNetworkHandler.NetworkHandler.ThisGamer, _playerData);

                // Needs Player.PlayerOne set on the line above, because its UniqueId selects the
                // containments.
                LoadPlayerContainments(_playerData, _syncWorldItemsMessage.WorldItemsList, Player.PlayerOne.UniqueId);

                _gamePlayScreen.CreateGameWorld(_gamePlayScreen.ControllingPlayer.Value, false, _syncWorldItemsMessage, _biomeTypeLog);
                _gamePlayScreen.SetupPlayer(Player.PlayerOne);

                // The host's life-mode setting is applied after the world is created.
                AiLab.WorldModel.LifeManager.PeacefulMode = NewLifeMode;

                // Drops the references once the world and player are built.
                _syncWorldItemsMessage = null;
                _playerData = null;

                // Set through the property so the text size is remeasured for "Loading: 100%".
                CurrentState = LoadingState.Load;
            }
        }

        /// <summary>
        /// Keeps only Containment items whose UniqueId equals id and passes them, with the raw
        /// player message buffer, to Player.LoadContainments; with no match an empty list is
        /// passed.
        /// </summary>
        private void LoadPlayerContainments(NetworkMessage networkMessage, List<BaseItem> list, int id)
        {
            List<Containment> containments = new List<Containment>();
            foreach(BaseItem item in list)
            {
                Containment containment = item as Containment;
                if(containment != null && containment.UniqueId == id)
                {
                    containments.Add(containment);
                }
            }
            Player.LoadContainments(containments, networkMessage.Buffer);
        }

        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // We check for this in the Draw method, rather than in Update, because
            // in order for the transition to look good we must have actually drawn
            // a frame before we perform the load.
            if((ScreenState == ScreenState.Active) && ScreenManager.HasScreens())
            {
                // Latched; nothing in this screen resets it.
                _loadingIsSlow = true;
            }

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The status text is refreshed before this frame draws it.
            UpdateLoadText(gameTime);

            //Draw the loading animation
            _outter1Rot += (float)gameTime.ElapsedGameTime.TotalSeconds * 2f;
            // The outer rings turn in opposite directions, at 2 and 3 radians per second.
            _outter2Rot -= (float)gameTime.ElapsedGameTime.TotalSeconds * 3f;

            // The ring colour fades with the screen transition.
            Color color = new Color(12, 144, 246) * TransitionAlpha;

            Rectangle viewport = new Rectangle(0, 0, 1280, 720);

            spriteBatch.Begin();
            spriteBatch.Draw(_backgroundTexture, viewport, GameScreen.Scale, Color.White);

            //Draw the copyright notice centered horizontally.
            spriteBatch.Draw(copyRightTexture, new Vector2(viewport.Width / 2, 550) * GameScreen.Scale, null, Color.White, 0, new Vector2(copyRightTexture.Width / 2, copyRightTexture.Height / 2), GameScreen.Scale, 0, 0);

            spriteBatch.Draw(inner_Rings, viewPortCenter, null, color, 0, inner_Rings_Origin, GameScreen.Scale, 0, 0);
            spriteBatch.Draw(outter_Rings1, viewPortCenter, null, color, _outter1Rot, inner_Rings_Origin, GameScreen.Scale, 0, 0);
            spriteBatch.Draw(outter_Rings2, viewPortCenter, null, color, _outter2Rot, inner_Rings_Origin, GameScreen.Scale, 0, 0);

            // Subtracting the half size centres the status text on the rings.
            spriteBatch.DrawShadowString(_smallFont, _statusTextBuilder, viewPortCenter - _smallStringSize, GameScreen.Scale, Color.White, TransitionAlpha);

            spriteBatch.End();
        }

        /// <summary>
        /// Load rebuilds the text only when the percent changes. Convert rebuilds it every frame,
        /// truncating the fraction, so 0.456 shows 45%. Save and Join step a dot animation on a
        /// timer.
        /// </summary>
        private void UpdateLoadText(GameTime gameTime)
        {
            if(_State == LoadingState.Load)
            {
                //Determines how the text is drawn when loading.
                int per = GameWorld.GetLoadPercent();
                if(per != _statusTextCount)
                {
                    _statusTextCount = per;
                    _statusTextBuilder.Set("Loading: " + per + "%");
                }
            }
            else if(_State == LoadingState.Convert)
            {
                float per = worldIOManager.ConversionPercent();
                _statusTextBuilder.Set(string.Format("Converting: {0}%", (int)((float)100 * per)));
            }
            else
            {
                _deltaTime += gameTime.ElapsedGameTime.Milliseconds;
                if(_deltaTime > _loadingDelay)
                {
                    // Subtracts instead of zeroing so the leftover carries over: 400 plus a 17 ms
                    // frame gives 417, leaving 17.
                    _deltaTime = _deltaTime - _loadingDelay;
                    _statusTextBuilder.Set(_State == LoadingState.Save ? "Saving" : "Synching Data");
                    // Incremented before use, so the text shows 1, 2, then 3 dots; resetting at 3
                    // makes the next step show one dot again.
                    _statusTextBuilder.Append(new string('.', ++_dotCount));
                    if(_dotCount == 3)
                    {
                        _dotCount = 0;
                    }
                }

            }
        }

        #endregion
    }
}
