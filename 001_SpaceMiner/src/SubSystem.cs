/*
 * HUD dock listing the player's equipment that supports interaction. Up and down move a highlight
 * through that list, B or Enter toggles a selected mode, and while selected all other input goes
 * to the chosen gear. UpdateItems rebuilds the list and should run before lookups, so
 * SelectedIndex refers to current items. It deselects first, so the previously selected gear gets
 * its ResetInteraction call. Navigation wraps at both ends and is blocked while an item is
 * selected.
 */
namespace SpaceMiner
{
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    using SpaceMiner.GameObjects;

    using Prilerel;

    using Microsoft.Xna.Framework.Content;

    public class SubSystem : HudItem
    {
        private readonly Player player;
        /// <summary>
        /// Ten is only the starting capacity; the list grows as needed.
        /// </summary>
        private readonly List<Gear> Items = new List<Gear>(10);
        private Texture2D image;
        private int SelectedIndex;
        private bool IsSelected;

        public SubSystem(Player player)
        {
            this.player = player;
            this.Position = new Vector2(300, 550);
            this.OffWhenFocusLost = true;
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            this.image = contentManager.Load("Item_Dock");
        }

        public void UpdateItems()
        {
            // Deselecting before the list is cleared makes sure the reset reaches the item that
            // was actually selected.
            this.DeSelect();

            this.Items.Clear();
            IEnumerable<Gear> equipments = this.player.GetEquipment();
            this.Items.AddRange(equipments.Where(gear => gear.HasInteraction));

            // Selects the last item; with 3 items the index is 2. An empty list gives 0, which
            // SelectedItem treats as no item.
            this.SelectedIndex = (int)MathHelper.Max(0, this.Items.Count - 1);
        }

        public Gear GetItem(out bool selected)
        {
            selected = this.IsSelected;
            return this.SelectedItem;
        }

        public Gear GetPrevItem()
        {
            // Looks back one place with wrap-around: from index 0 of 3 items it returns index 2.
            // An empty list gives -1 and returns null.
            int id = this.SelectedIndex - 1;
            if (id < 0) id = this.Items.Count() - 1;
            if (id >= this.Items.Count()) id = 0;

            if (id < 0 || id >= this.Items.Count()) return null;

            return this.Items[id];
        }

        public Gear GetNextItem()
        {
            // Looks forward one place with wrap-around: from the last index it returns item 0. An
            // empty list returns null.
            int id = this.SelectedIndex + 1;
            if (id < 0) id = this.Items.Count() - 1;
            if (id >= this.Items.Count()) id = 0;

            if (id >= this.Items.Count()) return null;

            return this.Items[id];
        }

        private Gear SelectedItem
        {
            get
            {
                // An index at or past the end, which includes any index into an empty list, yields
                // null.
                if (this.SelectedIndex >= this.Items.Count()) return null;
                return this.Items[this.SelectedIndex];
            }
        }

        public bool HandleInput(InputState inputState, PlayerIndex playerIndex, GameTime gameTime)
        {
            // The toggle keys are checked first and always return false, even when an item becomes
            // selected.
            if (inputState.IsNewButtonPress(Buttons.B, playerIndex) ||
                inputState.IsNewKeyPress(Keys.Enter, playerIndex))
            {
                // Inversed selection.
                this.ToggleSelection();
                return false;
            }
            else if (!this.IsSelected)
            {
                // Up steps backward and down steps forward. Both return false, so navigation never
                // reports input as handled.
                if (inputState.IsNewButtonPress(Buttons.DPadUp, playerIndex) ||
                    inputState.IsNewKeyPress(Keys.Up, playerIndex))
                {
                    this.SelectNext(false);
                }
                else if (inputState.IsNewButtonPress(Buttons.DPadDown, playerIndex) ||
                         inputState.IsNewKeyPress(Keys.Down, playerIndex))
                {
                    this.SelectNext(true);
                }

                return false;
            }
            else
            {
                Gear selected = this.SelectedItem;
                // Returns whatever the gear reports, or false when no item is at the index.
                return selected != null && selected.HandleInteraction(gameTime, inputState, playerIndex);
            }
        }

        private void DeSelect()
        {
            // Toggles only when something is selected, so ResetInteraction is never called for an
            // item that was not selected.
            if (this.IsSelected == false) return;

            this.ToggleSelection();
        }

        private void ToggleSelection()
        {
            // The flag flips first, and its new value decides whether the current item is reset or
            // selected.
            this.IsSelected = !this.IsSelected;

            // Deselect and return
            if (this.IsSelected == false)
            {
                this.SelectedItem.ResetInteraction();
                return;
            }

            this.SelectedItem.SelectInteraction();

            // Tutorial hook for Jetpack selection
            if (this.SelectedItem is GameObjects.Items.BodyArmor && ((GameObjects.Items.BodyArmor)this.SelectedItem).Jetpack > 0F)
            {
                GameWorld.ShowTutorial(TutorialTypes.Jetpack);
            }
        }

        private void SelectNext(bool forward)
        {
            if (this.IsSelected) return;

            if (forward)
            {
                // Forward wraps at Count: with 3 items, index 2 goes to 3 and then back to 0.
                if (++this.SelectedIndex == this.Items.Count)
                {
                    this.SelectedIndex = 0;
                }
            }
            else if (--this.SelectedIndex < 0)
            {
                this.SelectedIndex = this.Items.Count - 1;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Only the dock image is drawn, tinted the HUD blue; the items themselves are not
            // drawn here.
            spriteBatch.Draw(this.image, this.Position, GlobalHelpers.HudBlueColor);
        }
    }
}
