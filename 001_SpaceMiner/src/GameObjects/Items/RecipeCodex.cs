/*
 * Builds the shared recipe table once. Initialize loads the "Recipes" content asset and turns each
 * entry into a Recipe holding one RecipeItem per required item. Each Recipe is stored by name in
 * Properties, which is reached through the static Codex.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Prilerel;

namespace SpaceMiner.GameObjects.Items
{
    public class RecipeCodex
    {
        // Direct access to codex..
        public static RecipeCodex Codex;

        // Contains a mapping of names to properties
        private Dictionary<string, Recipe> properties;
        private List<RecipeProperty> recipeList;

        public Dictionary<string, Recipe> Properties
        {
            get { return properties; }
            private set { properties = value; }
        }

        public List<RecipeProperty> RecipeList
        {
            get { return recipeList; }
            private set { recipeList = value; }
        }

        /// <summary>
        /// Codex stays null until this runs. Calling it again replaces the whole table with a fresh
        /// load.
        /// </summary>
        public static void Initialize(ContentManager contentManager)
        {
            Codex = new RecipeCodex(contentManager);
        }

        private RecipeCodex(ContentManager contentManager)
        {
            Properties = new Dictionary<string, Recipe>();

            RecipeList = contentManager.Load <List<RecipeProperty> > ( "Recipes" );

            // Create each recipe
            foreach (RecipeProperty recipe in RecipeList)
            {
                Recipe recipeToAdd = new Recipe(recipe);

                foreach (var item in recipe.RequiredItems)
                {
                    // Get the item
                    RecipeItem serialRep = new RecipeItem(item.ItemName, item.Amount);
                    // Add to our recipe
                    recipeToAdd.Add(serialRep);
                }

                // Dictionary.Add throws ArgumentException if two recipes share a name, so recipe
                // names in the asset must be unique.
                this.Properties.Add(recipeToAdd.Name, recipeToAdd);
            }
        }


        /// <summary>
        /// Resolves an entry only by its ItemName; the entry's Amount is not applied.
        /// </summary>
        public static BaseItem serialEntryToItem(RecipeItemProperty entry)
        {
            return ItemFactory.GetItem(entry.ItemName);
        }
    }


}
