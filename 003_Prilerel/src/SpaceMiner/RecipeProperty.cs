/*
 * Data records for crafting recipes: each recipe names one crafted item with an amount and lists
 * required items with amounts, plus level, tier, processing cost and category strings.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Xna.Framework;


namespace SpaceMiner
{
    public class RecipeItemProperty
    {
        public string ItemName { get; set; }

        public int Amount { get; set; }

    }
    public class RecipeProperty
    {
        public int Level { get; set; }

        public string RecipeName { get; set; }

        public string SortName { get; set; }

        public int ProcessCost { get; set; }

        public string MainCategory { get; set; }

        public string Category { get; set; }

        public int Tier { get; set; }

        public RecipeItemProperty CraftItem { get; set; }

        /// <summary>
        /// Stays null until assigned, so callers must set it before iterating.
        /// </summary>
        public List<RecipeItemProperty> RequiredItems { get; set; }

    }

}
