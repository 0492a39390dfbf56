using System.Collections.Generic;
using System.Linq;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Actions;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner
{
    /// <summary>
    /// A crafting recipe from the "Recipes" content: the ingredients (RecipeItems) that one craft
    /// takes and the item it makes, Amount at a time.
    /// </summary>
    public class Recipe
    {
        private readonly List<RecipeItem> _items = new List<RecipeItem>();

        public Recipe(RecipeProperty recipe)
        {
            Name = recipe.RecipeName;
            SortName = recipe.SortName;
            Level = recipe.Level;
            Tier = recipe.Tier;
            ProcessCost = recipe.ProcessCost;
            // The crafting screen gives each "Main|Sub" category a page of its main category.
            RecipeItemCategory = string.IsNullOrEmpty(recipe.Category)
                ? recipe.MainCategory
                : string.Format("{0}|{1}", recipe.MainCategory, recipe.Category);
            CraftItem = RecipeCodex.serialEntryToItem(recipe.CraftItem);
            Amount = recipe.CraftItem.Amount;
        }

        public string Name { get; private set; }
        public string SortName { get; private set; }

        /// <summary>
        /// The player level the recipe needs.
        /// </summary>
        public int Level { get; private set; }

        public int Tier { get; private set; }

        /// <summary>
        /// The processing cores the recipe needs in range.
        /// </summary>
        public int ProcessCost { get; private set; }

        public string RecipeItemCategory { get; private set; }

        /// <summary>
        /// The item made; null when no item of that name is registered.
        /// </summary>
        public BaseItem CraftItem { get; private set; }

        /// <summary>
        /// How many of CraftItem one craft makes.
        /// </summary>
        public int Amount { get; private set; }

        public IEnumerable<RecipeItem> Items
        {
            get { return _items; }
        }

        public void Add(RecipeItem item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Crafts quantity times: takes the ingredients from the player's hotbar and backpack and
        /// gives the player Amount × quantity of the item, dropping what does not fit. An action
        /// item acts on the player instead. Nothing happens, and false is returned, when the
        /// player is short of an ingredient.
        /// </summary>
        public bool Craft(Player player, int quantity)
        {
            if (CraftItem == null || _items.Any(item => player.AvailableTypes(item.Item).Amount < item.Amount * quantity))
                return false;

            // One at a time, so a stack on the hotbar and one in the backpack can both give.
            foreach (RecipeItem recipeItem in _items)
            {
                for (int count = recipeItem.Amount * quantity; count > 0; count--)
                    player.RemoveFromInventory(ItemFactory.GetItem(recipeItem.Item));
            }

            ActionItem action = CraftItem as ActionItem;
            if (action != null)
            {
                action.Action(player, quantity);
                return true;
            }

            BaseItem crafted = CraftItem.CloneItem();
            crafted.Amount = Amount * quantity;
            // A stack larger than one slot holds is split; other items are made one by one.
            IEnumerable<BaseItem> items = crafted.IsStackable()
                ? crafted.Split()
                : Enumerable.Range(0, crafted.Amount).Select(i => CraftItem.CloneItem());
            foreach (BaseItem item in items.ToList())
                player.AddToInventory(item, true, true);
            return true;
        }
    }
}
