/*
 * Holds the shared menu style as static state: colors, sounds, title position, background fade,
 * the menu manager, textures and fonts read by entries such as Button and Slider. The static
 * constructor fills in the colors, sounds and other defaults on first use. Textures come only from
 * LoadContent, and nothing in this class assigns the fonts. LoadContent has to run before texture
 * users are built: Slider copies LookAndFeel.Slider in its field initializer, and Button falls
 * back on LookAndFeel.Button when given no up texture. The nested Button class keeps the default
 * button state textures and the text shadow padding.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Audio;

namespace Prilerel.Screens.Menu
{
    public static class LookAndFeel
    {
        public const int CenterY = -1;

        #region Constructors

        /// <summary>
        /// The runtime runs this once, before the first access to any static member, so these
        /// defaults exist before LoadContent. The BlankBackground and MenuManager created here are
        /// single shared instances until replaced through their setters.
        /// </summary>
        static LookAndFeel()
        {
            Hud = GlobalHelpers.HudBlueColor;
            Normal = Color.White;
            Highlight = Color.Yellow;
            Disabled = Color.Gray;
            DisabledHighlight = Color.Goldenrod;

            MenuSelect = SoundType.Button_Beep;
            MenuDisabledSelect = SoundType.NoPlace;
            MenuMove = SoundType.Menu_Swoosh;

            TitleYPos = 255;
            DefaultDialog = new BlankBackground();
            BackgroundFade = 0.75f;
            MenuManager = new MenuManager();
        }

        /// <summary>
        /// Asset names are relative to the ContentManager's root directory. If an asset is missing,
        /// Load throws and stops the method, leaving the textures loaded up to that point assigned
        /// and the rest unchanged.
        /// </summary>
        public static void LoadContent(ContentManager contentManager)
        {
            Standard = contentManager.Load<Texture2D>("MenuTextures\\Standard");
            Selected = contentManager.Load<Texture2D>("MenuTextures\\Selected");
            Pressed  = contentManager.Load<Texture2D>("MenuTextures\\Pressed");
            Inactive = contentManager.Load<Texture2D>("MenuTextures\\Inactive");
            TextShadow = contentManager.Load<Texture2D>("MenuTextures\\TextShadow");
            // Inside this class the name Button binds to the nested LookAndFeel.Button, not to the
            // Button menu entry. Standard, Pressed, Selected and Inactive become the default up,
            // down, selected and disabled states, so both sets of properties point at the same
            // textures.
            Button.SetButtonStates(Standard, Pressed, Selected, Inactive, TextShadow);

            UpArrow    = contentManager.Load<Texture2D>("MenuTextures\\Dialog\\arrow-up-red");
            DownArrow  = contentManager.Load<Texture2D>("MenuTextures\\Dialog\\arrow-down-red");
            Blank      = contentManager.Load<Texture2D>("MenuTextures\\blankWhite");
            Checkbox   = contentManager.Load<Texture2D>("MenuTextures\\Dialog\\Checkbox");
            Slider     = contentManager.Load<Texture2D>("MenuTextures\\Dialog\\Slider");
            CloseButton = contentManager.Load<Texture2D>("MenuTextures\\Done_button_inactive");
            CloseButtonHover = contentManager.Load<Texture2D>("MenuTextures\\Done_button_hover");
        }
        #endregion

        #region Properties

        public static MenuManager MenuManager { get; set; }

        #region Colors

        public static Color Hud { get; set; }
        public static Color Normal { get; set; }

        /// <summary>
        /// This color defines text that is 'highlighted'
        /// </summary>
        public static Color Highlight { get; set; }

        public static Color Disabled { get; set; }

        public static Color DisabledHighlight { get; set; }

        #endregion

        #region Sounds

        public static SoundType MenuSelect { get; set; }

        public static SoundType MenuDisabledSelect { get; set; }

        public static SoundType MenuMove { get; set; }

        #endregion

        #region Misc

        public static int TitleYPos { get; set; }

        #endregion

        #region Textures

        /// <summary>
        /// Standard through TextShadow have private setters, so only LoadContent assigns them; they
        /// stay null until it runs.
        /// </summary>
        public static Texture2D Standard { get; private set; }

        public static Texture2D Selected { get; private set; }

        public static Texture2D Pressed { get; private set; }

        public static Texture2D Inactive { get; private set; }

        public static Texture2D TextShadow { get; private set; }

        /// <summary>
        /// This texture is used in the list screen.
        /// </summary>
        public static Texture2D UpArrow { get; set; }

        /// <summary>
        /// This texture is used in the list screen.
        /// </summary>
        public static Texture2D DownArrow { get; set; }

        /// <summary>
        /// This texture is used in the list screen.
        /// </summary>
        public static Texture2D Blank { get; set; }

        public static Texture2D CloseButton { get; set; }
        public static Texture2D CloseButtonHover { get; set; }

        /// <summary>
        /// Unlike Standard through TextShadow, this texture and the ones around it have public
        /// setters, so code outside this class can replace them after LoadContent. Existing sliders
        /// keep the texture they copied when they were built.
        /// </summary>
        public static Texture2D Checkbox
        {
            get; set;
        }

        public static Texture2D Slider
        {
            get; set;
        }

        #endregion

        #region Fonts

        /// <summary>
        /// This font is used for things that go in menu lists.
        /// </summary>
        public static SpriteFont MenuFont { get; set; }

        /// <summary>
        /// DialogTitleFont and MessageBoxFont, like MenuFont, stay null until they are assigned
        /// from outside this class.
        /// </summary>
        public static SpriteFont DialogTitleFont { get; set; }

        public static SpriteFont MessageBoxFont { get; set; }

        #endregion

        public static BaseBackground DefaultDialog { get; set; }

        /// <summary>
        /// This field is the translucent black layer applied over the underlying screen
        /// when the menu is toggled on.
        /// </summary>
        public static float BackgroundFade { get; set; }

        #endregion

        /// <summary>
        /// Holds the default textures for Button entries built without an up texture. Button reads
        /// Up for sizing and drawing, Down, Selected and Disabled for the other states, and
        /// TextShadow with ShadowWidth and ShadowHeight in Draw.
        /// </summary>
        public static class Button
        {
            #region Fields
            public static Texture2D Up { get; set; }
            public static Texture2D Down { get; set; }
            public static Texture2D Selected { get; set; }
            public static Texture2D Disabled { get; set; }
            public static Texture2D TextShadow { get; set; }
            /// <summary>
            /// ShadowWidth and ShadowHeight are pixel padding added on each side of the text for
            /// the shadow rectangle drawn by Button.Draw; both are zero until SetButtonStates runs.
            /// </summary>
            public static int ShadowWidth { get; set; }
            public static int ShadowHeight { get; set; }
            #endregion

            /// <summary>
            /// Replaces all five textures together and resets the shadow padding to 15 by 4,
            /// overwriting any earlier ShadowWidth or ShadowHeight value.
            /// </summary>
            public static void SetButtonStates(Texture2D up, Texture2D down, Texture2D selected, Texture2D disabled, Texture2D textShadow)
            {
                LookAndFeel.Button.Up = up;
                LookAndFeel.Button.Down = down;
                LookAndFeel.Button.Selected = selected;
                LookAndFeel.Button.Disabled = disabled;
                LookAndFeel.Button.TextShadow = textShadow;
                LookAndFeel.Button.ShadowWidth = 15;
                LookAndFeel.Button.ShadowHeight = 4;
            }
        }
    }
}
