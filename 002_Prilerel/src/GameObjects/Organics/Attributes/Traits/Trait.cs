/*
 * Base trait with a Dominance that subclasses may set, and a growth trait adding a privately set
 * Cost.
 */
namespace Prilerel.GameObjects.Organics.Attributes.Traits
{
    public class Trait
    {
        #region Properties
        public int Dominance { get; protected set; }
        #endregion
    }

    public class GrowthTrait : Trait
    {
        #region Properties
        public int Cost { get; private set; }
        #endregion
    }
}
