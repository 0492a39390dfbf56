/*
 * Enumerates four directions, Up, Down, Left and Right, as plain enum values numbered zero to
 * three.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Primitive;

namespace SpaceMiner
{
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }
}
