/*
 * Exposes a high and a low integer threshold that only the class itself can set.
 */
using Microsoft.Xna.Framework;

namespace Prilerel.GameObjects.Organics.Attributes.Traits
{
    public class RadThreshTrait
    {
        public int High { get; private set; }
        public int Low { get; private set; }
    }
}
