/*
 * A selectable crafting list entry for one recipe that carries its item, sort name and tier.
 * Recipes marked unavailable get a different color and level.
 */
namespace SpaceMiner.Screens.Crafting
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SpaceMiner.GameObjects.Items;

    /// <summary>
    /// Available recipe to craft
    /// </summary>
    public class RecipeEntry : CraftEntry
    {
        public Recipe Recipe { get; private set; }
        public bool Available { get; private set; }


        public RecipeEntry(SpriteFont font, Recipe recipe, bool available)
            : base(font, recipe.Name)
        {
            this.Item = recipe.CraftItem;
            this.Recipe = recipe;
            this.SortName = recipe.SortName;
            this.Available = available;
            this.CanSelect = true;
            this.Level = recipe.Tier;

            // Unavailable recipes get Level raised by 10000, so tier 2 becomes 10002, above every
            // available recipe with a tier under 10000.
            if (!available)
                this.Level += 10000;
        }

        protected override Color TextColor
        {
            get
            {
                // Unavailable entries show gray, or dark goldenrod while focused.
                if (!this.Available)
                {
                    if (!this.HasFocus)
                        return Color.Gray;
                    else 
                        return Color.DarkGoldenrod;
                }

                return base.TextColor;
            }
        }
    }
}
