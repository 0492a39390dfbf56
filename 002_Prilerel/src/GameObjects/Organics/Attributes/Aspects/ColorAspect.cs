/*
 * Builds a color aspect from two parent color traits by passing both straight to the Aspect base
 * constructor.
 */
namespace Prilerel.GameObjects.Organics.Attributes.Aspects
{
    using Microsoft.Xna.Framework;
    using Prilerel.GameObjects.Organics.Attributes.Traits;

    public class ColorAspect : Aspect
    {
        public ColorAspect(ColorTrait parentA, ColorTrait parentB)
            : base(parentA, parentB)
        { }
    }
}
