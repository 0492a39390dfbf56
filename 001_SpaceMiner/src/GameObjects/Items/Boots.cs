/*
 * Boots armor piece. Clone builds a fresh pair from the name and both resistances only, so nothing
 * else, such as taken damage, is passed to the copy.
 */
using ZalbeTo;

namespace SpaceMiner.GameObjects.Items
{
    public class Boots : Armor
    {
        public Boots(string name, float radResistance, float damageResistance)
            : base(name, GearType.Boots, radResistance, damageResistance) { }

        protected override BaseItem Clone()
        {
            return new Boots(Name, RadResistance, DamageResistance);
        }

        public Boots() {}
    }
}
