#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System;
using Prilerel.Audio;
#endregion

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// This is an interface menu that will handle an array of buttons
    /// </summary>
    public class ButtonEntryList : MenuEntryList
    {
        #region Fields

        //Flags for whether the mouse is selected or not
        private const float ProcessDelay = 100;
        /// <summary>
        /// Milliseconds of game time since the click; this only grows while testSelection is set.
        /// </summary>
        private float accumulatedTime = 0;
        private bool processSelection = false;
        /// <summary>
        /// testSelection means a click is waiting out the delay. processSelection means the delay
        /// has passed and the click is ready to go to the screen.
        /// </summary>
        private bool testSelection;
        private string defaultSelection;

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// Gets or sets the default selection.
        /// </summary>
        /// <value>The default selection.</value>
        public string DefaultSelection { get { return this.defaultSelection; } set { this.defaultSelection = value; } }
         
        #endregion

        #endregion

        #region Constructor

        public ButtonEntryList(SpriteFont font) : base(font) { }

        #endregion

        #region Methods
        #region Buttons

        /// <summary>
        /// Create a button using the current font with given text
        /// </summary>
        public Button AddButton(string text) { return AddButton(new Button(Font, text)); }

        /// <summary>
        /// Adds a button with an event combined with it.
        /// </summary>
        public Button AddButton(Button button)
        {
            button.OnSelected += HandleButton;

            MenuEntries.Add(button);

            // DefaultSelection must be set before buttons are added. The match ignores case, and a
            // null DefaultSelection selects nothing.
            if (button.Text.Equals(DefaultSelection, StringComparison.InvariantCultureIgnoreCase))
                MenuIndex = MenuEntries.Count - 1;

            return button;
        }

        /// <summary>
        /// Handles a button press. It will set the selection to true, and set a timer
        /// before actually processing it (so we can have a sense of when people double
        /// tap)
        /// </summary>
        /// <param name="sender">Button input</param>
        /// <param name="e">Button event data</param>
        protected void HandleButton(Object sender, PlayerIndexEventArgs e)
        {
            // This blocks all list input until Update hands the click to the screen, so further
            // taps during the delay are not acted on.
            IgnoreInput = true;
            Button btn = sender as Button;
            if (btn == null) return;
            btn.IsPressed = true;
            SetMouseSelection();
        }

        /// <summary>
        /// Mouses the selection reset.
        /// </summary>
        private void SetMouseSelection()
        {
            this.accumulatedTime = 0;
            this.processSelection = false;
            this.testSelection = true;
        }

        /// <summary>
        /// Mouses the selection process.
        /// </summary>
        private void SetMouseProcess()
        {
            this.accumulatedTime = 0;
            this.processSelection = true;
            this.testSelection = false;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// The mouse processing on a button click is delayed a set number of ms (on PC)
        /// Because we dont want single taps/mouse clicks to cause immediate jumps
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public override void Update(MenuScreen menuScreen, bool hasFocus, GameTime gameTime)
        {
            base.Update(menuScreen, hasFocus, gameTime);

            if (testSelection)
            {
                this.accumulatedTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // At 60 frames per second each frame adds about 16.7 ms, so the click is handled
                // about six frames later.
                if (this.accumulatedTime >= ProcessDelay)
                {
                    SetMouseProcess();
                }
            }

            if (!processSelection) return;
            // The click goes to whichever button is selected when the delay ends.
            Button btn = CurrentEntry as Button;
            if (btn == null) return;
            btn.IsPressed = false;
            this.processSelection = false;
            // Input is allowed again before the screen handles the click.
            IgnoreInput = false;
            menuScreen.HandleClick(btn);
        }

        #endregion
        #endregion
    }
}
