using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Network;
using Prilerel.Screens;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Screens;
using SpaceMiner.InventoryDisplay;
using SpaceMiner.Screens.Crafting;
using SpaceMiner.Screens.Inventory;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Crafting through the pack's crafting screen and the gear the game puts on a new player
    /// (Equipinator2000.DefaultEquip). Makes a GraphicsDevice and needs DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class CraftingTests
    {
        static readonly GameTime Frame = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        static readonly PrilerelNetworkGamer Gamer = new PrilerelNetworkGamer("Miner", "Miner", 1, true, true);

        /// <summary>
        /// The crafting screen opened from the pack, with the recipe list and Select in reach.
        /// </summary>
        class PackForge : CraftingScreen
        {
            public PackForge(Player player) : base(player, 0, true) { }

            /// <summary>
            /// Moves down the page to the recipe and draws a frame, which reads the selection.
            /// </summary>
            public void Pick(string recipe)
            {
                while (!(ItemList.SelectedItem is RecipeEntry entry && entry.Recipe.Name == recipe))
                    Assert.True(ItemList.MoveDown(), recipe);
                _update = true;
                Draw(Frame);
            }

            public void Press()
            {
                Select();
                Draw(Frame);
            }
        }

        /// <summary>
        /// The Centriforge's repair screen, with its list and Select in reach.
        /// </summary>
        class RepairBench : ItemFixScreen
        {
            public RepairBench(Player player) : base(player, 1) { }

            public void Pick(BaseItem item)
            {
                while (!(ItemList.SelectedItem is RepairEntry entry && entry.Item == item))
                    Assert.True(ItemList.MoveDown(), item.Name);
                _update = true;
                Draw(Frame);
            }

            public void Press()
            {
                Select();
                Draw(Frame);
            }
        }

        /// <summary>
        /// The game with its fonts and resources loaded as its LoadContent loads them.
        /// </summary>
        class Loaded : XenominerGame
        {
            public Loaded()
            {
                GameManager.Game = this;
                ((IGraphicsDeviceManager)Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
                GlobalHelpers.screenManager = ScreenManager;
                AudioTests.RestartAudio();
                AudioManager.LoadAudioContent("spaceminer");
                LoadFonts();
                PrilerelResources.Load(GraphicsDevice, Content);
                LoadResources();
                NetworkManager.Initialize();
                ScreenManager.Initialize();
            }

            protected override void Dispose(bool disposing)
            {
                GameManager.Game = null;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The game loaded, and a new player kitted out by the Equipinator.
        /// </summary>
        static Game NewGame(out Player player)
        {
            var game = new Loaded();
            player = new Player(Gamer, false);
            Equipinator2000.DefaultEquip(player);
            return game;
        }

        static PackForge OpenForge(Player player, string category)
        {
            player.LastPackMenu = category;
            var forge = new PackForge(player);
            GlobalHelpers.screenManager.AddScreen(forge, PlayerIndex.One);
            return forge;
        }

        [Fact]
        public void CraftingScreenMakesTheRecipeAndTakesItsIngredients()
        {
            using var game = NewGame(out Player player);
            player.AddToInventory(ItemFactory.GetItem("Surface Regolith", 5));
            player.AddToInventory(ItemFactory.GetItem("Light Basalt", 2));
            var forge = OpenForge(player, "Building");

            // Concrete: 2 regolith and 1 basalt make 4. Select picks the recipe, then crafts one.
            forge.Pick("Concrete");
            forge.Press();
            forge.Press();

            Assert.Equal(4, InventoryTests.Held(player, "Concrete"));
            Assert.Equal(3, InventoryTests.Held(player, "Surface Regolith"));
            Assert.Equal(1, InventoryTests.Held(player, "Light Basalt"));
        }

        [Fact]
        public void CraftingScreenRefusesARecipeWithAnIngredientMissing()
        {
            using var game = NewGame(out Player player);
            player.AddToInventory(ItemFactory.GetItem("Surface Regolith", 4));
            var forge = OpenForge(player, "Building");

            forge.Pick("Concrete");
            forge.Press();
            forge.Press();

            Assert.Equal(0, InventoryTests.Held(player, "Concrete"));
            Assert.Equal(4, InventoryTests.Held(player, "Surface Regolith"));
        }

        [Fact]
        public void RepairScreenMendsADamagedHelmetForPartOfItsRecipe()
        {
            using var game = NewGame(out Player player);
            Gear helmet = player.GetEquipedItem(GearType.Helmet);
            helmet.SetDamage(40f);
            player.AddToInventory(ItemFactory.GetItem("Steel Bar", 3));
            var bench = new RepairBench(player);
            GlobalHelpers.screenManager.AddScreen(bench, PlayerIndex.One);

            // 40% of the MineXL's 2 steel bars and 2 glass rounds down to none; the largest
            // ingredient is charged once instead.
            bench.Pick(helmet);
            bench.Press();

            Assert.Equal(0f, helmet.Damage);
            Assert.Equal(2, InventoryTests.Held(player, "Steel Bar"));
        }

        [Fact]
        public void RepairScreenRefusesASecondRepairOnceTheFirstTookTheMaterials()
        {
            using var game = NewGame(out Player player);
            Gear helmet = player.GetEquipedItem(GearType.Helmet);
            // The helmet's resistance takes a tenth off, so 200 clamps to full damage.
            helmet.SetDamage(200f);
            var spare = (Gear)ItemFactory.GetItem("MineXL Helmet");
            spare.SetDamage(200f);
            Assert.True(player.AddToInventory(spare));
            player.AddToInventory(ItemFactory.GetItem("Steel Bar", 3));
            player.AddToInventory(ItemFactory.GetItem("Clear Glass", 3));
            var bench = new RepairBench(player);
            GlobalHelpers.screenManager.AddScreen(bench, PlayerIndex.One);

            // Each full repair takes the MineXL's 2 steel bars and 2 glass; one of each is left.
            bench.Pick(helmet);
            bench.Press();
            bench.Pick(spare);
            bench.Press();

            Assert.Equal(0f, helmet.Damage);
            Assert.Equal(100f, spare.Damage);
            Assert.Equal(1, InventoryTests.Held(player, "Steel Bar"));
        }

        [Fact]
        public void EquippingAFullTankRaisesTheOxygenTheHudReads()
        {
            using var game = NewGame(out Player player);
            float hours = player.Tank.Capacity;
            Assert.True(player.PersonalStore.Breathe(ref hours));
            Assert.Equal(0, (int)player.Oxygen);

            player.Equip((Tank)ItemFactory.GetItem("Bigboy"), true);

            Assert.Equal(100, (int)player.Oxygen);
        }

        /// <summary>
        /// As InventoryScreen swaps a held piece of gear with the one worn in a slot of the
        /// figure; returns the piece taken off.
        /// </summary>
        static BaseItem SwapOnFigure(Game game, Player player, Point slot, Gear held)
        {
            // As GameWorld sets the view up when play starts; taking a helmet off resets its zoom.
            player.PlayerController.Camera.ResetCamera(game.GraphicsDevice.Viewport.AspectRatio);
            var figure = new Avatar(player, new InventoryItems(GameFonts.SmallFont), null);
            figure.LoadContent(game.Content);
            figure.Initialize(new Rectangle(0, 0, 160, 300));

            Assert.True(figure.Select(slot));
            BaseItem worn = figure.Select();
            Assert.True(figure.CanAdd(held));
            figure.Add(held);
            return worn;
        }

        [Fact]
        public void TheInventoryFigureSwapsTheHelmetInItsLampSlot()
        {
            using var game = NewGame(out Player player);
            var phoenix = (Helmet)ItemFactory.GetItem("Phoenix Helm");

            Assert.Equal("MineXL Helmet", SwapOnFigure(game, player, new Point(100, 130), phoenix).Name);
            Assert.Same(phoenix, player.GetEquipedItem(GearType.Helmet));
        }

        [Fact]
        public void ATankSwappedOnTheFigureIsTheOneBreathedFrom()
        {
            using var game = NewGame(out Player player);
            var bigboy = (Tank)ItemFactory.GetItem("Bigboy");

            BaseItem worn = SwapOnFigure(game, player, new Point(30, 10), bigboy);
            float hours = 1f;
            player.PersonalStore.Breathe(ref hours);

            Assert.Equal("o24u Tank", worn.Name);
            Assert.Equal(11f, player.GetHoursOfAir(), 3);
            Assert.Equal(91, (int)player.Oxygen);
        }

        [Fact]
        public void ABiggerBackpackTakesOverTheOldOnesItemsAndGear()
        {
            using var game = NewGame(out Player player);
            var spare = (Tank)ItemFactory.GetItem("Bigboy");
            player.PersonalStore.GearSlots.Add(spare);
            player.PersonalStore.Add(ItemFactory.GetItem("Iron Ore", 30));
            var outlander = (Backpack)ItemFactory.GetItem("Outlander OpPack");

            player.Equip(outlander, true);

            Assert.Same(outlander, player.PersonalStore);
            Assert.Equal(30, outlander.GetAvailableTypes("Iron Ore").Amount);
            Assert.Contains(spare, outlander.GearSlots.GetTanks());
            Assert.Equal(18f, player.GetHoursOfAir(), 3);
            Assert.Equal("DayTrek II", outlander.GetItem("DayTrek II").Name);
        }

        [Fact]
        public void ARechargeCraftedChargesTheBatteryInsteadOfGoingToThePack()
        {
            using var game = NewGame(out Player player);
            Assert.True(player.UsePower(100f));
            player.AddToInventory(ItemFactory.GetItem("Copper Ore", 2));

            // One Copper-Zinc Recharge is 100; the ExtreMax holds 250.
            Assert.True(RecipeCodex.Codex.Properties["Copper-Zinc Recharge"].Craft(player, 1));

            Assert.Equal(100, (int)player.BatteryLevel);
            Assert.Equal(0, InventoryTests.Held(player, "Copper Ore"));
            Assert.Equal(0, InventoryTests.Held(player, "Copper-Zinc Recharge"));
        }

        [Fact]
        public void BreathingPastAnEmptyTankSwitchesToTheFullestInThePack()
        {
            using var game = NewGame(out Player player);
            var spare = (Tank)ItemFactory.GetItem("RJ-45");
            Assert.True(player.PersonalStore.GearSlots.Add(spare));

            // The o24u's 6 hours run out and the last 2 come from the spare.
            float hours = 8f;
            Assert.True(player.PersonalStore.Breathe(ref hours));

            Assert.Same(spare, player.Tank);
            Assert.Equal(22f, player.GetHoursOfAir(), 3);
        }

        [Fact]
        public void NanotechMedRestoresFullHealth()
        {
            using var game = NewGame(out Player player);
            player.TakeDamage(40f);

            var med = player.GetItems().OfType<NanotechMed>().Single();
            Assert.True(med.Activate(player, Frame, 0f, false, PressState.DOWN, out bool used));

            Assert.Equal(player.MaxHitPoints, player.HitPoints);
            Assert.Equal(1, med.Amount);
        }
    }
}
