using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.IO;
using Prilerel.TerrainSystem;
using SpaceMiner.XM_TerrainSystem;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// The shipped content (001_SpaceMiner/Content, copied next to the tests) read the way the game reads it.
    /// ItemBoundsLieInsideTheItemSheet makes a GraphicsDevice and needs DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class ContentTests
    {
        private static ContentManager NewContent()
        {
            return new ContentManager(new GameServiceContainer(), "Content");
        }

        private static IEnumerable<VoxelType> VoxelTypes()
        {
            // MAX counts the contiguous types and MAXSIZE bounds the byte; neither is a voxel.
            return Enum.GetValues(typeof(VoxelType)).Cast<VoxelType>()
                .Where(type => type != VoxelType.MAX && type != VoxelType.MAXSIZE);
        }

        [Fact]
        public void VoxelTypeCodexLoadsEveryVoxelType()
        {
            var codex = new Xenominer_VoxelTypeCodex();
            codex.Initialize(NewContent());

            Assert.All(VoxelTypes(), type => Assert.False(string.IsNullOrEmpty(codex.DisplayName[(byte)type]), type.ToString()));
            // Fragility 0 in the data falls back to the density.
            Assert.Equal(codex.Density[(byte)VoxelType.IRON_ORE], codex.Fragility[(byte)VoxelType.IRON_ORE]);
        }

        [Fact]
        public void EveryShippedRecipeMakesAndNeedsItemsTheFactoryMakes()
        {
            // As the game's LoadResources: ItemFactory.Initialize on the shipped content, then the recipes.
            using var game = InventoryTests.NewScreenManager();
            RecipeCodex.Initialize(game.Content);
            Assert.NotEmpty(RecipeCodex.Codex.Properties);
            Assert.All(RecipeCodex.Codex.RecipeList, recipe =>
            {
                Assert.NotNull(RecipeCodex.serialEntryToItem(recipe.CraftItem));
                Assert.All(recipe.RequiredItems, required => Assert.NotNull(RecipeCodex.serialEntryToItem(required)));
            });
        }

        [Fact]
        public void BlockTextureIndexLoadsThroughItsBackslashPathAndCoversEveryVoxel()
        {
            // The same path Xenominer_TerrainSystem.LoadContent builds.
            string path = NewContent().RootDirectory + @"\WorldTextures\TS_ColNormSpec_Un_62.xml";
            var def = (VETTextureSheetDef)Serialize.DeserializeXMLFile(path, typeof(VETTextureSheetDef));

            BlockFaceMapper mapper = BlockFaceMapper.AllocateBlockFaceMapper(def);

            Assert.True(mapper.FaceUVs.Length >= 256 * 24);
        }

        [Fact]
        public void ItemBoundsLieInsideTheItemSheet()
        {
            using (var game = new Game())
            {
                var graphics = new GraphicsDeviceManager(game);
                ((IGraphicsDeviceManager)graphics).CreateDevice();
                var content = new ContentManager(game.Services, "Content");

                var sheet = content.Load<Texture2D>("ItemSheet");
                var items = content.Load<Dictionary<string, ItemProperty>>("Items");

                var sheetBounds = new Rectangle(0, 0, sheet.Width, sheet.Height);
                Assert.All(items, item => Assert.True(sheetBounds.Contains(item.Value.Bounds), item.Key));
                // Names written with backslashes load as they are.
                Assert.NotNull(content.Load<SpriteFont>(@"Fonts\gamefont-md"));
            }
        }
    }
}
