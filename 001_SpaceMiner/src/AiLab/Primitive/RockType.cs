namespace AiLab.Primitive
{
    /// <summary>
    /// Rock kind of a half-chunk cell in the rock map, stored there as a byte.
    /// </summary>
    public enum RockType : byte
    {
        Hvar,
        Cobble,
        Gran,
        Diab
    }
}
