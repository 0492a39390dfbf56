/*
 * Turns raw keyboard, gamepad and mouse readings into per-player input queries for menus and
 * gameplay. Update is called once per frame: it copies the current states into the last states and
 * reads fresh ones. Every query then compares the current and last snapshots to report new
 * presses, held inputs or releases. IsKeyDown and IsButtonDown are the base of all keyboard and
 * gamepad checks. Keys and buttons listed as dead stay hidden until they are pressed again, and a
 * per-player HoldTime drives the "held" variants. Queries should run after Update in the same
 * frame, since the hold timers use the elapsed time that Update stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Prilerel
{
    /// <summary>
    /// Singleton holding the current and last input snapshots for up to four players plus one
    /// shared mouse; the private constructor means all callers go through Instance.
    /// </summary>
    public class InputState
    {
        #region Public Constants
        /// <summary>
        /// Size of every per-player array, indexed by (int)PlayerIndex, so PlayerIndex.One through
        /// Four map to slots 0 through 3.
        /// </summary>
        public const int MaxInputs = 4;
        #endregion

        #region Fields
        /// <summary>
        /// Only instance; it is built on first use of the class and keeps its state between frames.
        /// </summary>
        public readonly static InputState Instance = new InputState();

        /// <summary>
        /// The mouse is not per player; these two snapshots feed every mouse query, so mouse checks
        /// in player-specific methods fire for whichever player is asked.
        /// </summary>
        protected MouseState CurrentMouseState;
        protected MouseState LastMouseState;

        /// <summary>
        /// Per-player lists of inputs to ignore while they remain held; DeadButtonKeyCheck fills
        /// them and IsKeyDown/IsButtonDown remove an entry once that input is freshly pressed.
        /// </summary>
        private List<Buttons>[] deadButtons;
        private List<Keys>[] deadKeys;
        private const double KeyHeldTime = 0.50;
        private const float thumbStickThresholdF = 0.3f;
        /// <summary>
        /// One HoldTime per player, shared by every button (and, for keyHoldTime, every key) that
        /// player queries, not one per input.
        /// </summary>
        private HoldTime<Buttons>[] buttonHoldTime;
        private HoldTime<Keys>[] keyHoldTime;
        /// <summary>
        /// Milliseconds from the last Update, handed to HoldTime.Update on each held-input query.
        /// </summary>
        private float dTime;

        /// <summary>
        /// Static so the mouse-reset centre is shared by the singleton; screenCenter changes only
        /// through the ScreenBounds setter.
        /// </summary>
        private static Rectangle screenBounds;
        private static Point screenCenter;
        #endregion

        #region Properties

        /// <summary>
        /// Arrays are replaced only by the constructor; Update overwrites their elements in place
        /// each frame.
        /// </summary>
        protected KeyboardState[] CurrentKeyboardStates { get; private set; }
        protected GamePadState[] CurrentGamePadStates { get; private set; }
        protected KeyboardState[] LastKeyboardStates { get; private set; }
        protected GamePadState[] LastGamePadStates { get; private set; }
        /// <summary>
        /// Set to true the first time a pad reports connected and never cleared here, so
        /// IsGamePadDisconnected can tell "unplugged" from "never present".
        /// </summary>
        protected bool[] GamePadWasConnected { get; private set; }

        public static Rectangle ScreenBounds
        {
            get { return screenBounds; }
            set
            {
                screenBounds = value;
                // Integer midpoint of the rectangle, e.g. bounds (0, 0, 1280, 720) give a centre
                // of (640, 360); odd sizes round down through integer division.
                screenCenter = new Point(screenBounds.X + screenBounds.Width / 2, screenBounds.Y + screenBounds.Height / 2);
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// Checks for a "menu up" input action.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Edge-triggered: true only on the frame Up, D-pad up or left stick up goes from
            // released to pressed; with a null player any of the four players can match.
            return (IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex));
        }

        public bool IsMenuUpHeld(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Uses the held checks, so it is true on the first press and again each time the
            // player's HoldTime reports its time reached; all three checks feed that same shared
            // timer.
            return (IsKeyHeld(Keys.Up, controllingPlayer, out playerIndex) ||
                    IsButtonHeld(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                    IsButtonHeld(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Checks for a "menu right" input action.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return (IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex));
        }

        public bool IsMenuRightHeld(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return (IsKeyHeld(Keys.Right, controllingPlayer, out playerIndex) ||
                    IsButtonHeld(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                    IsButtonHeld(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Checks for a "menu down" input action.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return (IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex));
        }

        public bool IsMenuDownHeld(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return (IsKeyHeld(Keys.Down, controllingPlayer, out playerIndex) ||
                    IsButtonHeld(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                    IsButtonHeld(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Checks for a "menu left" input action.
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return (IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex));
        }

        public bool IsMenuLeftHeld(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return (IsKeyHeld(Keys.Left, controllingPlayer, out playerIndex) ||
                    IsButtonHeld(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                    IsButtonHeld(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Screen-space position from the latest Update or ResetMouse.
        /// </summary>
        public Vector2 GetMousePosition() { return new Vector2(CurrentMouseState.X, CurrentMouseState.Y); }
        /// <summary>
        /// Movement since the previous snapshot, e.g. last (100, 50) and current (110, 45) give
        /// (10, -5); zero right after ResetMouse.
        /// </summary>
        public Vector2 GetMouseChange() { return new Vector2(CurrentMouseState.X - LastMouseState.X, CurrentMouseState.Y - LastMouseState.Y); }

        /// <summary>
        /// Checks for a "previous menu" input action.
        /// </summary>
        public bool PreviousMenu(PlayerIndex? player)
        {
            // With no player there is no pad to index, so the whole action, including the keyboard
            // and wheel parts, reports false.
            if (player == null) return false;

            GamePadTriggers triggers = CurrentGamePadStates[(int)player.Value].Triggers;
            GamePadTriggers last_triggers = LastGamePadStates[(int)player.Value].Triggers;

            // The left trigger counts only on the frame it rises past 0.7: a last value of 0.5 and
            // a current value of 0.8 fires, while 0.8 in both frames does not.
            const float threshold = 0.7f;

            if ((triggers.Left > threshold) && (last_triggers.Left <= threshold))
                return true;

            // The wheel part ignores the player: any downward scroll since the last Update counts.
            if (IsNewKeyPress(Keys.R, player.Value) || IsMouseWheelScrolledDown())
                return true;

            return false;
        }

        /// <summary>
        /// Checks for a "next menu" input action.
        /// </summary>
        public bool NextMenu(PlayerIndex? player)
        {
            if (player == null) return false;

            GamePadTriggers triggers = CurrentGamePadStates[(int)player.Value].Triggers;
            GamePadTriggers last_triggers = LastGamePadStates[(int)player.Value].Triggers;

            // The right trigger crosses at 0.1, so a light touch is enough here, unlike the 0.7
            // used for the left trigger in PreviousMenu.
            const float threshold = 0.1f;

            if ((triggers.Right > threshold) && (last_triggers.Right <= threshold))
                return true;

            // Upward wheel movement is the mirror of the scroll-down check in PreviousMenu.
            if (IsNewKeyPress(Keys.T, player.Value) || IsMouseWheelScrolledUp())
                return true;

            return false;
        }

        /// <summary>
        /// Checks for a "pause the game" input action.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Null player means Escape or Start from any of the four players pauses.
            return (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Non-nullable overload that checks only the given player; button is tested before key,
        /// and short-circuiting means the key check is skipped when Start is new.
        /// </summary>
        public bool IsPauseGame(PlayerIndex playerIndex)
        {
            return (IsNewButtonPress(Buttons.Start, playerIndex) ||
                    IsNewKeyPress(Keys.Escape, playerIndex));
        }

        public bool IsHostMenu(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return (IsNewKeyPress(Keys.Delete, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Maps scrolling onto the cursor checks: J or left shoulder scrolls up, K or right
        /// shoulder scrolls down.
        /// </summary>
        public bool IsScrollUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsCursorLeft(controllingPlayer, out playerIndex);
        }

        public bool IsScrollDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsCursorRight(controllingPlayer, out playerIndex);
        }

        public void ResetMouse()
        {
            // Uses the centre computed when ScreenBounds was last set; before that it is (0, 0).
            ResetMouse(screenCenter.X, screenCenter.Y);
        }

        public void ResetMouse(int x, int y)
        {
            Mouse.SetPosition(x, y);
            // Both snapshots are set to the post-move state, so the jump to the new position
            // produces no GetMouseChange delta and no click edges on the next query.
            LastMouseState = CurrentMouseState = Mouse.GetState();
        }

        public PressState GetLeftMouseState()
        {
            // Reports the left button as DOWN, HELD, RELEASED or NONE from the two snapshots; see
            // ChangeState for the mapping.
            return ChangeState(CurrentMouseState.LeftButton, LastMouseState.LeftButton);
        }

        public PressState GetRightMouseState()
        {
            return ChangeState(CurrentMouseState.RightButton, LastMouseState.RightButton);
        }

        private PressState ChangeState(ButtonState current, ButtonState last)
        {
            // Mapping: pressed now and released before gives DOWN, pressed in both gives HELD,
            // released now and pressed before gives RELEASED, released in both gives NONE.
            PressState result = PressState.NONE;

            bool pressed;
            if (WasPressed(current, last, out pressed))
                result = pressed ? PressState.DOWN : PressState.HELD;
            else if (current == ButtonState.Released && last == ButtonState.Pressed)
                result = PressState.RELEASED;

            return result;
        }

        public bool IsMouseButtonX1Clicked()
        {
            // Extra mouse button used by the mouse part of IsMenuCancel.
            return IsMouseButtonClicked(CurrentMouseState.XButton1, LastMouseState.XButton1);
        }

        public bool IsMouseButtonLeftClicked()
        {
            return IsMouseButtonClicked(CurrentMouseState.LeftButton, LastMouseState.LeftButton);
        }

        public bool IsMouseButtonRightClicked()
        {
            return IsMouseButtonClicked(CurrentMouseState.RightButton, LastMouseState.RightButton);
        }

        /// <summary>
        /// True only on the first frame of a press; a button held across two Updates returns false.
        /// </summary>
        private bool IsMouseButtonClicked(ButtonState current, ButtonState last)
        {
            bool pressed;
            if (WasPressed(current, last, out pressed))
                return pressed;
            else
                return false;
        }

        public bool IsMouseButtonRightPressed()
        {
            return IsMouseButtonPressed(CurrentMouseState.RightButton, LastMouseState.RightButton);
        }

        public bool IsMouseButtonLeftPressed()
        {
            return IsMouseButtonPressed(CurrentMouseState.LeftButton, LastMouseState.LeftButton);
        }

        /// <summary>
        /// True only while the button stays pressed in both snapshots, so the first frame of a
        /// press returns false; IsMouseButtonClicked covers that frame.
        /// </summary>
        private bool IsMouseButtonPressed(ButtonState current, ButtonState last)
        {
            bool pressed;
            return WasPressed(current, last, out pressed) && !pressed;
        }

        /// <summary>
        /// Returns whether the button is down now; newPress is true only when it is down now and
        /// was not down in the last snapshot, and stays false whenever the button is up.
        /// </summary>
        private bool WasPressed(ButtonState current, ButtonState last, out bool newPress)
        {
            newPress = false;

            bool wasPressed;
            // Assignment inside the condition stores the current pressed flag and tests it in one
            // step.
            if (wasPressed = current == ButtonState.Pressed)
            {
                newPress = last != ButtonState.Pressed;
            }

            return wasPressed;
        }

        public bool IsMouseWheelScrolledUp()
        {
            // ScrollWheelValue is cumulative, so comparing the two snapshots detects any movement
            // since the last Update, however small.
            return CurrentMouseState.ScrollWheelValue > LastMouseState.ScrollWheelValue;
        }

        public bool IsMouseWheelScrolledDown()
        {
            return CurrentMouseState.ScrollWheelValue < LastMouseState.ScrollWheelValue;
        }

        /// <summary>
        /// Level-triggered: true on every frame the mapped jump key or A is down, not only on the
        /// first.
        /// </summary>
        public bool IsJump(PlayerIndex playerIndex)
        {
            Keys jump = ActionMap.Map[GameActions.Jump];
            // Goes through IsKeyDown and IsButtonDown, so a Space or A marked dead by
            // DeadButtonKeyCheck reads as up until it is pressed again.
            return IsKeyDown(jump, playerIndex) || IsButtonDown(Buttons.A, playerIndex);
        }

        public PressState GetLeftTriggerState(PlayerIndex playerIndex, float threshold)
        {
            int index = (int)playerIndex;

            // Raw trigger values, 0 to 1, without dead-zone processing, because Update reads pads
            // with GamePadDeadZone.None.
            float current = CurrentGamePadStates[index].Triggers.Left;
            float last = LastGamePadStates[index].Triggers.Left;

            return CheckTrigger(current, last, threshold);
        }

        public PressState GetRightTriggerState(PlayerIndex playerIndex, float threshold)
        {
            int index = (int)playerIndex;

            float current = CurrentGamePadStates[index].Triggers.Right;
            float last = LastGamePadStates[index].Triggers.Right;

            return CheckTrigger(current, last, threshold);
        }

        /// <summary>
        /// Edge logic for analog triggers against a caller-given threshold.
        /// </summary>
        private PressState CheckTrigger(float current, float last, float threshold)
        {
            PressState result = PressState.NONE;
            // With threshold 0.5: last 0.3 and current 0.6 give DOWN; last 0.6 and current 0.7
            // give HELD.
            if (current > threshold)
                result = last <= threshold ? PressState.DOWN: PressState.HELD;
            else if (current == 0f && last > 0)
                result = PressState.RELEASED;

            return result;
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        private InputState()
        {
            // All per-player arrays get MaxInputs slots; the keyboard and pad elements start as
            // default structs until the first Update fills them.
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];
            CurrentMouseState = new MouseState();

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];
            LastMouseState = new MouseState();

            GamePadWasConnected = new bool[MaxInputs];

            // Lists are created per player below, so dead-input lookups never meet a null entry.
            deadButtons = new List<Buttons>[MaxInputs];
            deadKeys = new List<Keys>[MaxInputs];

            buttonHoldTime = new HoldTime<Buttons>[MaxInputs];
            keyHoldTime = new HoldTime<Keys>[MaxInputs];

            // Each player receives its own lists and HoldTime objects, so one player's dead inputs
            // and hold timing do not affect another's.
            for (int i = 0; i < MaxInputs; i++)
            {
                deadButtons[i] = new List<Buttons>();
                deadKeys[i] = new List<Keys>();
                // The button timer starts with BigButton as its item, and the key timer with
                // Keys.None.
                buttonHoldTime[i] = new HoldTime<Buttons>()
                {
                    InputItem = Buttons.BigButton
                };

                // Only the key timer sets RepeatTime; the button timer keeps the HoldTime default.
                keyHoldTime[i] = new HoldTime<Keys>()
                {
                    InputItem = Keys.None,
                    RepeatTime = 150
                };
            }
        }

        #endregion
        #region Update and Handle Input

        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update(Rectangle bounds, GameTime gameTime)
        {
            // Must run once per frame before any query: each query compares Current against Last,
            // so calling Update twice in one frame makes Last equal Current and hides new presses.
            for (int i = 0; i < MaxInputs; i++)
            {
                // Copy before reading fresh state; swapping these two lines would make Last and
                // Current identical every frame.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                // Reads the keyboard per player index, so the keyboard is sampled once for each of
                // the four slots.
                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                // GamePadDeadZone.None leaves stick and trigger values unfiltered, which is why
                // IsButtonDown applies its own 0.3 stick threshold.
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i, GamePadDeadZone.None);

                // Keep track of whether a gamepad has ever been
                // connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
            }
            // Mouse snapshots shift the same way as the per-player states, once per Update.
            LastMouseState = CurrentMouseState;
            CurrentMouseState = Mouse.GetState();
            // Takes the Milliseconds component of the elapsed TimeSpan as a whole number, e.g. a
            // 16.67 ms frame stores 16.
            dTime = gameTime.ElapsedGameTime.Milliseconds;
        }
        #endregion

        #region Helper methods to query the gamepad state.

        /// <summary>
        /// Returns whether the gamepad of the given player is considered
        /// connected; this always reports true.
        /// </summary>
        public bool IsGamePadConnected(PlayerIndex playerIndex)
        {
            GamePadState state = CurrentGamePadStates[(int)playerIndex];
            return true;
        }

        /// <summary>
        /// Returns true if a gamepad has been disconnected.
        /// </summary>
        public bool IsGamePadDisconnected(PlayerIndex playerIndex)
        {
            // True only when the pad is absent now but connected at some earlier Update; a pad
            // that was never connected returns false.
            int i = (int)playerIndex;
            return !CurrentGamePadStates[i].IsConnected &&
                    GamePadWasConnected[i];
        }
        #endregion

        #region Handlers

        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Null means "any player": slots One to Four are tried in order and the first match
            // stops the search.
            if (controllingPlayer == null)
            {
                // Each call writes playerIndex, so after a match it names that player, and when
                // nothing matches it ends as PlayerIndex.Four.
                return IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                       IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                       IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                       IsNewKeyPress(key, PlayerIndex.Four, out playerIndex);
            }
            else
            {
                // With a given player, playerIndex simply echoes it whatever the result.
                playerIndex = controllingPlayer.Value;

                return IsNewKeyPress(key, controllingPlayer.Value);
            }
        }

        public bool IsNewKeyPress(Keys key, PlayerIndex playerIndex)
        {
            bool isNew, holdDone;
            CheckHeldKey(key, playerIndex, out isNew, out holdDone);
            return isNew;
        }

        /// <summary>
        /// Returns true only when exactly one key is down, then reports that key and whether it is
        /// new; with zero or several keys down it returns false and key stays Keys.Zoom.
        /// </summary>
        public bool IsNewKeyPress(PlayerIndex playerIndex, out bool newKey, out Keys key)
        {
            newKey = false;
            key = Keys.Zoom;

            // Reads the keyboard directly instead of the snapshot from Update, so the result
            // reflects the moment of the call.
            KeyboardState keyboard = Keyboard.GetState(playerIndex);
            Keys[] keys = keyboard.GetPressedKeys();

            // Chorded input, e.g. Shift plus a letter, gives a length of 2 and is rejected.
            if (keys.Length != 1)
                return false;

            key = keys[0];
            newKey = IsNewKeyPress(keys[0], playerIndex);
            return true;
        }

        /// <summary>
        /// Same any-player search as IsNewKeyPress; with a null player every slot's key timer can
        /// be touched until one matches.
        /// </summary>
        public bool IsKeyHeld(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer == null)
            {
                return IsKeyHeld(key, PlayerIndex.One, out playerIndex) ||
                       IsKeyHeld(key, PlayerIndex.Two, out playerIndex) ||
                       IsKeyHeld(key, PlayerIndex.Three, out playerIndex) ||
                       IsKeyHeld(key, PlayerIndex.Four, out playerIndex);
            }
            else
            {
                playerIndex = controllingPlayer.Value;

                return IsKeyHeld(key, controllingPlayer.Value);
            }
        }

        public bool IsKeyHeld(Keys key, PlayerIndex playerIndex)
        {
            bool isNew, holdDone;
            CheckHeldKey(key, playerIndex, out isNew, out holdDone);
            // True on the press frame (isNew) or when the player's HoldTime reports its time
            // reached; in the second case CheckHeldKey has already reset the timer.
            return isNew || holdDone;
        }

        private bool CheckHeldKey(Keys key, PlayerIndex playerIndex, out bool isNew, out bool holdDone)
        {
            bool keyDown = false;
            // Shared per player, so querying Up and then Down in one frame runs both through the
            // same HoldTime instance.
            HoldTime<Keys> hold = keyHoldTime[(int)playerIndex];

            if (IsKeyDown(key, playerIndex, out isNew))
            {
                keyDown = true;
                // The timer gets the key, whether it is new, and the frame time; it is updated
                // only while the key reads as down, and dead keys read as up.
                hold.Update(key, isNew, dTime);
            }
            // Checked even when the key is up, so a timer filled by one key can report done during
            // a query for another key.
            holdDone = hold.CheckTime();

            // Resetting after a positive check means each reported hold has to build up again
            // before the next one.
            if (holdDone)
                hold.Reset();

            return keyDown;
        }

        public bool IsKeyDown(Keys key, PlayerIndex playerIndex)
        {
            bool isNew;
            return IsKeyDown(key, playerIndex, out isNew);
        }

        public bool IsKeyDown(Keys key, PlayerIndex playerIndex, out bool isNew)
        {
            int index = (int)playerIndex;

            isNew = false;
            bool down;

            // Assignment inside the condition stores the raw down state before dead-key filtering
            // may turn it off.
            if (down = CurrentKeyboardStates[index].IsKeyDown(key))
            {
                // New means down now and up in the last Update's snapshot.
                isNew = LastKeyboardStates[index].IsKeyUp(key);
                // A fresh press ends the dead state, so the key behaves normally from this frame
                // on.
                if (isNew)
                    ClearDeadKey(key, index);
                else if (deadKeys[index].Contains(key))
                    down = false;
            }

            return down;
        }

        /// <summary>
        /// Contains before Remove means a key not in the list is ignored; List.Remove deletes only
        /// the first occurrence, and DeadButtonKeyCheck never adds duplicates.
        /// </summary>
        protected void ClearDeadKey(Keys key, int index)
        {
            if (deadKeys[index].Contains(key))
                deadKeys[index].Remove(key);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer == null)
            {
                // Tries players One to Four in order; playerIndex ends as the matching player, or
                // Four if none matched.
                return IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                       IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                       IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                       IsNewButtonPress(button, PlayerIndex.Four, out playerIndex);
            }
            else
            {
                playerIndex = controllingPlayer.Value;

                return IsNewButtonPress(button, playerIndex);
            }
        }

        /// <summary>
        /// Returns false both when the button is up and when it is held from an earlier frame.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex playerIndex)
        {
            bool isNew;
            if (IsButtonDown(button, playerIndex, out isNew))
                return isNew;

            return false;
        }

        public bool IsNewButtonPress(PlayerIndex playerIndex, out bool newButton, out Buttons button)
        {
            newButton = false;
            button = Buttons.BigButton;

            return false;
        }

        /// <summary>
        /// Any-player variant of IsButtonHeld; its hold timing works as in the key version, using
        /// buttonHoldTime.
        /// </summary>
        public bool IsButtonHeld(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer == null)
            {
                return IsButtonHeld(button, PlayerIndex.One, out playerIndex) ||
                       IsButtonHeld(button, PlayerIndex.Two, out playerIndex) ||
                       IsButtonHeld(button, PlayerIndex.Three, out playerIndex) ||
                       IsButtonHeld(button, PlayerIndex.Four, out playerIndex);
            }
            else
            {
                playerIndex = controllingPlayer.Value;

                return IsButtonHeld(button, controllingPlayer.Value);
            }
        }

        public bool IsButtonHeld(Buttons button, PlayerIndex playerIndex)
        {
            bool isNew, holdDone;
            CheckHeldButton(button, playerIndex, out isNew, out holdDone);
            return isNew || holdDone;
        }

        /// <summary>
        /// Mirrors CheckHeldKey for buttons, using the player's shared button HoldTime and the same
        /// update, check and reset order.
        /// </summary>
        private bool CheckHeldButton(Buttons button, PlayerIndex playerIndex, out bool isNew, out bool holdDone)
        {
            bool buttonDown = false;
            HoldTime<Buttons> hold = buttonHoldTime[(int)playerIndex];

            if (IsButtonDown(button, playerIndex, out isNew))
            {
                buttonDown = true;
                hold.Update(button, isNew, dTime);
            }
            holdDone = hold.CheckTime();

            if (holdDone)
                hold.Reset();

            return buttonDown;
        }

        public bool IsButtonDown(Buttons button, PlayerIndex playerIndex)
        {
            bool isNew;
            return IsButtonDown(button, playerIndex, out isNew);
        }

        public bool IsButtonDown(Buttons button, PlayerIndex playerIndex, out bool isNew)
        {
            int index = (int)playerIndex;

            isNew = false;
            bool down, wasUp;

            // Stick directions are built from raw axes: a direction counts as pressed past 0.3 in
            // magnitude, e.g. Left.Y of -0.5 means LeftThumbstickDown is down and 0.2 means it is
            // not.
            if (button == Buttons.LeftThumbstickDown)
            {
                down = CurrentGamePadStates[index].ThumbSticks.Left.Y < -thumbStickThresholdF;
                wasUp = !(LastGamePadStates[index].ThumbSticks.Left.Y < -thumbStickThresholdF);
            }
            else if (button == Buttons.LeftThumbstickLeft)
            {
                down = CurrentGamePadStates[index].ThumbSticks.Left.X < -thumbStickThresholdF;
                wasUp = !(LastGamePadStates[index].ThumbSticks.Left.X < -thumbStickThresholdF);
            }
            else if (button == Buttons.LeftThumbstickUp)
            {
                down = CurrentGamePadStates[index].ThumbSticks.Left.Y > thumbStickThresholdF;
                wasUp = !(LastGamePadStates[index].ThumbSticks.Left.Y > thumbStickThresholdF);
            }
            else if (button == Buttons.LeftThumbstickRight)
            {
                down = CurrentGamePadStates[index].ThumbSticks.Left.X > thumbStickThresholdF;
                wasUp = !(LastGamePadStates[index].ThumbSticks.Left.X > thumbStickThresholdF);
            }
            else if (button == Buttons.RightThumbstickDown)
            {
                down = CurrentGamePadStates[index].ThumbSticks.Right.Y < -thumbStickThresholdF;
                wasUp = !(LastGamePadStates[index].ThumbSticks.Right.Y < -thumbStickThresholdF);
            }
            else if (button == Buttons.RightThumbstickLeft)
            {
                down = CurrentGamePadStates[index].ThumbSticks.Right.X < -thumbStickThresholdF;
                wasUp = !(LastGamePadStates[index].ThumbSticks.Right.X < -thumbStickThresholdF);
            }
            else if (button == Buttons.RightThumbstickUp)
            {
                down = CurrentGamePadStates[index].ThumbSticks.Right.Y > thumbStickThresholdF;
                wasUp = !(LastGamePadStates[index].ThumbSticks.Right.Y > thumbStickThresholdF);
            }
            else if (button == Buttons.RightThumbstickRight)
            {
                down = CurrentGamePadStates[index].ThumbSticks.Right.X > thumbStickThresholdF;
                wasUp = !(LastGamePadStates[index].ThumbSticks.Right.X > thumbStickThresholdF);
            }
            else
            {
                // Ordinary digital buttons come straight from the pad state; the stick branches
                // above do not use the pad's own thumbstick button flags.
                down = CurrentGamePadStates[index].IsButtonDown(button);
                wasUp = LastGamePadStates[index].IsButtonUp(button);
            }

            // Dead filtering runs after the down state is known, so it applies in the same way to
            // stick directions and digital buttons.
            if (down)
            {
                isNew = wasUp;

                // A fresh press clears a dead entry; a continuing press of a dead button is
                // reported as up.
                if (isNew)
                    ClearDeadButton(button, index);
                else if (deadButtons[index].Contains(button))
                    down = false;
            }

            return down;
        }

        /// <summary>
        /// Raw stick position without a dead zone, each axis in -1 to 1.
        /// </summary>
        public Vector2 GetLeftThumbStickPos(PlayerIndex playerIndex)
        {
            return CurrentGamePadStates[(int)playerIndex].ThumbSticks.Left;
        }

        public Vector2 GetRightThumbStickPos(PlayerIndex playerIndex)
        {
            return CurrentGamePadStates[(int)playerIndex].ThumbSticks.Right;
        }

        protected void ClearDeadButton(Buttons button, int index)
        {
            if (deadButtons[index].Contains(button))
                deadButtons[index].Remove(button);
        }

        /// <summary>
        /// Marks every A, B, X, Y and Space that is down right now as dead for its player, so these
        /// read as up until released and pressed again; other inputs are not affected.
        /// </summary>
        public void DeadButtonKeyCheck()
        {
            int index = 0;
            // foreach over the array visits slots in order, so index stays aligned with the player
            // slot of each list.
            foreach (List<Buttons> buttons in deadButtons)
            {
                if (CurrentGamePadStates[index].IsButtonDown(Buttons.A) &&
                    !buttons.Contains(Buttons.A))
                {
                    buttons.Add(Buttons.A);
                }
                if (CurrentGamePadStates[index].IsButtonDown(Buttons.B) &&
                    !buttons.Contains(Buttons.B))
                {
                    buttons.Add(Buttons.B);
                }
                if (CurrentGamePadStates[index].IsButtonDown(Buttons.X) &&
                    !buttons.Contains(Buttons.X))
                {
                    buttons.Add(Buttons.X);
                }
                if (CurrentGamePadStates[index].IsButtonDown(Buttons.Y) &&
                    !buttons.Contains(Buttons.Y))
                {
                    buttons.Add(Buttons.Y);
                }

                index++;
            }

            index = 0;
            // Space is marked dead per keyboard slot, using the snapshot from the last Update.
            foreach (List<Keys> keys in deadKeys)
            {
                if (CurrentKeyboardStates[index].IsKeyDown(Keys.Space) &&
                    !keys.Contains(Keys.Space))
                {
                    keys.Add(Keys.Space);
                }

                index++;
            }
        }

        /// <summary>
        /// J or left shoulder; the any-player rules of the underlying calls decide which player is
        /// reported.
        /// </summary>
        public bool IsCursorLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.J, controllingPlayer, out playerIndex) ||
            IsNewButtonPress(Buttons.LeftShoulder, controllingPlayer, out playerIndex);
        }

        public bool IsCursorRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.K, controllingPlayer, out playerIndex) ||
            IsNewButtonPress(Buttons.RightShoulder, controllingPlayer, out playerIndex);
        }

        public bool IsBackspace(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Back, controllingPlayer, out playerIndex) ||
            IsNewButtonPress(Buttons.X, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// The PlayerIndex argument is passed to the nullable overloads, so only this player is
        /// checked, and the out value is discarded.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex controllingPlayer)
        {
            PlayerIndex playerIndex;

            return (IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Enter, A or Start, each edge-triggered; Start is shared with the pause checks.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// The X1 mouse button is checked last and ignores the player; when only the mouse matches,
        /// playerIndex holds whatever the key and button searches left in it.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
            IsMouseButtonX1Clicked());
        }

        public bool IsMenuCancel(PlayerIndex controllingPlayer)
        {
            return (IsNewKeyPress(Keys.Escape, controllingPlayer) ||
                    IsNewButtonPress(Buttons.B, controllingPlayer));
        }


        /// <summary>
        /// Keyboard Backspace or the pad's Back button, edge-triggered.
        /// </summary>
        public bool IsBackButtonPress(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Keys.Back, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex));
        }

        public bool IsMenuXButton(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Keys.LeftShift, controllingPlayer, out playerIndex) ||
            IsNewButtonPress(Buttons.X, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Either trigger crossing its own threshold this frame counts: 0.7 for the left, 0.1 for
        /// the right.
        /// </summary>
        public bool IsTrigger(PlayerIndex? controllingPlayer)
        {
            return IsLeftTrigger(controllingPlayer) || IsRightTrigger(controllingPlayer);
        }

        public bool IsLeftTrigger(PlayerIndex? controllingPlayer)
        {
            if (!controllingPlayer.HasValue)
                return false;

            int index = (int)controllingPlayer.Value;

            GamePadTriggers triggers = CurrentGamePadStates[index].Triggers;

            // Same 0.7 rising edge as PreviousMenu, without the keyboard and wheel parts.
            const float threshold = 0.7f;

            if (triggers.Left > threshold)
                return LastGamePadStates[index].Triggers.Left <= threshold;

            return false;
        }

        public bool IsRightTrigger(PlayerIndex? controllingPlayer)
        {
            if (!controllingPlayer.HasValue)
                return false;

            int index = (int)controllingPlayer.Value;

            GamePadTriggers triggers = CurrentGamePadStates[index].Triggers;

            // Same 0.1 rising edge as NextMenu.
            const float threshold = 0.1f;

            if (triggers.Right > threshold)
                return LastGamePadStates[index].Triggers.Right <= threshold;

            return false;
        }

        public bool IsMenuEdit(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return ( IsNewKeyPress( Keys.Tab, controllingPlayer, out playerIndex ) ||
                    IsNewButtonPress( Buttons.Y, controllingPlayer, out playerIndex ) );
        }

#region Game Controls

        public bool IsMenuEdit(PlayerIndex controllingPlayer)
        {
            return (IsNewKeyPress(Keys.Tab, controllingPlayer) ||
                    IsNewButtonPress(Buttons.Y, controllingPlayer));
        }

        public bool IsInventory(PlayerIndex controllingPlayer)
        {
            // Keyboard keys for gameplay actions come from ActionMap.Map, so rebinding happens
            // there; pad buttons stay fixed here.
            Keys inventory = ActionMap.Map[GameActions.Inventory];

            return (IsNewKeyPress(inventory, controllingPlayer) ||
                    IsNewButtonPress(Buttons.Y, controllingPlayer));
        }

        public bool IsInteract(PlayerIndex controllingPlayer)
        {
            Keys interact = ActionMap.Map[GameActions.Interact];

            return (IsNewKeyPress(interact, controllingPlayer) ||
                    IsNewButtonPress(Buttons.X, controllingPlayer));
        }

        public bool IsFlashlight(PlayerIndex controllingPlayer)
        {
            Keys flashlight = ActionMap.Map[GameActions.FlashLight];

            return (IsNewKeyPress(flashlight, controllingPlayer) ||
                    IsNewButtonPress(Buttons.RightStick, controllingPlayer));
        }

        public bool IsTabLeft(PlayerIndex controllingPlayer)
        {
            Keys tabLeft = ActionMap.Map[GameActions.TabLeft];
            // The mouse wheel part is not tied to the player, so scrolling up triggers this for
            // any caller.
            return (IsNewKeyPress(tabLeft, controllingPlayer) ||
                    IsNewButtonPress(Buttons.LeftShoulder, controllingPlayer) ||
                    IsMouseWheelScrolledUp());
        }

        public bool IsTabRight(PlayerIndex controllingPlayer)
        {
            Keys tabLeft = ActionMap.Map[GameActions.TabRight];
            return (IsNewKeyPress(tabLeft, controllingPlayer) ||
                    IsNewButtonPress(Buttons.RightShoulder, controllingPlayer) ||
                    IsMouseWheelScrolledDown());
        }

        public bool IsDeleteMenu(PlayerIndex controllingPlayer)
        {
            return (IsNewButtonPress(Buttons.X, controllingPlayer));
        }

        /// <summary>
        /// Movement and rotation checks are level-triggered, keyboard only, and true on every frame
        /// the mapped key is down.
        /// </summary>
        public bool IsMoveForward(PlayerIndex controllingPlayer)
        {
            return IsKeyDown(ActionMap.Map[GameActions.MoveForward], controllingPlayer);
        }
        public bool IsMoveBack(PlayerIndex controllingPlayer)
        {
            return IsKeyDown(ActionMap.Map[GameActions.MoveBack], controllingPlayer);
        }
        public bool IsStrafeRight(PlayerIndex controllingPlayer)
        {
            return IsKeyDown(ActionMap.Map[GameActions.StrafeRight], controllingPlayer);
        }
        public bool IsStrafeLeft(PlayerIndex controllingPlayer)
        {
            return IsKeyDown(ActionMap.Map[GameActions.StrafeLeft], controllingPlayer);
        }
        public bool IsRotateLeft(PlayerIndex controllingPlayer)
        {
            return IsKeyDown(ActionMap.Map[GameActions.RotateLeft], controllingPlayer);
        }
        public bool IsRotateRight(PlayerIndex controllingPlayer)
        {
            return IsKeyDown(ActionMap.Map[GameActions.RotateRight], controllingPlayer);
        }
        public bool IsRotateUp(PlayerIndex controllingPlayer)
        {
            return IsKeyDown(ActionMap.Map[GameActions.RotateUp], controllingPlayer);
        }
        public bool IsRotateDown(PlayerIndex controllingPlayer)
        {
            return IsKeyDown(ActionMap.Map[GameActions.RotateDown], controllingPlayer);
        }
        /// <summary>
        /// Edge-triggered; X also drives IsInteract, IsDeleteMenu and IsMenuXButton, so one press
        /// can satisfy several of these in the same frame.
        /// </summary>
        public bool IsDrop(PlayerIndex controllingPlayer)
        {
            return IsNewKeyPress(ActionMap.Map[GameActions.Drop], controllingPlayer) ||
                   IsNewButtonPress(Buttons.X, controllingPlayer);
        }

        /// <summary>
        /// Keyboard X or pad X, any-player search when the player is null.
        /// </summary>
        public bool IsButtonX(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.X, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.X, controllingPlayer, out playerIndex);
        }

        public bool IsButtonY(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Y, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Y, controllingPlayer, out playerIndex);
        }

#endregion

#endregion
    }
}
