using Microsoft.Xna.Framework;
using Prilerel.GameObjects.Organics.Attributes.Traits;

namespace Prilerel.GameObjects.Organics.Attributes.Traits
{
    /// <summary>
    /// An implementation of 'trait' that carries a color together with its 
    /// dominance.
    /// </summary>
    public class ColorTrait : Trait
    {
        public Color Color { get; private set; }

        /// <summary>
        /// Colour is fixed once constructed; dominance is passed unchanged to the inherited
        /// property, with no range check here.
        /// </summary>
        public ColorTrait(Color color, int dominance)
        {
            Color = color;
            Dominance = dominance;
        }
    }
}
