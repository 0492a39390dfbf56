namespace SpaceMiner.GameObjects.Items
{
    /// <summary>
    /// How much of an item, by name, a storage holds.
    /// </summary>
    public class AvailableType
    {
        public string Name { get; set; }
        public int Amount { get; set; }
    }
}
