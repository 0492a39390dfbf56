/*
 * Six byte-sized directions; FRONT and BACK reuse FORWARD's and BACKWARD's values.
 */
using Microsoft.Xna.Framework;

namespace Prilerel.Helpers
{
    public enum DirectionCode : byte
    {
        FORWARD,
        BACKWARD,
        LEFT,
        RIGHT,
        UP,
        DOWN,

        FRONT = FORWARD,
        BACK = BACKWARD
    }
}
