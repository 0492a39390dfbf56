/*
 * Provides a shared base for crafting-style menu screens. It draws a centred background, an
 * optional close-switch graphic, a scroll list of craft entries and the selected recipe's name,
 * then hands the rest of the drawing to a subclass. Keyboard, pad or mouse input moves the list
 * selection. A change sets the _update flag, so the next draw resolves the recipe, its wrapped
 * description and the item preview once before calling UpdateSelection. Subclasses supply content
 * loading, selection, drawing and optional menu switching, and share a cache of available item
 * counts read from the player. LoadContent must run before input or drawing, because it creates
 * ItemList.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.Screens
{
    public abstract class CentriforgeScreen : MenuScreen
    {
        protected const string CraftingFolder = @"MenuTextures\Crafting\";

        /// <summary>
        /// Taken from shared resources when the screen is constructed; its size sets BackgroundRect
        /// in LoadContent.
        /// </summary>
        private readonly Texture2D background = StaticResources.CraftingBackground;
        private readonly string closeSwitchGfx;

        private Texture2D closeSwitchTexture;
        private Vector2 closeSwitchPosition;
        private string recipeInformation;

        private readonly ItemBox itemBox;
        private string itemInformation;
        private readonly List<DisplayButtons> buttons = new List<DisplayButtons>();

        /// <summary>
        /// Updates selection, if false it does not update, it will only update info when changing selections. 
        /// Need to reset to true when required
        /// </summary>
        protected bool _update = true;

        protected static bool RoundScale { get; set; }

        /// <summary>
        /// Unlocks max available items in player inventory, for testing
        /// </summary>
        private bool infiniteItems;

        /// <summary>
        /// The shared codex dictionary, searched by GetRecipe, first with an entry's text and then
        /// with its item name.
        /// </summary>
        protected readonly Dictionary<string, Recipe> Recipes = RecipeCodex.Codex.Properties;
        protected readonly Vector2 CostPosition = new Vector2(490f, 215f) * GameScreen.Scale;
        private readonly Vector2 descriptionPosition = new Vector2(733f, 182f) * GameScreen.Scale;
        /// <summary>
        /// Unlike the positions above, these two are not multiplied by GameScreen.Scale here; the
        /// scale is passed separately when they are drawn.
        /// </summary>
        private readonly Vector2 informationPosition = new Vector2(523f, 114f);
        private readonly Vector2 itemInformationPosition = new Vector2(885f, 425f);
        protected SpriteFont TitleFont { get; set; }
        protected Player Player { get; private set; }
        protected int CoresInRange { get; private set;}
        protected Rectangle BackgroundRect { get; private set;}
        protected bool DrawSwitch { get; set; }
        protected Rectangle SwitchBounds { get; private set;}
        protected ScrollList ItemList { get; private set;}
        protected Recipe SelectedRecipe { get; private set;}
        protected int ScrollItems { get; set;}
        /// <summary>
        /// Maps item name to a count, filled lazily by GetAvailable. Counts are lowered by
        /// RemoveAvailable and re-read from the player only after RemoveAvailableCache drops them.
        /// </summary>
        private readonly Dictionary<string, int> available = new Dictionary<string, int>();

        protected CentriforgeScreen(Player player, int cores, string switchGfx)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.Zero;
            Player = player;
            closeSwitchGfx = switchGfx;
            DrawSwitch = true;
            new CloseButton(this) {
                Position = new Vector2(1013f, 97f) * GameScreen.Scale
            };
            CoresInRange = cores;
            IsPopup = false;
            Font = GameFonts.SmallFont;
            TitleFont = GameFonts.MediumFont;
            // Bounds are in unscaled layout coordinates; the scale goes to the ItemBox
            // constructor.
            itemBox = new ItemBox(GameScreen.Scale) {Bounds = new Rectangle(733, 425, 144, 144)};
            // Fourteen rows by default. A subclass constructor may change this, because ItemList
            // is created from it later, in LoadContent.
            ScrollItems = 14;
        }

        public override void LoadContent()
        {
            ItemList = new ScrollList(ScrollItems) { Position = new Vector2(253f, 197f) * GameScreen.Scale };
            ContentManager content = Content;
            // Centres the background in a 1280x720 layout using integer division; for example, a
            // 1000x600 texture lands at X=140, Y=60.
            BackgroundRect = new Rectangle((1280 - background.Width) / 2, (720 - background.Height) / 2, background.Width, background.Height);
            if (!string.IsNullOrEmpty(closeSwitchGfx))
            {
                closeSwitchTexture = content.Load<Texture2D>(closeSwitchGfx);
                // The switch is centred horizontally, with its bottom edge 50*Scale above the
                // background's bottom. SwitchBounds gives subclasses its hit area.
                closeSwitchPosition = new Vector2(BackgroundRect.X + (BackgroundRect.Width - closeSwitchTexture.Width) / 2, 
                    BackgroundRect.Bottom - closeSwitchTexture.Height - (50f * GameScreen.Scale));
                SwitchBounds = new Rectangle((int)closeSwitchPosition.X, (int)closeSwitchPosition.Y,
                    closeSwitchTexture.Width, closeSwitchTexture.Height);
            }

            // Subclass content loads after the shared layout is known and before the base menu
            // finishes loading.
            LoadContent(content);
            base.LoadContent();
        }

        protected abstract void LoadContent(ContentManager content);

        /// <summary>
        /// Button bindings for navigation and input
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if(!ControllingPlayer.HasValue)
                return;
            bool previous;
            if (input.PreviousMenu(ControllingPlayer) || input.NextMenu(ControllingPlayer))
            {
                // previous is assigned inline, so if both menu keys are pressed the previous
                // direction wins. The early return consumes the key even when SwitchMenu returns
                // null, as the default does.
                GameScreen swap = SwitchMenu(previous = input.PreviousMenu(ControllingPlayer));
                if (swap != null)
                {
                    AudioManager.PlaySound(SoundType.ChangeMenu);
                    GameWorld.AddScreen(swap);
                    ExitScreen(); 
                }
                return;
            }
            // Mouse handling runs first. The else-if chain then handles at most one of up, down,
            // cancel or select per frame, in that priority.
            HandleMouse(gameTime, input);
            if (input.IsMenuUpHeld(ControllingPlayer))
            {
                IgnoreMouse = true;
                ScrollUp();
            }
            else if (input.IsMenuDownHeld(ControllingPlayer))
            {
                IgnoreMouse = true;
                ScrollDown();
            }
            else if (input.IsMenuCancel(ControllingPlayer.Value))
                Cancel();
            else if (input.IsMenuSelect(ControllingPlayer.Value))
                Select();
        }

        protected void Select()
        {
            // SetSelectValue runs before the subclass Select so that the value is prepared when
            // Select checks it.
            SetSelectValue();
            bool playSound = false;
            // If the subclass sets the flag to true, the Forward sound is skipped. A false result
            // plays the failure sound instead.
            if (Select(ref playSound))
            {
                if (playSound)
                    return;
                AudioManager.PlaySound(SoundType.Forward);
            }
            else
                PlayFailure();
        }

        /// <summary>
        /// Updates cursor position and checks for mouse click selection
        /// </summary>
        protected override bool HandleMouseMenu(GameTime gameTime ,bool clicked)
        {
            bool changed;
            // True when the mouse is over the list; changed reports that a different row is now
            // highlighted.
            if(ItemList.SetPosition(MousePos, out changed))
            {
                    // A disabled list still takes the mouse, but gives no selection, sound or
                    // redraw.
                    if(!ItemList.IsEnabled)
                        return MouseMoved;
                    if (changed)
                    {
                        _update = true;
                        PlayMenuMovedSound(gameTime);
                    }
                    if (clicked)
                        Select();
                return MouseMoved;
            }
            return base.HandleMouseMenu(gameTime, clicked);
        }

        /// <summary>
        /// Returns true if it is possible to select the current item
        /// </summary>
        protected abstract bool Select(ref bool replace);

        /// <summary>
        /// Sets value after checking available currency
        /// </summary>
        protected virtual void SetSelectValue()
        {
        }

        protected void PlayFailure()
        {
            AudioManager.PlaySound(SoundType.CantPlaceHere);
        }

        protected void AddButtons(IList<DisplayButtons> buttons, Rectangle bounds)
        {
            // Spaces the buttons evenly with equal gaps before, between and after them. For a
            // bounds width of 300 and two 60-wide images, the gap is (300-120)/3=60, so the
            // buttons start at X+60 and X+180. Positions are computed in layout units, then
            // multiplied by Scale. An empty list places nothing.
            int totalWidth = buttons.Sum(displayButtons => displayButtons.Image.Width),
                buttonWidth = (bounds.Width - totalWidth)/(buttons.Count + 1),
                x = bounds.X + buttonWidth;
            foreach(var button in buttons)
            {
                button.Position = new Vector2(x, bounds.Y + (bounds.Height - button.Image.Height)/2) * GameScreen.Scale;
                x += button.Image.Width + buttonWidth;
                AddButton(button);
            }
        }

        protected void AddButton(DisplayButtons button)
        {
            buttons.Add(button);
        }

        protected virtual void ScrollUp()
        {
            // The selection change fires only when the list actually moved, so holding at an end
            // of the list stays silent.
            if(ItemList.MoveUp())
                OnSelectionChanged();
        }

        protected virtual void ScrollDown()
        {
            if(ItemList.MoveDown())
                OnSelectionChanged();
        }

        protected virtual void OnSelectionChanged()
        {
            PlayMenuMovedSound();
            // Marks the selection info stale; it is rebuilt at the start of the next DrawScreen.
            _update = true;
        }

        protected override void PlayMenuMovedSound()
        {
            AudioManager.PlaySound(SoundType.MenuClick);
        }

        protected virtual void Cancel()
        {
            AudioManager.PlaySound(SoundType.DeselectGeneral);
            ExitScreen();
        }

        protected virtual GameScreen SwitchMenu(bool previous)
        {
            return null;
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            // Rebuilds selection info lazily at draw time, at most once per change, before
            // anything that depends on SelectedRecipe is drawn.
            Update();
            Color color = Color.White * TransitionAlpha;
            SpriteBatch.Draw(background, BackgroundRect, GameScreen.Scale, color);
            if(closeSwitchTexture != null && DrawSwitch)
                SpriteBatch.Draw(closeSwitchTexture, closeSwitchPosition, GameScreen.Scale, color);
            ItemList.Draw(this, gameTime);
            if(SelectedRecipe != null)
                SpriteBatch.DrawString(Font, SelectedRecipe.Name, informationPosition, GameScreen.Scale, Color.White * TransitionAlpha);
            Draw(SpriteBatch, gameTime);
        }

        protected abstract void Draw(SpriteBatch spriteBatch, GameTime gameTime);

        private void Update()
        {
            if(!_update)
                return;
            // Clearing the flag first means a selection change during drawing is picked up on the
            // next frame. Recipe data is reset, so a selection that is not a CraftEntry shows no
            // recipe.
            _update = false;
            SelectedRecipe = null;
            recipeInformation = null;
            CraftEntry entry = ItemList.SelectedItem as CraftEntry;
            if(entry != null)
            {
                // Looks up by the displayed text first and falls back to the entry's item name
                // when the text is not a recipe key.
                SelectedRecipe = GetRecipe(entry.Text);
                if(SelectedRecipe == null)
                    SelectedRecipe = GetRecipe(entry.ItemName);
                if(SelectedRecipe != null)
                    recipeInformation = WordWrapper.WrapText(GameFonts.SmallFont,
                                                             ItemFactory.GetDescription(SelectedRecipe.Name), 400f);
                BaseItem item = entry.Item;
                itemBox.Item = item;
                if(item != null)
                    itemInformation = WordWrapper.WrapText(GameFonts.SmallFont, item.GetInformation(false), 220f);
            }
            // Called even when there is no CraftEntry selected, so implementations must accept
            // null.
            UpdateSelection(entry);
        }

        /// <summary>
        /// Everything that needs to be updated before drawing, eg. Recipes
        /// </summary>
        protected abstract void UpdateSelection(CraftEntry entry);

        private Recipe GetRecipe(string key)
        {
            Recipe recipe;
            // A missing key gives null rather than throwing, which lets Update try its fallback.
            return Recipes.TryGetValue(key, out recipe) ? recipe : null;
        }

        protected int GetAvailable(string item)
        {
            int amount;
            // The first query for an item stores the player's amount, or 64 when infiniteItems is
            // set. Later queries return the cached, possibly lowered, value.
            if(!available.TryGetValue(item, out amount))
            {
                amount = Player.AvailableTypes(item).Amount;
                if(infiniteItems)
                    amount = 64;
                available[item] = amount;
            }
            return amount;
        }

        protected void RemoveAvailable(string item, int amount)
        {
            // Only cached items are adjusted. There is no lower bound, so the count can go
            // negative. An uncached item is left to be read fresh from the player.
            if(available.ContainsKey(item))
                available[item] -= amount;
        }

        protected void RemoveAvailableCache(string item)
        {
            // Forces the next GetAvailable to read the player's inventory again.
            available.Remove(item);
        }

        protected void DrawDescription(SpriteBatch spriteBatch)
        {
            DrawText(spriteBatch, recipeInformation, descriptionPosition, Color.White);
        }

        protected void DrawItem(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The item box and its text are drawn only while an item is set.
            if(itemBox.Item == null)
                return;
            itemBox.Draw(spriteBatch, TransitionAlpha, gameTime);
            DrawText(spriteBatch, itemInformation, itemInformationPosition, Color.White);
        }

        private void DrawText(SpriteBatch spriteBatch, string text, Vector2 position, Color color)
        {
            if(text == null)
                return;
            // Draws shadowed text at 0.8 of the screen scale, faded with TransitionAlpha.
            spriteBatch.DrawShadowString(Font, text, position, GameScreen.Scale * .8f, Color.White, TransitionAlpha);
        }

        protected string GetIntString(int value)
        {
            // Zero-pads to at least four digits; 7 becomes "0007", while 12345 stays "12345"
            // because PadLeft never truncates. The invariant culture keeps out locale-specific
            // digits or signs.
            return value.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0');
        }

        protected CostData GetCostData(string name, int cost, int available)
        {
            var data = new CostData {Text = name, Cost = GetIntString(cost), CostValue = cost, AvailableValue = available};
            // A negative available count means there is no available figure. Available stays
            // unset, while AvailableValue keeps the raw number.
            if(available >= 0)
                data.Available = GetIntString(available);
            return data;
        }

        #region Nested type: DisplayButtons

        protected class DisplayButtons
        {
            public DisplayButtons(ContentManager content, string name)
            {
                // Loads the image named name from the ButtonTextures folder. New buttons start
                // visible.
                Image = content.Load<Texture2D>(string.Format(@"ButtonTextures\{0}", name));
                Visible = true;
            }

            public Texture2D Image { get; set; }
            public bool Visible { get; set; }
            public Vector2 Position { get; set; }
        }

        #endregion
    }
}
