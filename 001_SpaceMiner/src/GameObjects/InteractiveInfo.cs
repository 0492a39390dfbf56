/*
 * Plain holder tying a game action and gamepad button to a callback, which takes a player index
 * and time, plus a press flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;

namespace SpaceMiner.GameObjects
{
    public class InteractiveInfo
    {
        public GameActions KeyAction { get; set; }
        public Buttons Button { get; set; }
        public Action<PlayerIndex, GameTime> InteractiveAction { get; set; }
        public bool IsPressInteraction { get; set; }
    }
}
