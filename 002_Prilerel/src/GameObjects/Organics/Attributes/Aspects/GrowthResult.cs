/*
 * Byte-sized three-way result; default(GrowthResult) is TRUE, since TRUE is 0.
 */
namespace Prilerel.GameObjects.Organics.Attributes.Aspects
{
    public enum GrowthResult : byte
    {
        TRUE,
        FALSE,
        CACHE
    }
}
