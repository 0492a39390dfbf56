/*
 * Shared game shell that sizes graphics from the saved options file, creates the ScreenManager as
 * a component, loads global resources in LoadContent and then adds the startup screens. Subclasses
 * hook in through LoadFonts, LoadResources, CleanupResources, Start, ResetGame and GetPlayerInfo.
 * Each Update first rethrows any exception stored by ThrowStackException and restarts through Quit
 * and Start when storage reports an IO failure. It then disposes queued graphics resources after
 * the components update.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using System.Xml.Linq;
using Prilerel.Screens;
using Prilerel.ParticleSystems;
using Prilerel.IO;
using Prilerel.GameObjects;
using Prilerel.Audio;
using Prilerel.Primitive;
using Prilerel.Network;
using Prilerel.World;

namespace Prilerel
{
    public abstract class PrilerelGame : Game
    {
        #region Fields

        /// <summary>
        /// Passed as the last argument of ParticleSystemManager.Initialize.
        /// </summary>
        const int maxfps = 4;

        private readonly string _audioContentDir;

        /// <summary>
        /// Set by ThrowStackException and rethrown at the start of the next Update, so the failure
        /// surfaces in the game loop.
        /// </summary>
        StackException stackException;
        #endregion

        #region Properties

        /// <summary>
        /// Copied from StorageContainerIO.IOFailure each Update before ResetGame, so the
        /// StartupSignInScreen created by Start learns of the failure; it is false for the first
        /// Start.
        /// </summary>
        bool newIOFailure;

        /// <summary>
        /// Width the layout is designed for; GameScale is the back-buffer width divided by it, so
        /// 1920 pixels gives 1.5.
        /// </summary>
        public const float TargetWidth = 1280;

        public ScreenManager ScreenManager { get; private set; }

        public string Title { get; private set; }

        public bool IsNetworkSupported { get; private set; }

        #endregion

        #region Private Properties

        public bool IsXNANetwork { get; set; }

        #endregion

        protected void SetupGraphics(GraphicsDeviceManager graphics)
        {
            int width = 1280, height = 720;
            // Title must already be set, as the options path under the Personal special folder
            // uses it twice; backslashes become the platform separator so the path also resolves
            // outside Windows.
            string gameOptionsFileName = string.Format("{0}\\SavedGames\\{1}\\{1}\\AllPlayers\\Options.xml", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), Title).Replace('\\', Path.DirectorySeparatorChar);
            bool isFullScreen = false;
            // Without the file, or without a Resolution element, the game uses 1280 by 720
            // windowed.
            if (File.Exists(gameOptionsFileName))
            {
                XDocument rootDocument = XDocument.Load(gameOptionsFileName);
                var resolutionElement = rootDocument.Root.Element("Resolution");
                if (resolutionElement != null)
                {
                    ResolutionHelper.Set(resolutionElement.Value, ref width, ref height, ref isFullScreen);
                }
            }

            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
            graphics.IsFullScreen = isFullScreen;
            graphics.ApplyChanges();
            InputState.ScreenBounds = new Rectangle(0, 0, width, height);
        }

        protected override void OnExiting(object sender, ExitingEventArgs e)
        {
            // Call the base class
            base.OnExiting(sender, e);

            // Quit the application without asking the user for confirmation
            Quit();
        }

        #region Protected Constructors

        protected PrilerelGame(string title, string audioContent)
            : this(title, audioContent, true) { }

        protected PrilerelGame(string title, string audioContent, bool enableNetwork)
        {
            GlobalHelpers.GameTitle = Title = title;
            this._audioContentDir = audioContent;

            // Set the content location directory to Content
            Content.RootDirectory = "Content";

            // Remove the default GameComponents because we don't need them
            // so as to avoid consuming our precious resources
            Components.Clear();

            // Enable Network support
            if (enableNetwork)
            {
                // With enableNetwork false, as ErrorReporter passes, IsNetworkSupported stays
                // false.
                IsNetworkSupported = true;
            }

            var graphics = new GraphicsDeviceManager(this);

            graphics.SynchronizeWithVerticalRetrace = true;

            SetupGraphics(graphics);

            //screen manager
            ScreenManager = new ScreenManager(this);
            GlobalHelpers.screenManager = ScreenManager;
            // After Components.Clear, ScreenManager is the only component this constructor adds,
            // so base Update and Draw drive the screens through it.
            Components.Add(ScreenManager);
        }
        #endregion

        #region Initialization

        protected override void Initialize()
        {
            // base.Initialize calls LoadContent, so fonts loaded by LoadFonts exist before
            // VerifyLoadedFonts checks them.
            base.Initialize();
            GameFonts.VerifyLoadedFonts();
        }

        protected override void LoadContent()
        {
            LoadFonts();

            GlobalHelpers.graphicsDevice = GraphicsDevice;
            GlobalHelpers.screenHeight = GraphicsDevice.PresentationParameters.BackBufferHeight;
            GlobalHelpers.GameScale = GraphicsDevice.PresentationParameters.BackBufferWidth / TargetWidth;

            // A null audio directory, as ErrorReporter passes, skips loading audio.
            if (_audioContentDir != null)
            {
                AudioManager.LoadAudioContent(_audioContentDir);
            }

            PrilerelResources.Load(GraphicsDevice, Content);

            Cylinder.Init(GraphicsDevice);
            RenderRect.Init(GraphicsDevice);

            NetworkManager.Initialize();

            LoadResources();

            // The particle system must be initialized and loaded before Start, which calls
            // StartManager on ParticleSystemManager.Manager.
            ParticleSystemManager.Initialize(GraphicsDevice, true, maxfps);
            ParticleSystemManager.Manager.LoadContent();
            ParticleSystemTaskList.RegisterPSTaskList();

            // start the game
            Start();
        }
        #endregion
        protected virtual void LoadFonts()
        {

        }
        protected virtual void LoadResources()
        {
        }
        #region Update and Draw

        /// <summary>
        /// Update a frame while handling any error and checking
        /// the exit condition.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (stackException != null)
            {
                throw stackException;
            }
            newIOFailure = StorageContainerIO.IOFailure;
            if (newIOFailure)
            {
                ResetGame();
            }

            base.Update(gameTime);
            GraphicsResourceDisposer.VideoThread_DisposeResource();
        }

        /// <summary>
        /// Draw a frame and clear the graphic buffer
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
        #endregion

        /// <summary>
        /// Tears everything down through Quit and then adds the startup screens again, with the
        /// cursor shown.
        /// </summary>
        public virtual void ResetGame()
        {
            ScreenManager.DrawCursor = true;
            Quit();

            Start();
        }

        /// <summary>
        /// Music stops and screens are removed before the network, subclass cleanup, storage and
        /// particle manager shut down, and the change log and avatar list are flushed last.
        /// OnExiting also calls this, so closing the window performs the same teardown.
        /// </summary>
        internal void Quit()
        {
            AudioManager.StopGameMusic(false);

            ScreenManager.ClearScreens(true);

            // The handler and particle manager are null in the error report when the game failed
            // before LoadContent set them up.
            PrilerelNetworkHandler.NetworkHandler?.StopNetwork();

            GlobalHelpers.tutorialsTemp = null;

            CleanupResources();

            StorageContainerIO.DeInit();
            ParticleSystemManager.Manager?.StopManager(false);

            VLockChangeLog.FlushLog();
            WorldAvatarList.Flush();
        }

        protected virtual void CleanupResources()
        {
        }

        public virtual void Start()
        {
            bool ignore = IsNetworkSupported;
          
            // The background is added before the sign-in screen, which receives the last
            // IO-failure flag.
            ScreenManager.AddScreen(new BackgroundScreen(), null);
            ScreenManager.AddScreen(new Screens.Menu.StartupSignInScreen(newIOFailure), null);
            ParticleSystemManager.Manager.StartManager(false);

        }

        #region GetPlayerInfo
        /// <summary>
        /// Returns null unless a subclass overrides it.
        /// </summary>
        public virtual IPlayerMod GetPlayerInfo()
        {
            return null;
        }

        #endregion

        public void ThrowStackException(StackException e)
        {
            // A later call replaces an exception that has not yet been rethrown.
            this.stackException = e;
        }
    }
}
