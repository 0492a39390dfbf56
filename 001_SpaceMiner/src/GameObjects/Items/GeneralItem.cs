/*
 * A plain stackable item. Both constructors mark it stackable, and a clone is a new instance that
 * carries only the name.
 */
namespace SpaceMiner.GameObjects.Items
{
    /*
    Stackable
    */
    public class GeneralItem : BaseItem
    {
        public GeneralItem(string name)
            : this()
        {
            Name = name;
        }

        protected override BaseItem Clone()
        {
            var clone = new GeneralItem(Name);
            return clone;
        }

        public GeneralItem()
        {
            CanStack = true;
        }
    }
}
