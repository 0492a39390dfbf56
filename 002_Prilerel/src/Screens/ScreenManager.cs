/*
 * Keeps a stack of game screens, ordered bottom to top, and drives their update, input and drawing
 * each frame. AddScreen and RemoveScreen only queue changes under a lock. Update applies the
 * queued additions, then the removals, and then walks the stack from top to bottom, so the topmost
 * active non-HUD screen gets input and the screens below learn they are covered. HUD screens are
 * kept at the top of the list and never take input or cover others. Draw paints the screens from
 * bottom to top and finishes with the mouse cursor.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using Prilerel.Audio;
#endregion

namespace Prilerel.Screens
{
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields and Properties
        /// <summary>
        /// Master list with the bottom screen first; MoveHudScreensToTop keeps HUD screens at its
        /// end.
        /// </summary>
        private readonly List<GameScreen> screens = new List<GameScreen>(20);
        /// <summary>
        /// Scratch copy refilled from screens on each Update and emptied from its end, so the walk
        /// visits the top screen first.
        /// </summary>
        private readonly List<GameScreen> screensToUpdate = new List<GameScreen>(20);
        /// <summary>
        /// Queues filled by AddScreen and RemoveScreen, each locked on itself so other threads can
        /// queue changes; they are applied at the start of the next Update.
        /// </summary>
        private readonly List<GameScreen> ScreensToAdd = new List<GameScreen>(20);
        private readonly List<GameScreen> ScreensToRemove = new List<GameScreen>(20);


        /// <summary>
        /// Screen that received input on the previous pass; comparing against it detects a change
        /// of focused screen.
        /// </summary>
        private GameScreen _lastScreen;
        private readonly InputState input = InputState.Instance;
        private bool _screenChanged;
        private bool _initialized;
        private bool _drawCursor;
        private SpriteBatch _spriteBatch;
        private bool traceEnabled;
        private SpriteFont _spriteFont;

        public bool DrawCursor
        {
            get
            {
                return _drawCursor;
            }
            set
            {
                _drawCursor = value;
            }
        }

        public SpriteBatch SpriteBatch
        {
            get
            {
                return this._spriteBatch;
            }
            private set
            {
                this._spriteBatch = value;
            }
        }

        public bool TraceEnabled
        {
            get
            {
                return this.traceEnabled;
            }
            set
            {
                this.traceEnabled = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game) : base(game)
        {
            this.DrawCursor = true;
            TouchPanel.EnabledGestures = GestureType.None;
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Set after base.Initialize, which runs LoadContent; from then on AddScreen loads each
            // screen's content as soon as it is added.
            _initialized = true;
        }
        #endregion

        #region Load Content
        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            this.Font = this.Game.Content.Load<SpriteFont>("Fonts\\gamefont-md");

            this.SpriteBatch = new SpriteBatch(this.GraphicsDevice);

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in this.screens)
            {
                // LoadScreenContent logs any failure and unloads that screen; the result is not
                // used here, so the screen stays in the list.
                LoadScreenContent(screen);
            }
        }

        /// <summary>
        /// Returns false when LoadContent throws, after logging the exception and calling
        /// UnloadContent on the screen.
        /// </summary>
        private bool LoadScreenContent(GameScreen gameScreen)
        {
            bool loaded = true;
            try
            {
                gameScreen.LoadContent();
            }
            catch (Exception e)
            {
                Logger.Log(e);
                gameScreen.UnloadContent();
                loaded = false;
            }
            return loaded;
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in this.screens)
            {
                screen.UnloadContent();
            }
        }

        /// <summary>
        /// Removes each queued screen and unloads its content. UnloadContent runs even when the
        /// screen was not in the list, because List.Remove then just returns false.
        /// </summary>
        private void RemovePendingScreens()
        {
            if (this.ScreensToRemove.Count != 0)
            {
                lock (this.ScreensToRemove)
                {
                    foreach (GameScreen screen in this.ScreensToRemove)
                    {
                        this.screens.Remove(screen);
                        screen.UnloadContent();
                    }
                    this.ScreensToRemove.Clear();
                }
            }
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Always update the audio manager first
            AudioManager.Update(gameTime);

            // Read the keyboard and gamepad.
            this.input.Update(this.GraphicsDevice.Viewport.Bounds, gameTime);

            this.AddPendingScreens();
            this.screensToUpdate.Clear();
            foreach (GameScreen item in this.screens)
            {
                this.screensToUpdate.Add(item);
            }
            // When the game window is inactive, no screen receives input this frame.
            bool otherScreenHasFocus = !base.Game.IsActive;
            bool coveredByOtherScreen = false;
            GameScreen gameScreen;
            while (this.screensToUpdate.Count > 0)
            {
                gameScreen = this.screensToUpdate[this.screensToUpdate.Count - 1];
                this.screensToUpdate.RemoveAt(this.screensToUpdate.Count - 1);
                gameScreen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // HUD screens are updated but neither take input nor mark lower screens as
                // covered.
                if (!gameScreen.IsHUD)
                {
                    if (gameScreen.ScreenState == ScreenState.TransitionOn ||
                        gameScreen.ScreenState == ScreenState.Active)
                    {
                        if (!otherScreenHasFocus)
                        {
                            // Changed means a different screen has input than last time; for the
                            // very first focused screen it is false because _lastScreen is still
                            // null.
                            this._screenChanged = (this._lastScreen != null && !this._lastScreen.Equals(gameScreen));
                            this._lastScreen = gameScreen;
                            // A screen with KeepRunningGame lets input pass on to the next active
                            // screen below it; otherwise every lower screen sees
                            // otherScreenHasFocus.
                            if (!gameScreen.KeepRunningGame && !gameScreen.IsHUD)
                            {
                                otherScreenHasFocus = true;
                            }
                            if (this._screenChanged)
                            {
                                this.input.DeadButtonKeyCheck();
                            }
                            gameScreen.HandleInput(gameTime, this.input);
                        }
                        // Any non-HUD screen that is transitioning on or active covers everything
                        // below it, even when it got no input.
                        coveredByOtherScreen = true;
                    }
                }
            }
            if (this.TraceEnabled)
            {
                this.TraceScreens();
            }
        }

        private void AddPendingScreens()
        {
            if (this.ScreensToAdd.Count != 0)
            {
                lock (this.ScreensToAdd)
                {
                    foreach (GameScreen screen in this.ScreensToAdd)
                    {
                        this.screens.Add(screen);
                    }
                    // Runs after the new screens are appended, so a non-HUD screen added later
                    // still ends up below the existing HUD screens.
                    this.MoveHudScreensToTop();
                    this.ScreensToAdd.Clear();
                }
            }
            // Removals run after additions, so a screen queued for both in the same frame is first
            // added and then removed.
            this.RemovePendingScreens();
        }

        private void MoveHudScreensToTop()
        {
            List<GameScreen> newScreens = new List<GameScreen>(screens.Count);
            // Walks backwards and inserts each HUD screen at the front, so HUD screens keep their
            // relative order when re-appended, and the non-HUD screens keep theirs.
            for (int i = screens.Count - 1; i >= 0; i--)
            {
                GameScreen screen = screens[i];
                if (screen.IsHUD)
                {
                    screens.Remove(screen);
                    newScreens.Insert(0, screen);
                }
            }
            foreach (GameScreen newScreen in newScreens)
            {
                screens.Add(newScreen);
            }
        }

        private void TraceScreens()
        {
        }

        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in this.screens)
            {
                // Drawn from bottom to top, so later screens and the HUD paint over earlier ones;
                // hidden screens are skipped.
                if (screen.ScreenState != ScreenState.Hidden)
                {
                    screen.Draw(gameTime);
                }
            }
            if (this.DrawCursor)
            {
                this.SpriteBatch.Begin();
                var mousePos = input.GetMousePosition();
                // A black copy offset by one pixel down and right gives a shadow under the blue
                // pointer drawn next.
                this.SpriteBatch.Draw(PrilerelResources.MousePointer, mousePos + Vector2.One, Color.Black);
                this.SpriteBatch.Draw(PrilerelResources.MousePointer, mousePos, GlobalHelpers.HudBlueColor);
                this.SpriteBatch.End();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            if (screen == null)
                return;

            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;

            // Once the manager is initialized, a screen whose content fails to load is dropped and
            // never queued; before that, screens are queued without loading.
            if (_initialized && !LoadScreenContent(screen))
                return;

            lock (this.ScreensToAdd)
                this.ScreensToAdd.Add(screen);
        }



        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            lock (this.ScreensToRemove)
                this.ScreensToRemove.Add(screen);
        }

        /// <summary>
        /// Tells if the screen manager has screens.
        /// </summary>
        public bool HasScreens()
        {
            return this.screens.Any();
        }

        public void ClearScreens(bool remove)
        {
            // Iterates a snapshot of the list. With remove set, each screen is queued for
            // immediate removal on the next Update; otherwise each screen is asked to exit through
            // its own transition.
            foreach (var screen in screens.ToArray())
            {
                if (remove)
                    RemoveScreen(screen);
                else
                    screen.ExitScreen();
            }
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return this.screens.ToArray();
        }

        public SpriteFont Font
        {
            get
            {
                return this._spriteFont;
            }
            private set
            {
                this._spriteFont = value;
            }
        }

        public void FadeBackBufferToBlack(float alpha)
        {
            // Uses its own Begin and End, so it must not be called while the SpriteBatch has
            // already begun.
            this.SpriteBatch.Begin();
            this.SpriteBatch.FadeBackground(this.GraphicsDevice.Viewport, Color.Black, alpha);
            this.SpriteBatch.End();
        }
        #endregion
    }
}
