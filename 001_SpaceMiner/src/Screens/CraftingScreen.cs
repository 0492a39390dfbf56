/*
 * Runs the crafting menu in two modes: browsing recipes, then choosing how many to craft.
 * LoadContent builds one entry list per recipe category and merges "Parent|Child" categories under
 * a shared parent title. It then opens the list the player last viewed, and left/right input
 * cycles through the lists. Selecting an available recipe works out how many can be made from the
 * held ingredients and switches to quantity mode, where up/down wrap the count and a second select
 * crafts and consumes the ingredients. The Control setter enables each mode's buttons only in that
 * mode, and Dispose stores the viewed category back on the player.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Actions;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Screens.Crafting;
using SpaceMiner.Screens.Inventory;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class CraftingScreen : CentriforgeScreen
    {
        /// <summary>
        /// Upper bound on crafts in one confirmation; Select starts maxCrafted here and lowers it
        /// for each ingredient.
        /// </summary>
        private const int _processLimit = 100;
        /// <summary>
        /// Current mode; the field defaults to Recipes, the first enum value. Writes that must also
        /// toggle buttons go through the Control property.
        /// </summary>
        private Enum1 control;
        private Texture2D texture;
        private readonly string coreString;
        private Texture2D leftButton;
        private Texture2D rightButton;
        private Texture2D infoButton;
        /// <summary>
        /// Snapshot of quantity taken in SetSelectValue; the quantity branch of Select crafts this
        /// value, not the live field.
        /// </summary>
        private int lastQuantity;
        private int quantity;
        private string quantityString;
        private readonly bool fromPack;
        private string lastCategory;

        /// <summary>
        /// Changing mode through this property also switches which button group is enabled.
        /// </summary>
        private Enum1 Control
        {
            get { return control; }
            set
            {
                control = value;
                EnableControls(value);
            }
        }

        /// <summary>
        /// The setter wraps the count within 0..max, where max is maxCrafted, possibly adjusted by
        /// an ActionItem. With max 4, setting 5 gives 0 and setting -1 gives 4. If the adjustment
        /// returns 0 while maxCrafted is positive, max becomes 1 so one craft can still be chosen.
        /// </summary>
        private int Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                int max = maxCrafted;
                int amount = 1;
                if (SelectedRecipe != null)
                {
                    ActionItem actionItem = SelectedRecipe.CraftItem as ActionItem;
                    if (actionItem != null)
                    {
                        max = actionItem.AdjustMax(Player, max);
                    }
                    amount = SelectedRecipe.Amount;
                }
                if (max == 0 && maxCrafted > 0)
                {
                    max = 1;
                }
                if (value > max)
                {
                    quantity = 0;
                }
                else if (value < 0)
                {
                    quantity = max;
                }
                // The displayed figure counts items produced, not crafts: quantity 3 of a recipe
                // with Amount 2 shows 6.
                quantityString = GetIntString(quantity*amount);
                PlayMenuMovedSound();
                _update = true;
            }
        }

        public string LastCategory
        {
            get { return lastCategory; }
            set { lastCategory = value; }
        }

        private readonly List<DisplayButtons> topButtons = new List<DisplayButtons>(2);
        private readonly List<DisplayButtons> bottomButtons = new List<DisplayButtons>(2);
        /// <summary>
        /// Controls active in recipe mode; Scroll(int) also adds the item list here.
        /// </summary>
        private readonly List<MenuEntry> recipeControls = new List<MenuEntry>(3);
        /// <summary>
        /// Controls active in quantity mode, including the create button.
        /// </summary>
        private readonly List<MenuEntry> quantityControls = new List<MenuEntry>(3);
        private readonly List<CostData> costs = new List<CostData>();
        /// <summary>
        /// One list of menu entries per shown category, each headed by a title entry whose Text
        /// names the category.
        /// </summary>
        private readonly List<List<MenuEntry>> overallList = new List<List<MenuEntry>>(20);
        private readonly Vector2 countLocation = new Vector2(975, 117);
        private readonly Vector2 menuLoc = new Vector2(245, 160)*GameScreen.Scale;

        private readonly Rectangle menuBackRect = new Rectangle(0, 0, 81, 22);

        private readonly Vector2 menuRLoc = new Vector2(490, 160)*GameScreen.Scale;

        private readonly Rectangle menuRBackRect = new Rectangle(81, 0, 81, 22);

        private readonly Vector2 createButtonLoc = new Vector2(492, 196)*GameScreen.Scale;

        private readonly Rectangle createButtonRect = new Rectangle(0, 49, 81, 25);

        private readonly Vector2 analyzeLocation = new Vector2(817, 115)*GameScreen.Scale;

        private readonly Rectangle confirmCancelRect = new Rectangle(0, 22, 159, 25);

        private readonly Vector2 infoLoc = new Vector2(493, 387)*GameScreen.Scale;

        private readonly Rectangle infoBackRect = new Rectangle(0, 66, 225, 87);

        private readonly Rectangle arrowLUpRect =
            new Rectangle(580, 422, 20, 20).Scale(GameScreen.Scale, false);

        private readonly Rectangle arrowLDownRect =
            new Rectangle(580, 447, 20, 20).Scale(GameScreen.Scale, false);

        private readonly Rectangle rectangleLInfo =
            XnaExtensions.Scale(new Rectangle(610, 421, 92, 45), GameScreen.Scale, false);

        private readonly Rectangle rectangleRLeft =
            XnaExtensions.Scale(new Rectangle(420, 160, 22, 22), GameScreen.Scale, false);

        private readonly Rectangle rectangleRRight =
            XnaExtensions.Scale(new Rectangle(450, 160, 22, 22), GameScreen.Scale, false);

        private readonly Vector2 recipeListLoc = new Vector2(370, 160);
        private readonly Vector2 quantityPos = new Vector2(517, 432);
        /// <summary>
        /// Index into overallList of the shown category; -1 until a list is chosen.
        /// </summary>
        private int selectedList = -1;
        /// <summary>
        /// Most crafts the selected recipe allows; Select sets it before quantity mode opens.
        /// </summary>
        private int maxCrafted = 1;

        public CraftingScreen(Player player, int cores, bool fromPack)
            : base(player, cores, fromPack ? "ButtonTextures/ltrt-containment" : "ButtonTextures/ltrt-repair")
        {
            coreString = CoresInRange.ToString(CultureInfo.InvariantCulture);
            quantityString = GetIntString(quantity);
            this.fromPack = fromPack;
            // Reopens the category remembered for this entry point, or Maintenance when none is
            // stored.
            LastCategory = fromPack
                ? (player.LastPackMenu ?? "Maintenance")
                : (player.LastCentriforgeMenu ?? "Maintenance");
        }

        protected override void LoadContent(ContentManager contentManager)
        {
            texture = contentManager.Load<Texture2D>("MenuTextures\\Crafting\\craft-sheet");

            CreateButton("MenuTextures", "arrow-left", "arrow-left-selected", rectangleRLeft, () => Scroll(false),
                recipeControls);
            CreateButton("MenuTextures", "arrow-right", "arrow-right-selected", rectangleRRight, () => Scroll(true),
                recipeControls);

            // The up and down arrows belong to quantityControls, so they start disabled; they
            // change Quantity through its wrapping setter.
            CreateButton("MenuTextures", "arrow-up", "arrow-up-selected", arrowLUpRect, () => { ++Quantity; },
                quantityControls);

            CreateButton("MenuTextures", "arrow-down", "arrow-down-selected", arrowLDownRect, () => { --Quantity; },
                quantityControls);

            MouseButton createMouseButton = MouseButton.LoadStateButton(this, Content, CraftingFolder,
                "create-button", "create-button-hover", "create-button-active"
            );

            // The create button confirms through Select and, as part of quantityControls, responds
            // only in quantity mode.
            AddMouseButton(createMouseButton, rectangleLInfo, Select, quantityControls);

            string lastCategory = null;
            int maxCost = GetMaxCost();

            List<MenuEntry> currentSet = new List<MenuEntry>(20);

            // Keeps recipes the player's level allows and whose cost fits GetMaxCost, ordered so
            // each category's recipes are consecutive. A new list starts whenever the category
            // changes.
            foreach (Recipe recipe in from recipe in Recipes.Values
                                      where recipe.ProcessCost <= maxCost &&
                                            !(recipe.Level > Player.PlayerLevel)
                                      orderby recipe.RecipeItemCategory
                                      select recipe)
            {
                string category = recipe.RecipeItemCategory;

                if (category != lastCategory)
                {
                    // The finished category is sorted with EntryComparer before it is stored; on
                    // the first pass the set is empty and nothing is stored.
                    currentSet.Sort(new EntryComparer());
                    if (currentSet.Any())
                    {
                        overallList.Add(currentSet);
                        currentSet = new List<MenuEntry>(20);
                    }
                    lastCategory = category;
                    // Each list starts with a header entry holding the raw category text, which
                    // Combine later splits.
                    currentSet.Add(new CraftEntry(Font, lastCategory));
                }
                // Recipes costing more than the cores in range are still listed but marked
                // unavailable, so Select refuses them.
                CraftEntry craftEntry = new RecipeEntry(Font, recipe, recipe.ProcessCost <= CoresInRange);
                currentSet.Add(craftEntry);
            }

            // Stores the final category, which the loop has not yet stored.
            if (currentSet.Any()) overallList.Add(currentSet);

            // Combine must run before SetFromLastCategory, because it rewrites headers to the
            // parent names that LastCategory is matched against.
            Combine();
            SetFromLastCategory();
        }

        /// <summary>
        /// Merges lists whose header reads "Parent|Child" into one list per parent. Lists are
        /// walked from last to first, so removing the current list leaves the lower indices still
        /// to visit unchanged. The first list met for a parent gets a parent title inserted at its
        /// front. Siblings met later are earlier in order, and their entries go in at index 1,
        /// right after that title, copied back to front to keep their order. So "Tools|Drills" then
        /// "Tools|Saws" become one list: Tools, Drills, its recipes, Saws, its recipes.
        /// </summary>
        private void Combine()
        {
            Dictionary<string, List<MenuEntry>> combinedCategories = new Dictionary<string, List<MenuEntry>>(10);

            for (int listNo = overallList.Count - 1; listNo >= 0; --listNo)
            {
                List<MenuEntry> list = overallList[listNo];
                string category = list[0].Text;
                string[] split = category.Split('|');
                if (split.Length == 1)
                {
                    // A plain category header gets the title font; a sub-category header keeps the
                    // regular font and shows only the child name.
                    list[0].Font = TitleFont;
                }
                else
                {
                    string parent = split[0];
                    list[0].Text = split[1];
                    List<MenuEntry> parentList;
                    if (combinedCategories.TryGetValue(parent, out parentList))
                    {
                        for (int entryNo = list.Count - 1; entryNo >= 0; --entryNo)
                        {
                            parentList.Insert(1, list[entryNo]);
                        }
                        overallList.Remove(list);
                    }
                    else
                    {
                        parentList = list;
                        list.Insert(0, new CraftEntry(TitleFont, parent));
                        combinedCategories[parent] = list;
                    }
                }
            }
        }

        private void CreateButton(string folder, string deselect, string select, Rectangle bounds,
            Action action, List<MenuEntry> controlledBy)
        {
            MouseButton mouseButton = MouseButton.LoadStateButton(this, Content, folder, deselect, select);
            AddMouseButton(mouseButton, bounds, action, controlledBy);
        }

        private void AddMouseButton(MouseButton mouseButton, Rectangle bounds, Action selected, List<MenuEntry> controlledBy)
        {
            mouseButton.Bounds = bounds;
            mouseButton.Selected = selected;
            // Only recipe-mode controls start enabled, which matches the initial Recipes mode.
            mouseButton.IsEnabled = controlledBy == recipeControls;
            controlledBy.Add(mouseButton);
        }

        /// <summary>
        /// When opened from the pack, only recipes payable with the cores in range are listed.
        /// Otherwise the limit is the cheapest cost above that among level-eligible recipes, so the
        /// next tier appears as unavailable. With 3 cores and costs 2, 5 and 7 the limit is 5; with
        /// no costlier recipe it stays 3.
        /// </summary>
        private int GetMaxCost()
        {
            if (fromPack) return CoresInRange;
            List<Recipe> firstBehind = Recipes.Values.Where(recipe => recipe.ProcessCost > CoresInRange &&
                                                                      !(recipe.Level > Player.PlayerLevel)).ToList();
            if (!firstBehind.Any()) return CoresInRange;
            return firstBehind.Select(recipe => recipe.ProcessCost).Min();
        }

        /// <summary>
        /// Without a game world or tutorial manager the method returns before base.Update, so the
        /// screen does not advance. Any exception closes the screen and is logged instead of
        /// propagating.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            try
            {
                GameWorld gw = GameWorld.GAMEWORLD;
                if (gw == null) return;
                TutorialManager tManager = gw.tutorials;
                if (tManager == null)
                    return;
                tManager.Update(gameTime);

                // Requests the tutorial that matches whether the screen was opened from the pack.
                tManager.ShowTutorial(fromPack ? TutorialTypes.CraftingContainment : TutorialTypes.CraftingMenu,
                                      ControllingPlayer);
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
            catch (Exception ex)
            {
                ExitScreen();
                Logger.Log(ex);
            }
        }

        protected override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // All drawing fades with the screen transition.
            Color color = Color.White*TransitionAlpha;

            spriteBatch.Draw(texture, infoLoc, infoBackRect, GameScreen.Scale, color);
            spriteBatch.Draw(texture, menuLoc, menuBackRect, GameScreen.Scale, color);
            spriteBatch.Draw(texture, menuRLoc, menuRBackRect, GameScreen.Scale, color);
            spriteBatch.Draw(texture, createButtonLoc, createButtonRect, GameScreen.Scale, color);
            spriteBatch.Draw(texture, analyzeLocation, confirmCancelRect, GameScreen.Scale, color);
            spriteBatch.DrawString(XenoMinerFonts.SmallDigitalFont, coreString, countLocation, GameScreen.Scale, color);
            // Costs and the quantity text are highlighted only in quantity mode; in recipe mode
            // the quantity is drawn gray and the second glow texture is used.
            CostLine.Draw(spriteBatch, costs, CostPosition, control == Enum1.Quantity, GameScreen.Scale,
                                          TransitionAlpha);
            DrawDescription(spriteBatch);
            DrawItem(spriteBatch, gameTime);
            spriteBatch.DrawString(XenoMinerFonts.MediumDigitalFont, quantityString, quantityPos, GameScreen.Scale,
                                   control == Enum1.Quantity ? color : Color.Gray*TransitionAlpha);
            spriteBatch.Draw(control == Enum1.Quantity ? StaticResources.CraftingGlow : StaticResources.CraftingGlow2,
                             BackgroundRect, GameScreen.Scale, color);
        }

        /// <summary>
        /// The quantity branch of Select crafts lastQuantity, so this snapshot decides how many are
        /// made.
        /// </summary>
        protected override void SetSelectValue()
        {
            lastQuantity = quantity;
        }

        protected override bool Select(ref bool replace)
        {
            switch (control)
            {
                case Enum1.Recipes:
                {
                    if (!SelectedAvailable) return false;
                    // The maximum is the smallest whole number of crafts each ingredient allows,
                    // capped at _processLimit. Needing 3 ore and 2 crystal while holding 10 ore
                    // and 5 crystal gives min(100, 3, 2) = 2. A result of 0 keeps the screen in
                    // recipe mode.
                    maxCrafted = _processLimit;
                    foreach (RecipeItem item in SelectedRecipe.Items)
                    {
                        maxCrafted = Math.Min(maxCrafted, GetAvailable(item.Item)/item.Amount);
                    }
                    if (maxCrafted == 0) return false;
                    // maxCrafted must be set before this assignment, because the Quantity setter
                    // reads it to wrap the value.
                    Quantity = 1;
                    Control = Enum1.Quantity;
                    break;
                }
                case Enum1.Quantity:
                {
                    if (SelectedRecipe == null) return false;
                    // Crafts and removes ingredients for lastQuantity crafts, and calls
                    // RemoveAvailableCache with the crafted item's name. It then resets the count
                    // and mode and sets replace to true for the caller.
                    SelectedRecipe.Craft(Player, lastQuantity);
                    ConsumeIngredients(SelectedRecipe, lastQuantity);
                    RemoveAvailableCache(SelectedRecipe.CraftItem.Name);
                    Quantity = 0;
                    Control = Enum1.Recipes;
                    replace = true;
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// True only when the highlighted entry is a recipe entry marked available; header entries
        /// give false.
        /// </summary>
        private bool SelectedAvailable
        {
            get
            {
                RecipeEntry recipeEntry = ItemList.SelectedItem as RecipeEntry;
                return recipeEntry != null && recipeEntry.Available;
            }
        }

        /// <summary>
        /// Each group is enabled only in its own mode, so clicks cannot change the count while
        /// browsing or switch lists while choosing a count.
        /// </summary>
        private void EnableControls(Enum1 newControl)
        {
            foreach (MenuEntry entry in recipeControls)
            {
                entry.IsEnabled = newControl == Enum1.Recipes;
            }
            foreach (MenuEntry entry in quantityControls)
            {
                entry.IsEnabled = newControl == Enum1.Quantity;
            }
        }

        /// <summary>
        /// In quantity mode, scrolling changes the count instead of moving the list, and the setter
        /// wraps past either end.
        /// </summary>
        protected override void ScrollUp()
        {
            if (control == Enum1.Recipes)
            {
                base.ScrollUp();
                return;
            }
            ++Quantity;
        }

        protected override void ScrollDown()
        {
            if (control == Enum1.Recipes)
            {
                base.ScrollDown();
                return;
            }
            --Quantity;
        }

        /// <summary>
        /// Backing out of quantity mode returns to the recipe list and resets the count; only in
        /// recipe mode does cancel go to the base screen.
        /// </summary>
        protected override void Cancel()
        {
            if (control == Enum1.Quantity)
            {
                Control = Enum1.Recipes;
                Quantity = 0;
            }
            else base.Cancel();
        }

        /// <summary>
        /// The destination depends only on fromPack, and both transition times are zeroed so the
        /// swap is immediate.
        /// </summary>
        protected override GameScreen SwitchMenu(bool previous)
        {
            TransitionOffTime = TimeSpan.Zero;
            if (fromPack)
            {
                InventoryScreen inventoryScreen = new InventoryScreen(Player);
                inventoryScreen.TransitionOnTime = TimeSpan.Zero;
                return inventoryScreen;
            }
            else
            {
                ItemFixScreen itemFixScreen = new ItemFixScreen(Player, CoresInRange);
                itemFixScreen.TransitionOnTime = TimeSpan.Zero;
                return itemFixScreen;
            }
        }

        /// <summary>
        /// Rebuilds the cost lines for the selected recipe; with no selected recipe the list stays
        /// empty. In quantity mode each requirement is multiplied by the count, so 3 ore at
        /// quantity 4 shows 12 against what is held.
        /// </summary>
        protected override void UpdateSelection(CraftEntry entry)
        {
            costs.Clear();
            if (SelectedRecipe == null) return;
            foreach (RecipeItem recipeItem in SelectedRecipe.Items)
            {
                int required = recipeItem.Amount;
                int available = GetAvailable(recipeItem.Item);
                if (control == Enum1.Quantity)
                    required *= quantity;
                costs.Add(GetCostData(recipeItem.Item, required, available));
            }
        }

        /// <summary>
        /// Removes Amount times numberCreated of each ingredient and flags the screen for update.
        /// </summary>
        private void ConsumeIngredients(Recipe recipe, int numberCreated)
        {
            foreach (RecipeItem recipeItem in recipe.Items)
            {
                RemoveAvailable(recipeItem.Item, recipeItem.Amount*numberCreated);
            }
            _update = true;
        }

        /// <summary>
        /// In recipe mode, shoulder buttons and left/right keys switch category before the item
        /// list sees the input, and input the list consumes skips base handling. Without a
        /// controlling player nothing is handled.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (ControllingPlayer == null) return;
            PlayerIndex playerIndex = (PlayerIndex) ControllingPlayer;
            if (control == Enum1.Recipes)
            {
                if (input.IsNewButtonPress(Buttons.RightShoulder, playerIndex) ||
                    input.IsNewKeyPress(Keys.Right, playerIndex))
                {
                    Scroll(true);
                    return;
                }
                if (input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex) ||
                    input.IsNewKeyPress(Keys.Left, playerIndex))
                {
                    Scroll(false);
                    return;
                }

                if (ItemList.HandleInput(this, gameTime, input)) return;
            }
            base.HandleInput(gameTime, input);
        }

        /// <summary>
        /// Steps one category forward or back and wraps at both ends: with 3 lists, back from 0
        /// gives 2 and forward from 2 gives 0.
        /// </summary>
        private void Scroll(bool forward)
        {
            selectedList += forward ? 1 : -1;

            if (selectedList < 0)
            {
                selectedList = overallList.Count() - 1;
            }
            else if (selectedList >= overallList.Count())
            {
                selectedList = 0;
            }
            Scroll(selectedList);
        }

        /// <summary>
        /// Shows the list at the given index and remembers its header text as LastCategory.
        /// ItemList is appended to recipeControls on every call, so EnableControls toggles it along
        /// with the recipe buttons.
        /// </summary>
        private void Scroll(int toNumber)
        {
            List<MenuEntry> overall = overallList[toNumber];
            if (overall.Any()) LastCategory = overall[0].Text;
            ItemList.Items = overall;
            recipeControls.Add(ItemList);
            _update = true;
        }

        /// <summary>
        /// Opens the list whose header matches LastCategory, or the first list when none matches.
        /// When LastCategory is null it only sets the index to 0 and shows no list.
        /// </summary>
        private void SetFromLastCategory()
        {
            if (LastCategory == null)
            {
                selectedList = 0;
                return;
            }

            int count = 0;
            foreach (List<MenuEntry> overall in overallList)
            {
                if (overall[0].Text.Equals(LastCategory)) break;
                ++count;
            }
            selectedList = count != overallList.Count ? count : 0;
            Scroll(selectedList);
        }

        /// <summary>
        /// Saves the viewed category in the player slot for how the screen was opened, so the next
        /// visit reopens it.
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            if (Player != null)
            {
                if (fromPack)
                {
                    Player.LastPackMenu = LastCategory;
                    return;
                }
                Player.LastCentriforgeMenu = LastCategory;
            }
        }

        /// <summary>
        /// Recipes browses the category lists; Quantity chooses how many of the selected recipe to
        /// craft.
        /// </summary>
        private enum Enum1
        {
            Recipes,
            Quantity
        }
    }
}
