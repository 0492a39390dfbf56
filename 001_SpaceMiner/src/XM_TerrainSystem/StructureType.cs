namespace SpaceMiner.XM_TerrainSystem
{
    /// <summary>
    /// The alien structure a classic terrain vlock holds: none, the bot tower or the crash site.
    /// </summary>
    public enum StructureType
    {
        None,
        BotTower1,
        CrashSite
    }
}
