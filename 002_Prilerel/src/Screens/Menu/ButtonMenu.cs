/*
 * Adds a short pressed state to menu buttons. Selecting a button marks it pressed and blocks
 * input; Update then counts elapsed milliseconds up to 100. After that it releases the current
 * entry, unblocks input and passes the entry to HandleClick. AddButton wires buttons into
 * MenuEntries and records which one matches DefaultSelection, and SetDefaultIndex applies that
 * index when content loads.
 */
using System;
using Prilerel.Screens.Menu;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu
{
    public abstract class ButtonMenu : MenuScreen
    {
        #region Fields

        private const float PressedTimeout = 100;

        private float tick;
        private bool unpressButton;
        private bool pressButton;
        private int mButtonIndex;
        private string defaultSelection;

        #endregion

        #region Properties

        public string DefaultSelection
        {
            get { return defaultSelection; }
            set { defaultSelection = value; }
        }

        #endregion

        protected Button AddButton(String name)
        {
            return AddButton(new Button(Font, name));
        }

        protected Button AddButton(Button button)
        {
            return AddButton(button, null);
        }

        protected Button AddButton(Button button, Action<Button> buttonHandler)
        {
            if (buttonHandler != null)
                button.OnSelected += (sender, e) => buttonHandler(sender as Button);
            else
                button.OnSelected += HandleButton;

            // Case-insensitive match. The recorded index is Count before the Add, which is the new
            // button's position. If several buttons match, the last one wins; a null
            // DefaultSelection matches none.
            if (button.Text.Equals(DefaultSelection, StringComparison.InvariantCultureIgnoreCase))
                mButtonIndex = MenuEntries.Count;

            MenuEntries.Add(button);
            return button;
        }

        protected override void SetDefaultIndex()
        {
            MenuIndex = mButtonIndex;
        }

        /// <summary>
        /// Hooks the handler and sets the position, but does not add the button to MenuEntries.
        /// </summary>
        public void AddButton(Button button, float x, float y)
        {
            button.OnSelected += HandleButton;
            button.Position = new Vector2(x, y);
        }

        protected void HandleButton(object sender, PlayerIndexEventArgs e)
        {
            // Makes MenuScreen.HandleInput return at once for the whole press, until Update clears
            // the flag.
            IgnoreInput = true;

            var button = sender as Button;
            if (button == null)
                return;

            button.IsPressed = true;
            PressButton();
        }

        private void PressButton()
        {
            tick = 0.0f;
            unpressButton = false;
            pressButton = true;
        }

        private void UnPressButton()
        {
            tick = 0.0f;
            unpressButton = true;
            pressButton = false;
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (pressButton)
            {
                // At about 16.7 ms per update, the sixth update reaches 100.2 and ends the press.
                tick += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (tick >= PressedTimeout)
                {
                    UnPressButton();
                }
            }

            if (!unpressButton) return;

            // Releases CurrentEntry, which may differ from the button that was pressed. If the
            // current entry is not a Button, the flags stay set and this check repeats on the next
            // update.
            var button = CurrentEntry as Button;
            if (button == null)
                return;

            button.IsPressed = false;
            unpressButton = false;
            IgnoreInput = false;
            HandleClick(button);
        }
    }
}
