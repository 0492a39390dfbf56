namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// Prilerel.Items.GearType lists the same members in the same order, so values match: None is 0
    /// through Battery at 9.
    /// </summary>
    public enum GearType
    {
        None,
        Head,
        Body,
        Feet,
        Storage,
        Tank,
        Belt,
        Tool,
        Item,
        Battery
    }
}
