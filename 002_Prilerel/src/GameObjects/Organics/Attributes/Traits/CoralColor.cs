/*
 * Six colours numbered 0 to 5, with BLUE as the default.
 */
namespace Prilerel.GameObjects.Organics.Attributes.Traits
{
    public enum CoralColor
    {
        BLUE,
        RED,
        GREEN,
        ORANGE,
        PINK,
        PURPLE
    }
}
