/*
 * A menu button that draws a small orange title line centered above its main text. UpdateEntry
 * measures both lines and lays them out, and Draw renders them with shadows.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu
{
    public class MultiTextButton : Button
    {
        private static readonly SpriteFont titleFont = GameFonts.SmallFont;
        private Vector2 textPosition;
        private Vector2 textSize;
        private Vector2 titlePosition;
        private Vector2 titleSize;

        public string Title { get; private set; }

        public MultiTextButton(string title, string text) : base(GameFonts.MediumFont, text)
        {
            this.Title = title;
            this.Text = text;
        }
        protected override void UpdateEntry()
        {
            // Layout waits until Title is set; until then Width, Height and both positions keep
            // their earlier values.
            if (this.Title == null)
            {
                return;
            }
            this.titleSize = titleFont.MeasureString(this.Title) * MenuEntry.Scale;
            this.textSize = Font.MeasureString(this.Text) * MenuEntry.Scale;
            // Both lines are centered in the wider one. With a title 60 wide and text 100 wide,
            // Width is 100, the title starts at x = 20 and the text at x = 0.
            this.Width = MathHelper.Max(this.textSize.X, this.titleSize.X);
            // The extra 5 * Scale in height is 2 above the title, 1 between the lines and 2 left
            // below the text.
            this.Height = this.textSize.Y + this.titleSize.Y + (5f * MenuEntry.Scale);
            float y = 2f * MenuEntry.Scale;
            this.titlePosition = new Vector2((this.Width - this.titleSize.X) / 2f, y);
            y += this.titleSize.Y + (1f * MenuEntry.Scale);
            this.textPosition = new Vector2((this.Width - this.textSize.X) / 2f, y);
        }
        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            var spriteBatch = screen.SpriteBatch;
            spriteBatch.DrawShadowString(titleFont, this.Title, Position + this.titlePosition, MenuEntry.Scale, Color.Orange, screen.TransitionAlpha);
            spriteBatch.DrawShadowString(this.Font, this.Text, Position + this.textPosition, MenuEntry.Scale, this.TextColor, screen.TransitionAlpha);
        }
    }
}
