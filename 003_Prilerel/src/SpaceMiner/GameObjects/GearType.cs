namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// Prilerel.Items.GearType lists the same first members in the same order, so values match: None
    /// is 0 through Battery at 9.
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
        Battery,

        /// <summary>
        /// Matches no gear, not even None.
        /// </summary>
        NotGear,

        /// <summary>
        /// Other names the game uses for the slots above.
        /// </summary>
        Helmet = Head,
        BodyArmor = Body,
        EVA = Body,
        Suit = Body,
        Boots = Feet,
        Backpack = Storage,
        ThrusterPack = Tank,
        Flashlight = Head,
        Pick = Tool,
        Drill = Tool,
        All = Tool,
        PowerPack = Battery
    }
}
