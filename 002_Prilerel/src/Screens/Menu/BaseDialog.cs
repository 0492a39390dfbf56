/*
 * Base for dialog screens: a background panel sized from Width and Height, centred horizontally
 * and by default vertically in the viewport, with optional Xbox-style button images laid out
 * beneath it. LoadContent fixes the setup order: subclass layout buttons first, then Initialize
 * builds and places the background and copies its bounds, then subclass content, then base menu
 * content. Last come the close button and the display-button layout. Subclasses must call SetWidth
 * and SetHeight before LoadContent and may rely on Bounds and InnerBounds only after Initialize.
 * OnCloseAction runs once when the dialog exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace Prilerel.Screens.Menu
{
    public abstract class BaseDialog : ButtonMenu
    {
        /// <summary>
        /// Last covered state seen by Update, so that UpdateDialog fires only at the moment another
        /// screen stops covering this one.
        /// </summary>
        private bool isCovered;
        
        /// <summary>
        /// Sentinel for YPosition meaning centre vertically; Initialize replaces it with the
        /// computed offset.
        /// </summary>
        public const int CenterY = -1;

        public string Title { get; private set; }

        public Color TitleColor { get; set; }

        public bool ShowClose { get; protected set; }

        public readonly int TitleYPos = (int)(LookAndFeel.TitleYPos * GameScreen.Scale);

        protected int YPosition { get; set; }

        protected int Width { get; private set; }

        protected int Height { get; private set; }

        public Action OnCloseAction { get; set; }

        /// <summary>
        /// Sizes are stored already scaled, so 435 at Scale 2 is stored as 870.
        /// </summary>
        public void SetWidth(float width)
        {
            Width = (int)(width * Scale);
        }

        public void SetHeight(float height)
        {
            Height = (int)(height * Scale);
        }

        /// <summary>
        /// Keyed by name, so adding the same name twice makes Dictionary.Add throw.
        /// </summary>
        protected readonly Dictionary<string, ButtonInfo> ButtonList = new Dictionary<string, ButtonInfo>();

        private bool xboxDisplay;
        public bool XboxDisplay
        {
            get { return xboxDisplay; }
            private set { xboxDisplay = value; }
        }

        public Rectangle Bounds { get; private set; }

        public Rectangle InnerBounds { get; protected set; }

        protected BaseBackground Background { get; set; }

        protected BaseDialog(string title)
        {
            this.Title = title;

            TitleColor = Color.White;

            YPosition = CenterY;

            // Default settings.
            ShowClose = true;

            XboxDisplay = GlobalHelpers.ShowXboxButtons;
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Acts only when the covered state changes and calls UpdateDialog only on becoming
            // uncovered, for example after a message box on top closes.
            if (isCovered != coveredByOtherScreen)
            {
                isCovered = coveredByOtherScreen;
                if (!isCovered)
                    UpdateDialog();
            }
        }

        protected virtual void UpdateDialog()
        {

        }

        protected virtual void Initialize()
        {
            Background = GetBackground();

            Background.LoadContent(Content);

            Background.Title = Title;

            Background.SetBounds(Width, Height);

            // Centring example: a viewport height of 720 and a background height of 250 give a
            // YPosition of 235.
            if (YPosition == CenterY)
                YPosition = (int)(Viewport.Height - Background.Bounds.Height) / 2;

            // Horizontal position is always centred; YPosition, whether computed or set by a
            // subclass, is the vertical offset.
            Background.Offset((Viewport.Width - Background.Bounds.Width) / 2 , YPosition);

            Bounds = Background.Bounds;

            InnerBounds = Background.InnerBounds;
        }

        protected virtual BaseBackground GetBackground()
        {
            return LookAndFeel.DefaultDialog.Clone();
        }

        protected static int ScaleValue(int size)
        {
            return (int)(size * GameScreen.Scale);
        }

        protected void AddDisplayButton(string name, string filename)
        {
            // Images load only when Xbox buttons are shown, so otherwise ButtonList stays empty
            // and nothing is laid out or drawn.
            if (XboxDisplay)
            {
                ButtonList.Add(name, new ButtonInfo { Image = Content.Load<Texture2D>(string.Format(@"ButtonTextures\{0}", filename)) });
            }
        }

        public override void LoadContent()
        {
            // Load the dialog buttons here.
            AddLayoutButtons(Content);

            // Initialise the dialog here
            Initialize();

            // Any other content we want to load
            LoadContent(Content);

            base.LoadContent();

            // Our close button should be on the top of our menu, add it last.
            if (!XboxDisplay && ShowClose)
                AddCloseButton(Content);

            // Runs after Initialize because the layout reads Bounds, which is set there.
            LayoutDisplayButtons();
        }

        protected virtual void AddLayoutButtons(ContentManager content)
        {

        }

        protected virtual void LoadContent(ContentManager content)
        {

        }

        protected virtual void AddCloseButton(ContentManager content)
        {
            var closeBtn = new CloseButton(this);

            closeBtn.SetPosition(Background.ClosePosition);
        }

        protected virtual void LayoutDisplayButtons()
        {
            int buttonTotal = ButtonList.Count;

            if (buttonTotal > 0)
            {
                var buttons = ButtonList.Values;
                // Every button is spaced by the first image's width plus a 40-pixel gap; three
                // 60-wide images give 3 × 100 − 40 = 260, centred within Bounds.Width.
                int buttonWidth = ButtonList.Values.First().Image.Width;
                int totalWidth = ((buttonWidth + 40) * buttonTotal) - 40;
                int posX = Bounds.X + (Bounds.Width - totalWidth) / 2;

                foreach (var button in buttons)
                {
                    // Each image is placed at the panel's bottom edge, so it sits just below the
                    // dialog.
                    button.Position = new Vector2(posX, Bounds.Bottom);

                    posX += buttonWidth + 40;
                }
            }
        }

        protected float CenterHorizontal(string text)
        {
            return CenterHorizontal(Font, text);
        }

        protected float CenterHorizontal(StringBuilder text)
        {
            // MeasureString gives unscaled size, so it is multiplied by Scale before centring in
            // InnerBounds; MenuEntry overloads use the entry's size as it is.
            return InnerBounds.X + (InnerBounds.Width - Font.MeasureString(text).X * GameScreen.Scale) / 2;
        }

        protected float CenterHorizontal(SpriteFont font, string text)
        {
            return InnerBounds.X + (InnerBounds.Width - font.MeasureString(text).X * GameScreen.Scale) / 2;
        }

        protected float CenterHorizontal(MenuEntry entry)
        {
            return InnerBounds.X + (InnerBounds.Width - entry.Width) / 2;
        }

        protected float CenterVertical(string text)
        {
            return CenterVertical(Font, text);
        }

        protected float CenterVertical(StringBuilder text)
        {
            return InnerBounds.Y + (InnerBounds.Height - Font.MeasureString(text).Y * GameScreen.Scale) / 2;
        }

        protected float CenterVertical(SpriteFont font, string text)
        {
            return InnerBounds.Y + (InnerBounds.Height - font.MeasureString(text).Y * GameScreen.Scale) / 2;
        }

        protected float CenterVertical(MenuEntry entry)
        {
            return InnerBounds.Y + (InnerBounds.Height - entry.Height) / 2;
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            Background.Draw(SpriteBatch, gameTime, TitleColor, TransitionAlpha);

            DrawDisplayButtons();
        }

        protected virtual void DrawDisplayButtons()
        {
            // Display buttons stay hidden until the transition alpha reaches 0.6, and after that
            // they fade with it.
            if (TransitionAlpha < 0.6)
                return;

            var color = Color.White * TransitionAlpha;

            foreach (var button in ButtonList.Values)
            {
                SpriteBatch.Draw(button.Image, button.Position, color);
            }
        }

        public override void ExitScreen()
        {
            base.ExitScreen();

            if (OnCloseAction != null)
            {
                // The action is cleared after it is invoked, so it runs at most once even if
                // ExitScreen is called again.
                OnCloseAction.Invoke();

                OnCloseAction = null;
            }
        }

        protected class ButtonInfo
        {
            public Texture2D Image;
            public Vector2 Position;
        }
    }
}
