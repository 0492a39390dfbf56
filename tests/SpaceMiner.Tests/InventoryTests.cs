using System.Linq;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Audio;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Screens;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Items, storage and crafting as the game makes them: items come from ItemFactory and recipes
    /// from the shipped "Recipes" content through RecipeCodex. ItemFactory makes its items (the
    /// pick's glow and model) on the screen manager's GraphicsDevice, so these need DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class InventoryTests
    {
        static readonly PrilerelNetworkGamer Gamer = new PrilerelNetworkGamer("Miner", "Miner", 1, true, true);

        sealed class HiddenGame : Game
        {
            public HiddenGame() { new GraphicsDeviceManager(this); Content.RootDirectory = "Content"; }
        }

        /// <summary>
        /// What the game has loaded before it makes any item: the screen manager's device, sounds,
        /// models and the item data.
        /// </summary>
        internal static Game NewScreenManager()
        {
            var game = new HiddenGame();
            ((IGraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
            GlobalHelpers.screenManager = new ScreenManager(game);
            LoadItemContent(game);
            return game;
        }

        /// <summary>
        /// The sounds, models and item data the game loads before it makes any item.
        /// </summary>
        internal static void LoadItemContent(Game game)
        {
            AudioManager.LoadAudioContent("spaceminer");
            GameModels.LoadContent(game.GraphicsDevice, game.Content);
            ItemFactory.Initialize(game.Content);
        }

        internal static Player NewPlayer()
        {
            var player = new Player(Gamer, false);
            player.Equip((Backpack)ItemFactory.GetItem("DayTrek II"), false);
            return player;
        }

        internal static int Held(Player player, string name)
        {
            return player.AvailableTypes(name).Amount;
        }

        [Fact]
        public void BackpackHoldsWhatIsAddedAndRefusesWhenFull()
        {
            using var game = NewScreenManager();
            var backpack = (Backpack)ItemFactory.GetItem("DayTrek II");
            var tank = ItemFactory.GetItem("o24u Tank");

            Assert.True(backpack.Add(tank));
            Assert.Contains(tank, backpack.Items);
            Assert.Same(tank, backpack.GetItem("o24u Tank"));

            while (backpack.HasSpace())
                Assert.True(backpack.Add(ItemFactory.GetItem("Bigboy")));
            Assert.False(backpack.Add(ItemFactory.GetItem("RJ-45")));
            Assert.Null(backpack.GetItem("RJ-45"));
        }

        [Fact]
        public void RecipeCraftsFromTheIngredientsHeldAndNotWhenOneShort()
        {
            using var game = NewScreenManager();
            RecipeCodex.Initialize(game.Content);
            Recipe steelBar = RecipeCodex.Codex.Properties["Steel Bar"];
            var player = NewPlayer();
            player.AddToInventory(ItemFactory.GetItem("Iron Ore", 4));

            // Two iron ore per bar.
            Assert.True(steelBar.Craft(player, 2));
            Assert.Equal(2, Held(player, "Steel Bar"));
            Assert.Equal(0, Held(player, "Iron Ore"));

            player.AddToInventory(ItemFactory.GetItem("Iron Ore", 3));
            Assert.False(steelBar.Craft(player, 2));
            Assert.Equal(2, Held(player, "Steel Bar"));
            Assert.Equal(3, Held(player, "Iron Ore"));
        }

        [Fact]
        public void BackpackPackedToABufferUnpacksWithTheSameItems()
        {
            using var game = NewScreenManager();
            var backpack = (Backpack)ItemFactory.GetItem("Outlander OpPack");
            backpack.Add(ItemFactory.GetItem("Iron Ore", 40));
            var bigboy = ItemFactory.GetItem("Bigboy");
            bigboy.SetDamage(50f);
            backpack.Add(bigboy);
            backpack.Add(ItemFactory.GetItem("Steel Bar", 7), 5);
            backpack.GearSlots.Add(ItemFactory.GetItem("Celrite+"), 3);

            var buffer = new DynamicCustomBinaryBuffer(16);
            ItemFactory.PackItems(buffer, new BaseItem[] { backpack });
            var unpacked = (Backpack)ItemFactory.Unpack(new DynamicCustomBinaryBuffer(buffer.Data));

            Assert.Equal(backpack.Items.Select(item => item == null ? null : item.Name + " x" + item.Amount),
                         unpacked.Items.Select(item => item == null ? null : item.Name + " x" + item.Amount));
            Assert.Equal("Steel Bar", unpacked.ItemAt(5).Name);
            Assert.Equal(50f, unpacked.Items.Single(item => item != null && item.Name == "Bigboy").Damage, 0);
        }
    }
}
