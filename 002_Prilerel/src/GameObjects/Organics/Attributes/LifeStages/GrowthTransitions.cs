namespace Prilerel.GameObjects.Organics.Attributes.LifeStages
{
    /// <summary>
    /// Pattern numbers for PatternGrowth. Pattern 0 draws a random pattern for every branch;
    /// GT_Sequential grows every branch along the same fixed pattern.
    /// </summary>
    public static class GrowthTransitions
    {
        public const int GT_Sequential = 1;
    }
}
