/*
 * Pairs an item name, settable only through the constructor, with a writable amount; the
 * parameterless constructor leaves the name null and the amount 0.
 */
namespace SpaceMiner.GameObjects.Items
{
    public class RecipeItem
    {
        private string _item;
        private int _amount;

        public string Item
        {
            get { return _item; }
            private set { _item = value; }
        }
        public int Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        public RecipeItem() { }
        public RecipeItem(string item, int amount)
        {
            this.Item = item;
            this.Amount = amount;
        }
    }
}
