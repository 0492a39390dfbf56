namespace SpaceMiner.GameObjects.Items
{
    /// <summary>
    /// What a tank holds. Saves store the number, so values keep their numbers.
    /// </summary>
    public enum GasType
    {
        Oxygen = 0
    }
}
