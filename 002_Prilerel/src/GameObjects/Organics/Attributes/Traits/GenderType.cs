/*
 * Three values: MALE is 0 and the default, NONE is 2.
 */
namespace Prilerel.GameObjects.Organics.Attributes.Traits
{
    public enum GenderType
    {
        MALE,
        FEMALE,
        NONE
    }
}
