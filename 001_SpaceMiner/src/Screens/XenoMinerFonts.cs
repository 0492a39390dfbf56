/*
 * Loads the game's fonts from content once, including five extra digital, alien and awards fonts
 * exposed as static properties, and then points the menu look-and-feel at the base small and
 * medium fonts. VerifyFonts checks the base set first and then the extras.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    /// <summary>
    /// Custom Fonts for XenoMiner
    /// </summary>
    public class XenoMinerFonts : GameFonts
    {
        /// <summary>
        /// An instance flag, so each instance loads the fonts at most once, while the properties it
        /// fills are static and shared by all instances.
        /// </summary>
        private bool m_fontsLoaded;

        public static SpriteFont SmallDigitalFont { get; protected set; }
        public static SpriteFont MediumDigitalFont { get; protected set; }
        public static SpriteFont LargeDigitalFont { get; protected set; }
        public static SpriteFont AlienFontBmp { get; protected set; }
        public static SpriteFont AwardsFont { get; protected set; }

        protected override void LoadFonts(ContentManager contentManager)
        {
            if (m_fontsLoaded)
                return;

            TinyFont = contentManager.Load<SpriteFont>("Fonts\\gamefont-tn");
            SmallFont = contentManager.Load<SpriteFont>("Fonts\\gamefont-sm");
            MediumFont = contentManager.Load<SpriteFont>("Fonts\\gamefont-md");
            LargeFont = contentManager.Load<SpriteFont>("Fonts\\gamefont-lg");

            SmallDigitalFont = contentManager.Load<SpriteFont>("Fonts\\digital-sm");
            MediumDigitalFont = contentManager.Load<SpriteFont>("Fonts\\digital-md");
            LargeDigitalFont = contentManager.Load<SpriteFont>("Fonts\\digital-lg");
            AlienFontBmp = contentManager.Load<SpriteFont>("Fonts\\alienfontBMP");
            AwardsFont = contentManager.Load<SpriteFont>("Fonts\\awardsTitleFont");

            // Must come after the base fonts are loaded, because it assigns them to the menu,
            // dialog title and message box styles.
            Prilerel.Screens.Menu.LookAndFeel.MenuFont = GameFonts.SmallFont;
            Prilerel.Screens.Menu.LookAndFeel.DialogTitleFont = GameFonts.MediumFont;
            Prilerel.Screens.Menu.LookAndFeel.MessageBoxFont = GameFonts.MediumFont;

            m_fontsLoaded = true;
        }

        protected override void VerifyFonts()
        {
            base.VerifyFonts();
            // Passes the extra fonts as an array so they are checked in addition to the base
            // fonts.
            base.VerifyFonts(new SpriteFont[] { SmallDigitalFont, MediumDigitalFont, LargeDigitalFont, AlienFontBmp, AwardsFont });
        }
    }
}
