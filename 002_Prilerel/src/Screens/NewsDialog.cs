using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Prilerel.Screens.Menu;

namespace Prilerel.Screens
{
    public class NewsDialog : ButtonDialog
    {
        private const string WhatsNew = "What's New";
        private const string BugFixes = "Bug Fixes";
        private const string Credits = "Credits";
        private const string PromoCode = "Promo Code";

        private readonly Dictionary<string, Vector2> positions = new Dictionary<string, Vector2>();
        private Func<MenuScreen> codeScreen;

        public Func<MenuScreen> CodeScreen
        {
            get { return codeScreen; }
            set { codeScreen = value; }
        }

        public NewsDialog()
            : base("News")
        {
            SetWidth(400f);
            YPosition = TitleYPos;
        }

        protected override void AddLayoutButtons(ContentManager content)
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");
        }

        protected override void LoadContent(ContentManager content)
        {
            ButtonOffset = BaseDialog.ScaleValue(120);

            AddButton(WhatsNew);
            AddButton(BugFixes);
            AddButton(Credits);
            // The promo code button is shown only when a screen factory is set, and HandleClick
            // relies on this before calling it.
            if (CodeScreen != null)
            {
                AddButton(PromoCode);
            }

            float currentPosition = InnerBounds.Y;
            AddString(string.Format("{0} Information", GameManager.Title), ref currentPosition);
            AddString("www.makers.example", ref currentPosition);
            // Extra 15-pixel gap, scaled, between the site lines and the forum lines.
            currentPosition += 15 * GameScreen.Scale;
            AddString("Forums", ref currentPosition);
            AddString("forums.makers.example", ref currentPosition);
        }

        public override void HandleClick(Button button)
        {
            if (button.Text == Credits)
            {
                AddScreen(new CreditsScreen(), false);
            }
            else if (button.Text == PromoCode)
            {
                AddScreen(CodeScreen(), false);
            }
            else
            {
                // Every other button opens an info page whose content asset is derived from the
                // button text.
                AddScreen(new InfoDialog(button.Text), false);
            }
        }

        private void AddString(string text, ref float currentPosition)
        {
            Vector2 size = Font.MeasureString(text) * GameScreen.Scale;
            // Strings are keyed by text, so a repeated string keeps only its last position and is
            // drawn once.
            positions[text] = new Vector2(InnerBounds.X + (InnerBounds.Width - size.X) / 2, currentPosition);
            currentPosition += size.Y;
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);

            foreach (string str in positions.Keys)
            {
                SpriteBatch.DrawShadowString(Font, str, positions[str], GameScreen.Scale, Color.White, TransitionAlpha);
            }
        }
    }
}
