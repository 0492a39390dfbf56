/*
 * Keeps the game's four sized fonts in static fields behind protected setters and fills them
 * through a single subclass instance. Initialize<T> must run first: it creates T and calls its
 * LoadFonts with the content manager. VerifyLoadedFonts then checks, through the overridable
 * VerifyFonts, that those four fonts and three LookAndFeel fonts are all non-null.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens.Menu;

namespace Prilerel.Screens
{
    public abstract class GameFonts
    {
        static GameFonts gameFonts;
        static SpriteFont tinyFont;
        static SpriteFont smallFont;
        static SpriteFont mediumFont;
        static SpriteFont largeFont;

        protected abstract void LoadFonts(ContentManager contentManager);

        public static void Initialize<T>(ContentManager content) where T : GameFonts, new()
        {
            // A later call replaces the instance, and any fonts already stored stay in the static
            // fields until LoadFonts sets them again.
            gameFonts = new T();
            gameFonts.LoadFonts(content);
        }

        protected virtual void VerifyFonts()
        {
            SpriteFont[] fonts = new[]{
                TinyFont,
                SmallFont,
                MediumFont,
                LargeFont,
                LookAndFeel.MenuFont,
                LookAndFeel.DialogTitleFont,
                LookAndFeel.MessageBoxFont,
            };
            VerifyFonts(fonts);
        }

        public static void VerifyLoadedFonts()
        {
            if (gameFonts == null)
            {
                // Thrown when Initialize has never been called, before any font is checked.
                throw new Exception();
            }

            gameFonts.VerifyFonts();
        }

        protected void VerifyFonts(SpriteFont[] fonts)
        {
            foreach (var font in fonts)
            {
                // Stops at the first null font; an empty array passes.
                if (font == null)
                {
                    throw new Exception("Missing fonts");
                }
            }
        }

        public static SpriteFont TinyFont
        {
            get { return tinyFont; }
            protected set { tinyFont = value; }
        }

        public static SpriteFont SmallFont
        {
            get { return smallFont; }
            protected set { smallFont = value; }
        }

        public static SpriteFont MediumFont
        {
            get { return mediumFont; }
            protected set { mediumFont = value; }
        }

        public static SpriteFont LargeFont
        {
            get { return largeFont; }
            protected set { largeFont = value; }
        }
    }
}
