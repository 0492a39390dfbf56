using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Prilerel.IO
{
    /// <summary>
    /// Utility class for manipulation controller vibration.
    /// </summary>
    public class VibrationController
    {
        /// <summary>
        /// Initializes a new VibrationController, taking the designated player index to vibrate..
        /// </summary>
        /// <param name="pi"></param>
        public VibrationController(PlayerIndex pi)
        {
            this._playerIndex = pi;
        }

        /// <summary>
        /// Method to allow vibrations to be timed, should remain in main game loop.
        /// </summary>
        /// <param name="gameTime">Game Time</param>
        public void Update(GameTime gameTime)
        {
            // Only the head entry counts down, so entries play one after another. An entry is
            // removed once its remaining seconds drop below zero, and any overshoot is not carried
            // into the next entry.
            if (vQueryLen.Count > 0)
            {
                vQueryLen[0] -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (vQueryLen[0] < 0f)
                {
                    vQueryLen.RemoveAt(0);
                    vQueryAmt.RemoveAt(0);
                }
            }

            // Vibration is set on every update, even when idle, so the motors stop as soon as the
            // queue empties. Both motors get the same amount.
            if (vQueryLen.Count > 0)
            {
                GamePad.SetVibration(this._playerIndex, vQueryAmt[0], vQueryAmt[0]);
            }
            else
            {
                GamePad.SetVibration(this._playerIndex, 0, 0);
            }
        }

        /// <summary>
        /// Stop vibrations for this VibrationController
        /// </summary>
        public void Dispose()
        {
            // The queue is kept, so the next Update resumes vibration if entries remain.
            GamePad.SetVibration(this._playerIndex, 0, 0);
        }

        /// <summary>
        /// Amounts and lengths pair by index and must have equal counts. Otherwise amounts pair
        /// with the wrong lengths, and removal from the shorter list throws.
        /// </summary>
        public void Enqueue(List<float> amounts, List<float> lengths)
        {
            vQueryAmt.AddRange(amounts);
            vQueryLen.AddRange(lengths);
        }

        public void Enqueue(float amount, float length)
        {
            vQueryAmt.Add(amount);
            vQueryLen.Add(length);
        }

        /// <summary>
        /// Clears the queued vibrations and stops vibration for this VibrationController.
        /// </summary>
        public void StopAll()
        {
            vQueryAmt.Clear();
            vQueryLen.Clear();
            GamePad.SetVibration(this._playerIndex, 0, 0);
        }

        /// <summary>
        /// Stops vibration on all four controllers.
        /// </summary>
        public static void ClearAllVibration()
        {
            // 0..3 cast to PlayerIndex covers players One to Four.
            for (int i = 0; i < 4; i++)
            {
                GamePad.SetVibration((PlayerIndex)i, 0, 0);
            }
        }


        private PlayerIndex _playerIndex;
        private List<float> vQueryAmt = new List<float>();
        private List<float> vQueryLen = new List<float>();
    }
}
