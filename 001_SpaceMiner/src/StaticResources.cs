/*
 * Loads the shared menu, inventory, crafting, award and creature textures into static properties
 * once, through the given ContentManager. It also installs the menu look-and-feel defaults, loads
 * button and particle content, and builds the background and title images from resources embedded
 * in the assembly. Every property is null until LoadContent has run, so that call has to come
 * before any screen reads them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.Screens;
using System.Reflection;
using Prilerel;
using Prilerel.ParticleSystems;
using BaseBackground = Prilerel.Screens.Menu.BaseBackground;
using LookAndFeel = Prilerel.Screens.Menu.LookAndFeel;

namespace SpaceMiner
{
    public static class StaticResources
    {
        #region Inventory

        /// <summary>
        /// Only LoadContent assigns these through the private setters. Reading them earlier yields
        /// null.
        /// </summary>
        public static Texture2D ItemLightBackground { get; private set; }
        public static Texture2D ItemDarkBackground { get; private set; }
        public static Texture2D ItemSelect { get; private set; }
        public static Texture2D ItemScan { get; private set; }

        public static Texture2D ScrollBumpers { get; private set; }
        public static Texture2D Bumpers { get; private set; }
        public static Texture2D InventoryBackground { get; private set; }
        public static Texture2D InformationBackground { get; private set; }

        #endregion

        #region Crafting

        public static Texture2D CraftingBackground { get; private set; }
        public static Texture2D BotBackground { get; private set; }
        public static Texture2D CraftingGlow { get; private set; }
        public static Texture2D CraftingGlow2 { get; private set; }
        public static Texture2D CostBox { get; private set; }
        public static Texture2D NumberBox { get; private set; }



        //Textures
        public static Texture2D MenuBackground { get; private set; }
        public static Texture2D AwardBackplate { get; private set; }
        public static Texture2D ComputerScreen { get; private set; }
        public static Texture2D Dialog { get; private set; }

        //award plaque visuals
        public static Texture2D GoldAward { get; private set; }
        public static Texture2D SilverAward { get; private set; }
        public static Texture2D BronzeAward { get; private set; }

        //Simple textures
        public static Texture2D Blank { get; private set; }

        #endregion

        //Model textures
        public static Texture2D[] VenatorsByBiome;

        /// <summary>
        /// Needs GameManager.Game.GraphicsDevice to exist and PrilerelResources.Blank to be loaded
        /// already, since both are read near the end. Content paths are relative to the
        /// ContentManager's root directory.
        /// </summary>
        public static void LoadContent(ContentManager contentManager)
        {
            ItemLightBackground = contentManager.Load<Texture2D>("MenuTextures\\Inventory\\itemLight");
            ItemDarkBackground = contentManager.Load<Texture2D>("MenuTextures\\Inventory\\itemDark");
            ItemSelect = contentManager.Load<Texture2D>("MenuTextures\\Inventory\\itemSelect");

            // The scan highlight is the same texture object as the selection highlight, so both
            // always look identical.
            ItemScan = ItemSelect;

            ScrollBumpers = contentManager.Load<Texture2D>("ButtonTextures\\ltrt-scroll");
            Bumpers = contentManager.Load<Texture2D>("ButtonTextures\\lbrb");
            InventoryBackground = contentManager.Load<Texture2D>("MenuTextures\\Inventory\\inventory");
            InformationBackground = contentManager.Load<Texture2D>("MenuTextures\\Inventory\\inventory-popup");
            CraftingBackground = contentManager.Load<Texture2D>("MenuTextures\\Crafting\\main-background");
            CraftingGlow = contentManager.Load<Texture2D>("MenuTextures\\Crafting\\highlight-column2b");
            CraftingGlow2 = contentManager.Load<Texture2D>("MenuTextures\\Crafting\\highlight-column1");
            NumberBox = contentManager.Load<Texture2D>("MenuTextures\\Crafting\\number-background");
            BotBackground = contentManager.Load<Texture2D>("BotScreen\\Alien_Control_Panel");
            MenuBackground = contentManager.Load<Texture2D>("MenuTextures\\Backgrounds\\default");
            Dialog = contentManager.Load<Texture2D>("MenuTextures\\Backgrounds\\dialog");
            // Setting the global dialog and menu manager here means menus built before LoadContent
            // do not get these defaults.
            LookAndFeel.DefaultDialog = new DefaultBackground();
            LookAndFeel.MenuManager = new XM_MenuManager();
            AwardBackplate = contentManager.Load<Texture2D>("MenuTextures\\Backgrounds\\award");
            ComputerScreen = contentManager.Load<Texture2D>("MenuTextures\\Backgrounds\\screen");
            GoldAward = contentManager.Load<Texture2D>("Awards\\gold_plaque");
            SilverAward = contentManager.Load<Texture2D>("Awards\\Silver_plaque");
            BronzeAward = contentManager.Load<Texture2D>("Awards\\bronze_plaque");
            // Slot order follows the biome order of the loads below: 0 badlands, 1 craters, 2
            // plateaus, 3 skyislands. A biome index outside 0 to 3 throws
            // IndexOutOfRangeException.
            VenatorsByBiome = new Texture2D[4];
            VenatorsByBiome[0] = contentManager.Load<Texture2D>("Objects\\Aliens\\Alien1\\alien-badlands");
            VenatorsByBiome[1] = contentManager.Load<Texture2D>("Objects\\Aliens\\Alien1\\alien-craters");
            VenatorsByBiome[2] = contentManager.Load<Texture2D>("Objects\\Aliens\\Alien1\\alien-plateaus");
            VenatorsByBiome[3] = contentManager.Load<Texture2D>("Objects\\Aliens\\Alien1\\alien-skyislands");

            //UI elements
            BotEditButton.Load(contentManager);

            //Shared Particle Systems
            ParticleSystemManager.StaticLoadContent(contentManager);

            //Debug
            Blank = PrilerelResources.Blank;

            //Load the prebuilt background
            var resStream_Back = Assembly.GetCallingAssembly().GetManifestResourceStream("SpaceMiner.background.png");
            // Textures made with FromStream belong to the current GraphicsDevice, so the device
            // must already be created.
            PrilerelResources.Background = Texture2D.FromStream(GameManager.Game.GraphicsDevice, resStream_Back);

            resStream_Back = Assembly.GetCallingAssembly().GetManifestResourceStream("SpaceMiner.titleScreenCopyright.png");
            PrilerelResources.TitleCopyright = Texture2D.FromStream(GameManager.Game.GraphicsDevice, resStream_Back);
        }
    }
}
