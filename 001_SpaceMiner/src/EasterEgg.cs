/*
 * Watches for typed key sequences and runs a reward when one is completed. EasterEgg holds one
 * static handler, and eggs registered through AddInputEgg are kept in that handler's list. Presses
 * are seen only when EasterEgg.HandleInput is called with the current input.
 * WinInputEasterEggHandler passes each new keyboard press to every egg, in the order the eggs were
 * added. Each egg moves its own position through its sequence and calls Award when it reaches the
 * end.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.Audio;

namespace SpaceMiner
{
    public abstract class InputEasterEggHandler
    {
        protected readonly List<InputEasterEgg> Eggs = new List<InputEasterEgg>();

        public abstract void HandleInput(InputState input, PlayerIndex playerIndex);

        public void Add(InputEasterEgg egg)
        {
            Eggs.Add(egg);
        }
    }

    public class WinInputEasterEggHandler : InputEasterEggHandler
    {
        public override void HandleInput(InputState input, PlayerIndex playerIndex)
        {
            Keys key;
            bool isKeyboard;
            if (input.IsNewKeyPress(
                    playerIndex,
                    out isKeyboard,
                    out key)) {
                if(isKeyboard) {
                    foreach (InputEasterEgg egg in Eggs)
                        egg.Check(key);
                }
            } 
        }
    }

    public abstract class InputEasterEgg
    {
        private readonly bool resetOnAward;
        private readonly Keys[] keys;
        private readonly Buttons[] buttons;
        /// <summary>
        /// Index of the next expected entry; Check(Keys) and Check(Buttons) share it.
        /// </summary>
        private int position;

        public abstract void Award();

        protected InputEasterEgg(bool reset, Keys[] keys, Buttons[] buttons)
        {
            resetOnAward = reset;
            this.keys = keys;
            this.buttons = buttons;
        }

        public void Check(Keys key)
        {
            // Position equals the length only after an award with resetOnAward false, so such an
            // egg fires once and then ignores all later input.
            if(position == keys.Length) return;
            // A wrong key sends position back to 0 without testing that key as a new first entry.
            // For P U M P, typing P U P U M P never awards, because the second P, the U and the M
            // are all rejected before the last P starts over at 1.
            if (keys[position] == key) {
                if (++position == keys.Length) {
                    Award();
                    if (resetOnAward)
                        position = 0;
                }
            } else position = 0;
        }

        public void Check(Buttons button)
        {
            if (position == buttons.Length) return;
            if (buttons[position] == button) {
                if (++position == buttons.Length) {
                    Award();
                    if (resetOnAward)
                        position = 0;
                }
            } else position = 0;
        }
    }

    public class PressureReleaseEgg : InputEasterEgg
    {
        // The tree holds no sequence for this egg: typing P U M P in play, keys that nothing binds
        // there, sets it off, again each time.
        public PressureReleaseEgg()
            : base(true, new[] { Keys.P, Keys.U, Keys.M, Keys.P }, new Buttons[0])
        {
        }

        public override void Award()
        {
            AudioManager.PlayCue(SoundType.sPRESSURE, null, true);
            // Sets prTime to 4 and copies the same value into totalPRTime, so both start equal.
            GameWorld.GAMEWORLD.prTime = 4;
            GameWorld.GAMEWORLD.totalPRTime = GameWorld.GAMEWORLD.prTime;
        }
    }

    public static class EasterEgg
    {
        private static readonly InputEasterEggHandler inputEasterEggHandler = new WinInputEasterEggHandler();

        public static void AddInputEgg(InputEasterEgg egg)
        {
            inputEasterEggHandler.Add(egg);
        }

        public static void HandleInput(InputState input, PlayerIndex playerIndex)
        {
            inputEasterEggHandler.HandleInput(input, playerIndex);
        }
    }
}
