using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Prilerel.IO;
using Prilerel.Network;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Items, storage and crafting as the game makes them: items come from ItemFactory and recipes
    /// from the shipped "Recipes" content through RecipeCodex.
    /// </summary>
    public class InventoryTests
    {
        static readonly PrilerelNetworkGamer Gamer = new PrilerelNetworkGamer("Miner", "Miner", 1, true, true);

        static Player NewPlayer()
        {
            var player = new Player(Gamer, false);
            player.Equip((Backpack)ItemFactory.GetItem("DayTrek II"), false);
            return player;
        }

        static int Held(Player player, string name)
        {
            return player.AvailableTypes(name).Amount;
        }

        [Fact]
        public void BackpackHoldsWhatIsAddedAndRefusesWhenFull()
        {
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
            RecipeCodex.Initialize(new ContentManager(new GameServiceContainer(), "Content"));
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
            var backpack = (Backpack)ItemFactory.GetItem("Outlander OpPack");
            backpack.Add(ItemFactory.GetItem("Iron Ore", 40));
            backpack.Add(ItemFactory.GetItem("Bigboy"));
            backpack.Add(ItemFactory.GetItem("Steel Bar", 7), 5);
            backpack.GearSlots.Add(ItemFactory.GetItem("Celrite+"), 3);

            var buffer = new DynamicCustomBinaryBuffer(16);
            ItemFactory.PackItems(buffer, new BaseItem[] { backpack });
            var unpacked = (Backpack)ItemFactory.Unpack(new DynamicCustomBinaryBuffer(buffer.Data));

            Assert.Equal(backpack.Items.Select(item => item == null ? null : item.Name + " x" + item.Amount),
                         unpacked.Items.Select(item => item == null ? null : item.Name + " x" + item.Amount));
            Assert.Equal("Steel Bar", unpacked.ItemAt(5).Name);
        }
    }
}
