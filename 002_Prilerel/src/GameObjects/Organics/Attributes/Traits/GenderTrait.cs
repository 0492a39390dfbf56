/*
 * A trait holding one GenderType, set at construction; only subclasses can change it.
 */
namespace Prilerel.GameObjects.Organics.Attributes.Traits
{
    public class GenderTrait : Trait
    {
        public GenderType gender { get; protected set; }

        public GenderTrait(GenderType type)
        {
            gender = type;
        }
    }
}
