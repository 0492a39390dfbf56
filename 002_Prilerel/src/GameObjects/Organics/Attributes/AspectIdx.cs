/*
 * Explicit indices 0 to 7, so reordering members keeps each value.
 */
namespace Prilerel.GameObjects.Organics.Attributes
{
    public enum AspectIdx : int
    {
        GROWTH = 0,
        EAT = 1,
        MOVE = 2,
        SEXYTIME = 3,
        PRIME = 4,
        SECOND = 5,
        RADTHRESH = 6,
        GENDER = 7,
    }
}
