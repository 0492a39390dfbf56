namespace SpaceMiner
{
    public enum TutorialTypes
    {
        FirstLoad,
        FirstSunRise,
        Mining1,
        Mining2,
        Movement,
        Crafting,
        Inventory,
        Bots,
        Energy,
        Air,
        Endurium,
        Centriforge,
        Trial,
        RepairReclaim,
        Forge,
        FirstAidMed,
        FirstAidRad,
        BuildShelter,
        SeekShelter,
        FlyYouFool,
        Doors,
        Jetpack,
        Helmet,
        TrialIntro,
        /// <summary>
        /// SIZE stays last so it equals the number of tutorials. New entries go above it.
        /// </summary>
        SIZE,

        /// <summary>
        /// Other names for the tutorials above; they are not counted in SIZE.
        /// </summary>
        CraftingMenu = Crafting,
        CraftingContainment = Crafting,
        Digging = Mining1
    }
}
