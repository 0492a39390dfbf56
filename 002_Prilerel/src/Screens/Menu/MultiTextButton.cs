using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// Button showing a small orange title centered above its main text.
    /// </summary>
    public class MultiTextButton : Button
    {
        private static readonly SpriteFont titleFont = GameFonts.SmallFont;
        private Vector2 vector2_3;
        private Vector2 vector2_4;
        private Vector2 vector2_5;
        private Vector2 vector2_6;

        public string Title { get; private set; }

        public MultiTextButton(string title, string text) : base(GameFonts.MediumFont, text)
        {
            this.Title = title;
            this.Text = text;
        }
        protected override void UpdateEntry()
        {
            // The base constructor may call this before Title is set; that call is skipped, and
            // layout is computed once the title exists.
            if (this.Title == null)
            {
                return;
            }
            this.vector2_6 = titleFont.MeasureString(this.Title) * MenuEntry.Scale;
            this.vector2_4 = Font.MeasureString(this.Text) * MenuEntry.Scale;
            this.Width = MathHelper.Max(this.vector2_4.X, this.vector2_6.X);
            // Height is both text heights plus 5 scaled units: 2 above the title, 1 between the
            // lines, 2 below the text.
            this.Height = this.vector2_4.Y + this.vector2_6.Y + (5f * MenuEntry.Scale);
            float y = 2f * MenuEntry.Scale;
            // Each line is centered horizontally within the wider of the two.
            this.vector2_5 = new Vector2((this.Width - this.vector2_6.X) / 2f, y);
            y += this.vector2_6.Y + (1f * MenuEntry.Scale);
            this.vector2_3 = new Vector2((this.Width - this.vector2_4.X) / 2f, y);
        }
        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            var spriteBatch = screen.SpriteBatch;
            spriteBatch.DrawShadowString(titleFont, this.Title, Position + this.vector2_5, MenuEntry.Scale, Color.Orange, screen.TransitionAlpha);
            spriteBatch.DrawShadowString(this.Font, this.Text, Position + this.vector2_3, MenuEntry.Scale, this.TextColor, screen.TransitionAlpha);
        }
    }
}
