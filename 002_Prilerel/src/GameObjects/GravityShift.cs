/*
 * Gravity change choices, None 0 to Right 5; the upper-case names are second names.
 */
namespace Prilerel.GameObjects
{
    public enum GravityShift
    {
        None,
        Reset,
        Up,
        Down,
        Left,
        Right,

        DEFAULT = Reset,
        UP = Up,
        DOWN = Down,
        LEFT = Left,
        RIGHT = Right
    }
}
