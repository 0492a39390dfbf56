/*
 * Tracks per-player gamepad state for edge-triggered input. It keeps the previous and current
 * GamePadState for each player slot, so a button or thumbstick direction counts only on the frame
 * it becomes active. Update must run once per frame before the press queries, because it shifts
 * current into last and then polls fresh state. A shared instance is created once through
 * Initialize as a PcInput, and the keyboard and mouse members here report nothing, leaving real
 * input to overriding classes. Each new button press also removes that button from a per-player
 * list, which DeadInputCheck fills with face buttons held at the time it runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Prilerel.Input
{
    public class GamepadInput : IInputState
    {
        #region // поля и все такое
        private static GamepadInput instance;

        public static GamepadInput Instance
        {
            get
            {
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Creates the shared instance only once; later calls keep the first instance and ignore
        /// their bounds. Assigning a PcInput here means PcInput derives from this class.
        /// </summary>
        public static void Initialize(Rectangle bounds)
        {
            if (Instance != null)
                return;
            Instance = new PcInput(bounds);
        }

        int maxInputs;
        public int MaxInputs
        {
            get
            {
                return maxInputs;
            }
            private set
            {
                maxInputs = value;
            }
        }

        readonly GamePadState[] currentGamePadStates;
        readonly GamePadState[] lastGamePadStates;
        /// <summary>
        /// Latches true the first time a slot reports a connected pad; nothing here resets it.
        /// </summary>
        readonly bool[] gamePadWasConnected;

        const double SWITCH_DELAY = 0.1;
        const double SWITCH_LIMIT = 0.5;
        /// <summary>
        /// Update reads stick axes with GamePadDeadZone.None, so this threshold is the only filter
        /// for thumbstick directions: an axis must pass ±0.3 to count.
        /// </summary>
        const float JOYSTICKS_DEAD_ZONE = 0.3f;
        /// <summary>
        /// Face buttons that DeadInputCheck records when they are held down.
        /// </summary>
        static Buttons[] debugButtons = new Buttons[]
            {
                Buttons.A,
                Buttons.B,
                Buttons.X,
                Buttons.Y,
            };

        /// <summary>
        /// One list per player slot holding buttons that DeadInputCheck saw held; a later new press
        /// of that button removes it.
        /// </summary>
        List<Buttons>[] usedButtons;

        #endregion

        #region // обновление и сброс
        //Constructs a new input state.
        public GamepadInput(int maxInputs)
        {
            // Sizes every per-player array; press queries index these arrays with the PlayerIndex
            // value, so a player index at or above this count throws.
            MaxInputs = maxInputs;

            currentGamePadStates = new GamePadState[MaxInputs];
            lastGamePadStates = new GamePadState[MaxInputs];

            gamePadWasConnected = new bool[MaxInputs];

            usedButtons = new List<Buttons>[MaxInputs];
            for (int i = 0; i < MaxInputs; i++)
            {
                usedButtons[i] = new List<Buttons>(4);
            }
        }

        // обновление ввода
        public virtual void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // Copying before polling keeps last one frame behind current, and every new-press
                // test compares the two. Reversing these lines would make both states equal, so no
                // press would ever be new.
                lastGamePadStates[i] = currentGamePadStates[i];

                currentGamePadStates[i] = GamePad.GetState((PlayerIndex)i, GamePadDeadZone.None);

                if (currentGamePadStates[i].IsConnected)
                {
                    gamePadWasConnected[i] = true;
                }
            }

        }

        #endregion

        #region // кнопки с клавы
        /// <summary>
        /// Helper for checking if a key was newly pressed during this update.
        /// controllingPlayer represents the optional player index who must
        /// have pressed the key. If this is null, it accepts input from any player.
        /// When a keypress is detected, the output playerIndex reports which player
        /// pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex playerIndex)
        {
            PlayerIndex pi;
            // The reporting index is discarded; only the yes/no result is returned.
            return IsNewKeyPress(key, playerIndex, out pi);
        }

        // получение нажатия клавиш
        public virtual bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                          out PlayerIndex playerIndex)
        {
            // The base version never detects a key and always reports player One; an override
            // supplies real keyboard input.
            playerIndex = PlayerIndex.One;
            return false;
        }

        #endregion

        #region // кнопки с геймпада
        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a button press
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex playerIndex)
        {
            PlayerIndex pi;
            // Passes a fixed player to the nullable overload, so only that slot is checked.
            return IsNewButtonPress(button, playerIndex, out pi);
        }

        // метод проверки кнопок для ввода
        public virtual bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue) // если определены джойстики
            {
                playerIndex = controllingPlayer.Value;

                bool present = false;
                bool released = false;

                // The player index is used directly as the index into the state arrays.
                int cci = (int)playerIndex;

                // return true if the button is pressed down in the current gamepad state
                // but not pressed down in the last gamepad state
                if (button == Buttons.LeftThumbstickDown)
                {
                    // Stick directions are treated as buttons; for example, down on the left stick
                    // means Y below -0.3. With last Y = -0.1 and current Y = -0.6, present and
                    // released are both true, so this is a new press. If last Y was -0.4, the
                    // stick is held and the press is not new.
                    present = currentGamePadStates[cci].ThumbSticks.Left.Y < -JOYSTICKS_DEAD_ZONE;
                    released = !(lastGamePadStates[cci].ThumbSticks.Left.Y < -JOYSTICKS_DEAD_ZONE);
                }
                else if (button == Buttons.LeftThumbstickLeft)
                {
                    present = currentGamePadStates[cci].ThumbSticks.Left.X < -JOYSTICKS_DEAD_ZONE;
                    released = !(lastGamePadStates[cci].ThumbSticks.Left.X < -JOYSTICKS_DEAD_ZONE);
                }
                else if (button == Buttons.LeftThumbstickUp)
                {
                    present = currentGamePadStates[cci].ThumbSticks.Left.Y > JOYSTICKS_DEAD_ZONE;
                    released = !(lastGamePadStates[cci].ThumbSticks.Left.Y > JOYSTICKS_DEAD_ZONE);
                }
                else if (button == Buttons.LeftThumbstickRight)
                {
                    present = currentGamePadStates[cci].ThumbSticks.Left.X > JOYSTICKS_DEAD_ZONE;
                    released = !(lastGamePadStates[cci].ThumbSticks.Left.X > JOYSTICKS_DEAD_ZONE);
                }
                else if (button == Buttons.RightThumbstickDown)
                {
                    present = currentGamePadStates[cci].ThumbSticks.Right.Y < -JOYSTICKS_DEAD_ZONE;
                    released = !(lastGamePadStates[cci].ThumbSticks.Right.Y < -JOYSTICKS_DEAD_ZONE);
                }
                else if (button == Buttons.RightThumbstickLeft)
                {
                    present = currentGamePadStates[cci].ThumbSticks.Right.X < -JOYSTICKS_DEAD_ZONE;
                    released = !(lastGamePadStates[cci].ThumbSticks.Right.X < -JOYSTICKS_DEAD_ZONE);
                }
                else if (button == Buttons.RightThumbstickUp)
                {
                    present = currentGamePadStates[cci].ThumbSticks.Right.Y > JOYSTICKS_DEAD_ZONE;
                    released = !(lastGamePadStates[cci].ThumbSticks.Right.Y > JOYSTICKS_DEAD_ZONE);
                }
                else if (button == Buttons.RightThumbstickRight)
                {
                    present = currentGamePadStates[cci].ThumbSticks.Right.X > JOYSTICKS_DEAD_ZONE;
                    released = !(lastGamePadStates[cci].ThumbSticks.Right.X > JOYSTICKS_DEAD_ZONE);
                }
                else
                {
                    // Real buttons use the pad's own state: down in this frame and up in the
                    // previous frame.
                    present = currentGamePadStates[cci].IsButtonDown(button);
                    released = lastGamePadStates[cci].IsButtonUp(button);
                }

                // A held button returns false on every later frame until it is released for at
                // least one Update.
                var result = present && released;
                // A new press clears that button from the player's used list.
                if (result)
                    SettingsCheck(button, cci);
                return result;
            }
            else
            {
                // Checks players One to Four in order and stops at the first match, so playerIndex
                // names that player and only that player's used list is touched. If none match,
                // playerIndex ends as Four. This path reads slots 0 to 3, so MaxInputs must be at
                // least 4.
                return IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                       IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                       IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                       IsNewButtonPress(button, PlayerIndex.Four, out playerIndex);
            }
        }

        private void SettingsCheck(Buttons button, int playerIndex)
        {
            // The list never holds a button twice, because DeadInputCheck adds a button only when
            // it is missing.
            if (usedButtons[playerIndex].Contains(button))
            {
                usedButtons[playerIndex].Remove(button);
            }
        }

        /// <summary>
        /// Records, per slot, which of A, B, X and Y are held at the time of the call. It only adds
        /// entries; they are removed solely by later new presses.
        /// </summary>
        public virtual void DeadInputCheck()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                var used = usedButtons[i];
                foreach (var btn in debugButtons)
                {
                    if (currentGamePadStates[i].IsButtonDown(btn))
                        if (!used.Contains(btn))
                            used.Add(btn);
                }
            }
        }
        #endregion

        #region // мышь
        /// <summary>
        /// The base input reports no mouse; every mouse query below returns false, zero or
        /// Vector2.Zero unless overridden.
        /// </summary>
        public virtual bool SupportsMouse
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsMousePressed(MouseButton button)
        {
            return false;
        }

        public virtual bool IsMouseReleased(MouseButton buttonn)
        {
            return false;
        }

        public virtual bool IsMouseDown(MouseButton button)
        {
            return false;
        }

        public virtual int GetMouseScroll()
        {
            return 0;
        }

        public virtual Vector2 GetMousePosition()
        {
            return Vector2.Zero;
        }
        #endregion
    }
}
