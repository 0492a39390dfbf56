/*
 * A two-mode item screen on the centriforge. Repair spends materials to fix damaged items, and
 * Reclaim turns items back into part of their recipe's ingredients. SwitchToMenu rebuilds the item
 * list for the chosen mode. The base calls UpdateSelection when the selection changes, which fills
 * the cost rows Draw shows. Select then does the repair at once, or for reclaim opens a
 * confirmation whose answer finishes the job. Shoulder buttons or the two mouse buttons flip the
 * mode, and SwitchMenu moves to the crafting screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using System.Collections.Generic;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using MessageBox = Prilerel.Screens.Menu.MessageBox;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Screens;


namespace SpaceMiner.Screens
{
    public class ItemFixScreen : CentriforgeScreen
    {
        public enum ScreenMode { Repair, Reclaim }

        private Texture2D _craftingOptions;

        /// <summary>
        /// Repair costs, each with its available count, checked in Repair before anything is spent.
        /// </summary>
        private readonly List<CostData> _costData = new List<CostData>(10);
        /// <summary>
        /// Reclaim yields. Their available value is -1, so CostLine leaves out the availability
        /// box.
        /// </summary>
        private readonly List<CostData> _costData2 = new List<CostData>(10);

        private readonly Vector2 _repairPosition = new Vector2(245, 160) * GameScreen.Scale;
        private readonly Vector2 _reclaimPosition = new Vector2(329, 160) * GameScreen.Scale;

        private readonly Rectangle _reclaim = new Rectangle(0, 44, 84, 22);
        private readonly Rectangle _repair = new Rectangle(84, 44, 66, 22);

        private MouseButton _repairButton;
        private MouseButton _reclaimButton;

        private DisplayButtons _reclaimMenu;
        private DisplayButtons _repairMenu;

        private Vector2 _reclaimTextPosition;

        private ScreenMode _mode;

        /// <summary>
        /// Share of ingredients returned by a reclaim, used only in ReclaimAmount.
        /// </summary>
        private float _repairCost;

        public ItemFixScreen(Player player, int cores)
            : base(player, cores, "ButtonTextures/ltrt-centriforge")
        {
            TransitionOnTime = System.TimeSpan.Zero;
            ScrollItems = 14;
            _repairCost = 0.75f;
        }

        protected override void LoadContent(ContentManager contentManager)
        {
            _craftingOptions = contentManager.Load<Texture2D>("MenuTextures\\Crafting\\repair-sheet");
            _repairButton = MouseButton.LoadStateButton(this, contentManager, CraftingFolder, "repair-text-inactive", "repair-text-hover", "repair-text-active");
            _repairButton.Selected = RepairSelected;
            _repairButton.Position = _repairPosition;
            _reclaimButton = MouseButton.LoadStateButton(this, contentManager, CraftingFolder, "reclaim-text-inactive", "reclaim-text-hover", "reclaim-text-active");
            _reclaimButton.Selected = ReclaimSelected;
            _reclaimButton.Position = _reclaimPosition;
            _reclaimTextPosition = _reclaimPosition + new Vector2(_reclaimButton.Width + 10, 0);
            _repairMenu = new DisplayButtons(contentManager, "a-repair");
            _reclaimMenu = new DisplayButtons(contentManager, "a-reclaim");
            var back = new DisplayButtons(contentManager, "b-back");

            // The button area spans from the background's left edge to the switch bounds, level
            // with them. Both button sets share the back button.
            var costing = new Rectangle(BackgroundRect.X, SwitchBounds.Y, SwitchBounds.X - BackgroundRect.X, SwitchBounds.Height);
            var repairButtons = new List<DisplayButtons>();
            repairButtons.Add(_repairMenu);
            repairButtons.Add(back);
            AddButtons(repairButtons, costing);
            var reclaimButtons = new List<DisplayButtons>();
            reclaimButtons.Add(_reclaimMenu);
            reclaimButtons.Add(back);
            AddButtons(reclaimButtons, costing);

            // Must come after the buttons exist, since it sets their toggles and visibility.
            SwitchToMenu(ScreenMode.Repair);
        }

        /// <summary>
        /// Syncs the toggles and prompts with the mode, then replaces the list. An empty list gets
        /// one "NO ITEMS" title entry, so it always has something to show.
        /// </summary>
        private void SwitchToMenu(ScreenMode screenMode)
        {
            _mode = screenMode;
            var mode = screenMode == ScreenMode.Repair;
            _repairButton.Toggled = mode;
            _reclaimButton.Toggled = !mode;
            _repairMenu.Visible = mode;
            _reclaimMenu.Visible = !mode;
            var items = mode ? RepairMenu() : ReclaimMenu();
            if (!items.Any()) items.Add(new CraftEntry(TitleFont, "NO ITEMS"));
            ItemList.Items = items;
            _update = true;
        }

        /// <summary>
        /// Equipped damaged items come first, then damaged stored items. Each heading is added only
        /// when at least one item falls under it.
        /// </summary>
        private List<MenuEntry> RepairMenu()
        {
            var menuEntries = new List<MenuEntry>(30);
            var equiped = false;
            foreach (var item in Player.GetEquipment())
            {
                if (item.Damage > 0)
                {
                    if (!equiped)
                    {
                        menuEntries.Add(new CraftEntry(TitleFont, "EQUIPPED"));
                        equiped = true;
                    }
                    menuEntries.Add(new RepairEntry(GameFonts.SmallFont, item, false));
                }
            }
            var repair = Player.GetItems().Where(o => o.Damage > 0).ToList();
            if (repair.Any())
            {
                menuEntries.Add(new CraftEntry(TitleFont, "STORAGE"));
                menuEntries.AddRange(repair.Select(o => (MenuEntry)new RepairEntry(GameFonts.SmallFont, o, false)));
            }
            return menuEntries;
        }

        /// <summary>
        /// Lists only stored items whose name has a recipe, since the recipe sets what comes back.
        /// </summary>
        private List<MenuEntry> ReclaimMenu()
        {
            var menuEntries = new List<MenuEntry>(30);
            var items = Player.GetItems().ToList();
            foreach (var item in items.Where(o => Recipes.ContainsKey(o.Name)))
            {
                menuEntries.Add(new RepairEntry(GameFonts.SmallFont, item, true));
            }
            return menuEntries;
        }

        /// <summary>
        /// Repair happens at once, and the list is rebuilt only if the entry was removed. Reclaim
        /// just opens the confirmation, and its outcome arrives later in reclaim_MenuSelected.
        /// </summary>
        protected override bool Select(ref bool replace)
        {
            var entry = ItemList.SelectedItem as RepairEntry;
            if (entry != null && entry.Item != null)
            {
                bool removeEntry = false;
                if (_mode == ScreenMode.Repair)
                {
                    removeEntry = Repair(entry);
                    if (removeEntry && ItemList.Remove(entry)) RefreshMenu();
                    return removeEntry;
                }
                reclaim_Selected(entry);
                return true;
            }
            return false;
        }

        private void RefreshMenu()
        {
            SwitchToMenu(_mode);
        }

        /// <summary>
        /// Nothing is spent unless every cost is enough. The item is repaired before the materials
        /// are removed.
        /// </summary>
        private bool Repair(RepairEntry repairEntry)
        {
            if (repairEntry.Repairable)
            {
                if (!_costData.Any(o => !o.Enough))
                {
                    repairEntry.Item.Repair();
                    int count;
                    foreach (var cost in _costData)
                    {
                        count = cost.CostValue;
                        // GetItem turns a stackable material into one item of the whole amount and
                        // sets count to 1. Other materials keep count and are removed one at a
                        // time, count times.
                        var item = GetItem(cost.Text, ref count);
                        RemoveAvailable(item.Name, cost.CostValue);
                        while (count-- > 0) Player.RemoveFromInventory(item);
                    }
                    return true;
                }
            }
            return false;
        }

        private void reclaim_Selected(RepairEntry repairEntry)
        {
            // The handler is attached after the box is added to the game world. The answer is
            // handled in reclaim_MenuSelected.
            var confirm = MessageBox.CreateConfirm("Reclaim", string.Format("Are you sure you want to reclaim {0}?", repairEntry.Item.Name), -1);
            confirm.TransitionOffTime = System.TimeSpan.Zero;
            GameWorld.AddScreen(confirm);
            confirm.Selected += reclaim_MenuSelected;
        }

        protected override GameScreen SwitchMenu(bool previous)
        {
            // Both screens get zero transition times, so switching happens with no fade.
            TransitionOffTime = System.TimeSpan.Zero;
            var screen = new CraftingScreen(Player, CoresInRange, false);
            screen.TransitionOnTime = System.TimeSpan.Zero;
            return screen;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passes false for being covered, so this screen keeps updating under the confirmation
            // box.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        protected override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Draws nothing unless this is the top screen.
            if (!IsTop)
            {
                return;
            }
            var faded = Color.White * TransitionAlpha;
            var pos = CostPosition;
            var p = 22 * Scale;
            // Starts one heading row above CostPosition. Each block puts its label there and then
            // moves down a row for its cost lines.
            pos.Y -= p;
            if (_costData.Any())
            {
                spriteBatch.Draw(_craftingOptions, pos + new Vector2(2, -2), _reclaim, faded);
                pos.Y += p;
                var resizeY = CostLine.Draw(spriteBatch, _costData, pos, true, Scale, TransitionAlpha);
                pos.Y += resizeY;
            }
            if (_costData2.Any())
            {
                spriteBatch.Draw(_craftingOptions, pos, _repair, Scale, faded);
                pos.Y += p;
                CostLine.Draw(spriteBatch, _costData2, pos, true, Scale, TransitionAlpha);
            }
            DrawDescription(spriteBatch);
            DrawItem(spriteBatch, gameTime);
            spriteBatch.Draw(StaticResources.CraftingGlow2, BackgroundRect, Scale, Color.White * TransitionAlpha);
        }

        /// <summary>
        /// Clears both cost lists, then stops early if there is no recipe, no item, or the entry is
        /// not a RepairEntry.
        /// </summary>
        protected override void UpdateSelection(CraftEntry entry)
        {
            _costData.Clear();
            _costData2.Clear();
            if (SelectedRecipe == null) return;
            var item = entry.Item;
            if (item == null) return;
            var repairEntry = entry as RepairEntry;
            if (repairEntry == null) return;
            if (_mode == ScreenMode.Repair)
            {
                // Each repair cost is the ingredient amount times Damage/100, rounded down. For
                // example, an amount of 10 at 35 damage costs 3, and costs of 0 are skipped.
                var percentage = item.Damage / 100f;
                int maxValue = 0;
                string maxItem = null;
                foreach (var recipeItem in SelectedRecipe.Items)
                {
                    // Keeps the ingredient with the largest amount. Only a strictly larger one
                    // replaces it, so the first of equal amounts wins.
                    if (System.Math.Max(maxValue, recipeItem.Amount) > maxValue)
                    {
                        maxValue = recipeItem.Amount;
                        maxItem = recipeItem.Item;
                    }
                    var cost = (int)(recipeItem.Amount * percentage);
                    if (cost == 0) continue;
                    var available = GetAvailable(recipeItem.Item);
                    _costData.Add(GetCostData(recipeItem.Item, cost, available));
                }
                // If every cost rounded to 0, the repair still costs 1 of the largest ingredient.
                if (!_costData.Any())
                {
                    var max = GetAvailable(maxItem);
                    _costData.Add(GetCostData(maxItem, 1, max));
                }
            }
            else
            {
                foreach (var recipeItem in SelectedRecipe.Items)
                {
                    var amount = ReclaimAmount(recipeItem, item, SelectedRecipe.Amount);
                    _costData2.Add(GetCostData(recipeItem.Item, amount, -1));
                }
            }
        }

        /// <summary>
        /// The yield is the ingredient amount × (1 − damage share) × _repairCost × the item's
        /// amount ÷ the recipe's output, rounded down. For example, an undamaged item of amount 2,
        /// from a recipe making 1 and needing 8 of an ingredient, gives 8 × 1 × 0.75 × 2 / 1 = 12.
        /// </summary>
        private int ReclaimAmount(RecipeItem recipeItem, SpaceMiner.GameObjects.BaseItem item, int recipeAmount)
        {
            float percentage = 1 - (item.Damage / 100);
            int amount = item.Amount;
            return (int)(recipeItem.Amount * percentage * _repairCost * amount / recipeAmount);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Input is ignored until a controlling player is set.
            if (!ControllingPlayer.HasValue) return;
            var playerIndex = ControllingPlayer.Value;
            // Either shoulder button toggles between the two modes. Any other input goes to the
            // base.
            if (input.IsNewButtonPress(Buttons.RightShoulder, playerIndex) || input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex))
            {
                SwitchToMenu(_mode == ScreenMode.Reclaim ? ScreenMode.Repair : ScreenMode.Reclaim);
            }
            else
            {
                base.HandleInput(gameTime, input);
            }
        }

        /// <summary>
        /// Acts on the item selected when the answer arrives. The message box is closed only when
        /// that item can be reclaimed, and it is reclaimed only on Yes.
        /// </summary>
        private void reclaim_MenuSelected(object sender, PlayerIndexEventArgs e)
        {
            var selected = ItemList.SelectedItem as RepairEntry;
            if (selected != null && selected.Reclaimable)
            {
                var selection = sender as MbMessage;
                if (selection == null) return;
                if (selection.IsYes)
                {
                    Reclaim(selected, SelectedRecipe);
                }
                selection.Close();
            }
        }

        private void Reclaim(RepairEntry repairEntry, Recipe recipe)
        {
            if (repairEntry != null && recipe != null)
            {
                var item = repairEntry.Item;
                if (item == null) return;
                // Ingredients are added only if removing the item succeeds, so a failed removal
                // yields nothing.
                if (Player.RemoveFromInventory(item, true))
                {
                    int count;
                    BaseItem addItem;
                    foreach (var recipeItem in recipe.Items)
                    {
                        count = ReclaimAmount(recipeItem, item, recipe.Amount);
                        // Same stacking rule as in Repair: a stackable result is added once with
                        // the whole amount.
                        addItem = GetItem(recipeItem.Item, ref count);
                        while (count-- > 0) Player.AddToInventory(addItem);
                    }
                    if (ItemList.Remove(repairEntry))
                    {
                        RefreshMenu();
                    }
                    AudioManager.PlaySound(SoundType.ReclaimItem);
                }
            }
        }

        /// <summary>
        /// Makes a new item by name. For stackable or general items, count moves into the item's
        /// Amount and count becomes 1. Otherwise count is left as the number of copies the caller
        /// should handle.
        /// </summary>
        private BaseItem GetItem(string name, ref int count)
        {
            var newItem = ItemFactory.GetItem(name);
            var newStackItem = newItem as VoxelStackItem;
            if (newStackItem != null)
            {
                newStackItem.Amount = count;
                count = 1;
            }
            var newGeneralItem = newItem as GeneralItem;
            if (newGeneralItem != null)
            {
                newGeneralItem.Amount = count;
                count = 1;
            }
            return newItem;
        }

        private void RepairSelected()
        {
            SwitchToMenu(ScreenMode.Repair);
        }

        private void ReclaimSelected()
        {
            SwitchToMenu(ScreenMode.Reclaim);
        }
    }
}
