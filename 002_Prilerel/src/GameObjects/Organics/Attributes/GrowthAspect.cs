using Prilerel.GameObjects.Organics.Attributes.Aspects;
using Prilerel.GameObjects.Organics.Attributes.Traits;

namespace Prilerel.GameObjects.Organics.Attributes
{
    /// <summary>
    /// How an organism grows, held as two growth traits like the other aspects.
    /// </summary>
    public class GrowthAspect : Aspect
    {
        public GrowthAspect(GrowthTrait parentA, GrowthTrait parentB)
            : base(parentA, parentB)
        { }
    }
}
