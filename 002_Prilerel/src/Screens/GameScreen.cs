using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Prilerel.Audio;
using Prilerel.Network;
using Prilerel.Screens.Menu;

namespace Prilerel.Screens
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// For instance you might have a main menu screen, an options menu screen,
    /// an "are you sure you want to quit" message box, and a main game itself.
    /// <para>It is better to compose your game screen out of many
    /// layers than to have one all encompassing main screen.</para>
    /// </summary>
    public abstract class GameScreen
    {
        #region Public

        public static float Scale { get { return GlobalHelpers.GameScale; } }

        #endregion

        #region Fields
        private bool isDisposed;
        private ContentManager content;
        private GestureType gestures = GestureType.None;
        private bool isPopup = false;
        private bool keepRunningGame = false;
        private bool isHUD = false;
        private SpriteFont font;

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a popup that should not prevent other screens
        /// from updating when it covers them.
        /// </summary>
        public bool IsPopup { get { return this.isPopup; } protected set { this.isPopup = value; } }

        /// <summary>
        /// Gets or sets a value that keeps the game running while it's being displayed. (like a HUD)
        /// </summary>
        public bool KeepRunningGame { get { return this.keepRunningGame; } protected set { this.keepRunningGame = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is the HUD.
        /// </summary>
        /// <value><c>true</c> if this instance is the HUD; otherwise, <c>false</c>.</value>
        public bool IsHUD { get { return this.isHUD; } protected set { this.isHUD = value; } }

        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        /// <value>The font.</value>
        public SpriteFont Font { get { return this.font; } protected set { this.font = value; } }

        /// <summary>
        /// Indicates how long the screen takes to
        /// transition on when it is activated.
        /// </summary>
        public TimeSpan TransitionOnTime { get; set; }

        /// <summary>
        /// Indicates how long the screen takes to
        /// transition off when it is deactivated.
        /// </summary>
        public TimeSpan TransitionOffTime { get; set; }

        /// <summary>
        /// Gets the current position of the screen transition, ranging
        /// from zero (fully active, no transition) to one (transitioned
        /// fully off to nothing).
        /// </summary>
        protected float TransitionPosition { get; set; }

        /// <summary>
        /// Gets the current alpha of the screen transition, ranging
        /// from 1 (fully active, no transition) to 0 (transitioned
        /// fully off to nothing).
        /// </summary>
        public float TransitionAlpha { get { return 1f - TransitionPosition; } }


        /// <summary>
        /// Gets the screen transition state.
        /// </summary>
        public ScreenState ScreenState { get; protected set; }

        /// <summary>
        /// Gets whether or not the screen is exiting.
        /// </summary>
        public bool IsExiting { get; private set; }

        /// <summary>
        /// Checks whether this screen is active and can respond to user input.
        /// </summary>
        public bool IsActive { get { return !otherScreenHasFocus && (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active); } }

        /// <summary>
        /// Gets or sets if the screen is covered by another.
        /// </summary>
        /// <value><c>true</c> if this instance is covered; otherwise, <c>false</c>.</value>
        public bool IsCovered { get; set; }

        /// <summary>
        /// If IgnoreCover is true, the screen will stay visible even when the other
        /// screen transitions OFF or appears over it.
        /// </summary>
        protected bool IgnoreCover { get; set; }

        /// <summary>
        /// Is this the top screen?
        /// </summary>
        public bool IsTop { get { return !this.otherScreenHasFocus; } }

        /// <summary>
        /// Gets whether or not this screen has been loaded yet.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// The ScreenManager that this screen is associated with.
        /// </summary>
        public ScreenManager ScreenManager { get; set; }

        /// <summary>
        /// Gets the sprite batch.
        /// </summary>
        /// <value>The sprite batch.</value>
        public SpriteBatch SpriteBatch { get { return ScreenManager.SpriteBatch; } }

        /// <summary>
        /// Gets the viewport.
        /// </summary>
        /// <value>The viewport.</value>
        public Viewport Viewport { get { return ScreenManager.GraphicsDevice.Viewport; } }

        /// <summary>
        /// Gets or sets the controlling player.
        /// </summary>
        /// <value>The controlling player.</value>
        public PlayerIndex? ControllingPlayer { get; protected internal set; }

        /// <summary>
        /// Content to use with this screen
        /// </summary>
        public ContentManager Content { get { return this.content ?? (this.content = new ContentManager(this.ScreenManager.Game.Services, "Content")); } }

        /// <summary>
        /// The list of gestures to be processed on the screen.
        /// </summary>
        public GestureType EnabledGestures
        {
            get { return this.gestures; }
            protected set
            {
                this.gestures = value;
                //If this is visible, and it is the top screen
                if (this.ScreenState == ScreenState.Active)
                {
                    // If the value is set while the screen is in any other state, it is only
                    // stored here.
                    TouchPanel.EnabledGestures = value;
                }
            }
        }

        protected bool IsGuideVisible { get { return PrilerelNetworkHandler.NetworkHandler.IsGuideVisible; } }

        #endregion

        #endregion

        #region Construction

        /// <summary>
        /// Constructor automatically includes the standard components.
        /// </summary>
        protected GameScreen()
        {
            this.TransitionOnTime = TimeSpan.Zero;
            this.TransitionOffTime = TimeSpan.Zero;
            // A new screen starts fully transitioned off and moving on, so it fades in. With the
            // default zero times it becomes Active on its first update.
            this.TransitionPosition = 1;
            this.ScreenState = ScreenState.TransitionOn;
            // Constructing any screen, including message boxes and context menus, stops the sounds
            // tied to screens.
            AudioManager.StopScreenSounds();
            this.ControllingPlayer = PlayerIndex.One;
        }

        #endregion

        #region Update & Draw

        /// <summary>
        /// Loads graphics content for this screen. This is called when the screen
        /// is added to the ScreenManager.
        /// </summary>
        public virtual void LoadContent()
        {
            IsLoaded = true;
        }

        /// <summary>
        /// Unloads content for this screen. This is called when the screen
        /// is removed.
        /// </summary>
        public virtual void UnloadContent()
        {
            // Only a ContentManager that was actually created through Content is unloaded.
            if (this.content != null)
                this.content.Unload();
        }

        /// <summary>
        /// Handles any input (such as accepting/canceling an action)
        /// </summary>
        public virtual void HandleInput(GameTime gameTime, InputState input) { }

        /// <summary>
        /// Allows the screen to run logic, such as updating the transition position.
        /// Unlike HandleInput, this method is called regardless of whether
        /// the screen is active, hidden, or in the middle of a transition.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // This is stored first so that IsActive and IsTop reflect this frame's focus.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                // If the screen is going away to die, it should transition off.
                this.ScreenState = ScreenState.TransitionOff;

                // Once fully transitioned off, an exiting screen removes itself from the manager.
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    this.ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen && !IgnoreCover)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    // Still busy transitioning.
                    this.ScreenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    this.ScreenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                {
                    // Still busy transitioning.
                    this.ScreenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    this.ScreenState = ScreenState.Active;
                }
            }

            // Exiting, covered and hidden screens stop running their per-frame logic; only the
            // transition keeps moving.
            if (this.ScreenState == ScreenState.Active || this.ScreenState == ScreenState.TransitionOn)
                Update(gameTime);
        }

        /// <summary>
        /// Helper for updating the screen transition position.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration moves the whole way in one step. Otherwise each step is the frame's
            // share of the duration: for example, 16.7 ms of a 500 ms fade is about 0.033, so
            // roughly 30 frames.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            // Update the transition position.
            TransitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (TransitionPosition <= 0)) || ((direction > 0) && (TransitionPosition >= 1)))
            {
                // The last step can overshoot past 0 or 1, so the position is clamped before the
                // transition is reported finished.
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }

        /// <summary>
        /// This defaults to false, so IsTop is true before the first Update.
        /// </summary>
        bool otherScreenHasFocus;

        /// <summary>
        /// Allows the screen to draw itself.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Allows the screen to run logic when active, such as updating the transition position.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        protected virtual void Update(GameTime gameTime) { }

        #endregion

        #region Exiting

        /// <summary>
        /// Tells this screen to go away. Unlike ScreenManager.RemoveScreen, which
        /// instantly kills the screen, this method respects the transition timings
        /// and will give the screen a chance to gradually transition off.
        /// </summary>
        public virtual void ExitScreen()
        {
            // Removal is immediate only with a zero off time; otherwise Update removes the screen
            // once the fade ends.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                this.ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                IsExiting = true;
            }

            // Dispose runs at most once through this path. It runs as soon as the exit starts,
            // before any fade finishes.
            if (!isDisposed) { Dispose(); }
        }

        protected virtual void Dispose()
        {
            this.isDisposed = true;
        }

        #endregion

        #region Screen Switching

        /// <summary>
        /// Add a screen and remove this one if specified
        /// </summary>
        /// <param name="screen">Screen.</param>
        /// <param name="removeThis">If set to <c>true</c> remove this.</param>
        public void AddScreen(GameScreen screen, bool removeThis = false)
        {
            var man = this.ScreenManager;
            // With no manager nothing happens, not even the removal of this screen.
            if (man == null) return;
            // A null screen still lets this screen be removed.
            if (screen != null)
                man.AddScreen(screen, this.ControllingPlayer);

            if (removeThis)
                man.RemoveScreen(this);
        }

        /// <summary>
        /// Switchs the screen instantly without a wait (does not call ExitScreen()).
        /// </summary>
        /// <param name="screen">The screen.</param>
        protected void SwitchScreen(GameScreen screen)
        {
            if (screen == null) return;
            // Both times are zeroed so neither screen fades, and the new screen is added before
            // this one is removed. Dispose is not called on this path.
            TransitionOffTime = TimeSpan.Zero;
            screen.TransitionOnTime = TimeSpan.Zero;
            ScreenManager.AddScreen(screen, ControllingPlayer);
            ScreenManager.RemoveScreen(this);

        }
        #endregion

        #region Display Message Box

        protected void DisplayOk(string message) { DisplayOk(string.Empty, message, -1); }

        protected void DisplayOk(string title, string message) { DisplayOk(title, message, -1); }

        protected void DisplayOk(string title, string message, int yPosition)
        {
            this.Display(Prilerel.Screens.Menu.MessageBox.CreateOk(title, message, yPosition));
        }

        /// <summary>
        /// The message box uses this screen's controlling player.
        /// </summary>
        protected void Display(Prilerel.Screens.Menu.MessageBox messageBox) { Display(messageBox, ControllingPlayer); }

        protected void Display(Prilerel.Screens.Menu.MessageBox messageBox, PlayerIndex? playerIndex)
        {
            // Message boxes stack over this screen, which stays in the manager.
            ScreenManager.AddScreen(messageBox, playerIndex);
        }

        #endregion
    }
}
