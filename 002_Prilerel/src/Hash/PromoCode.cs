/*
 * Builds and draws a three-line promo code panel for one gamer tag. The constructor calls
 * CodeGenerator.Generate with the tag, which gives the code text and a second name string. It then
 * measures the three lines with the font, sizes a rectangle around them and stores each line's
 * centred offset inside it. Draw only adds the panel's current corner, set through Position, to
 * those offsets. It draws nothing while GlobalHelpers.IsTrial is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace Prilerel.Hash
{
    public class PromoCode
    {
        /// <summary>
        /// Only the rectangle's corner moves; its size stays as measured, and the int casts drop
        /// any fractional part of the new position.
        /// </summary>
        public Vector2 Position
        {
            set
            {
                rect.X = (int)value.X;
                rect.Y = (int)value.Y;
            }
        }

        private readonly SpriteFont Font;
        private string PoJo;
        private string Key;
        private Rectangle rect;
        private Vector2 CentreString;
        private Vector2 KeyPosition;
        private Vector2 TextPosition;

        public Color ForeColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                foreColor = value;
            }
        }

        public int Width
        {
            get
            {
                return width;
            }
            private set
            {
                width = value;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
            private set
            {
                height = value;
            }
        }

        private int width;
        private int height;
        private string ForFormat = "for unlocks";
        private Color foreColor;

        public PromoCode(SpriteFont font, string gamerTag)
        {
            Font = font;

            string uName;
            // Key first holds the lower-cased code and is copied into PoJo, then reused for the
            // "Enter in" line, so after construction the code text lives only in PoJo.
            Key = CodeGenerator.Generate(gamerTag, out uName).ToLower();
            PoJo = "Promo code: " + Key;
            Key = string.Format("Enter in {0}", uName);

            Vector2 KeyMeasurement = font.MeasureString(PoJo);
            Vector2 ForMeasurement = font.MeasureString(ForFormat);
            Vector2 UNameMeasurement = font.MeasureString(Key);

            // Width takes the wider of the code line and the "Enter in" line, plus 20 pixels of
            // padding.
            Width = (int)MathHelper.Max(KeyMeasurement.X, UNameMeasurement.X) + 20;
            // The extra 40 pixels are 10 above each of the three lines and 10 below the last,
            // matching the y steps that follow.
            Height = (int)(KeyMeasurement.Y + UNameMeasurement.Y + ForMeasurement.Y) + 40;

            rect = new Rectangle(0, 0, Width, Height);

            float y = 10;
            // Each line is centred as (Width - textWidth) / 2; for example, a 200 wide panel and
            // 120 wide text put the line at x 40, and the lines stack as "Enter in", "for unlocks"
            // and then the code.
            KeyPosition = new Vector2((Width - UNameMeasurement.X) / 2, y);
            y += UNameMeasurement.Y + 10;
            CentreString = new Vector2((Width - ForMeasurement.X) / 2, y);
            y += ForMeasurement.Y + 10;

            TextPosition = new Vector2((Width - KeyMeasurement.X) / 2, y);
            ForeColor = Color.White;
        }

        public void Draw(MenuScreen screen, GameTime gameTime)
        {
            if (GlobalHelpers.IsTrial)
            {
                return;
            }

            SpriteBatch spriteBatch = screen.SpriteBatch;
            float alpha = screen.TransitionAlpha;
            float scale = GameScreen.Scale;
            Color white = Color.White;

            // The background is half-transparent black, further faded by the screen's transition
            // alpha, under a 2 pixel white border.
            spriteBatch.FillRect(rect, scale, Color.Black * alpha * 0.5f);
            spriteBatch.DrawRect(rect, 2, scale, white * alpha);

            Vector2 pos = new Vector2(rect.X, rect.Y);

            spriteBatch.DrawShadowString(Font, Key, KeyPosition + pos, white, alpha);

            spriteBatch.DrawShadowString(Font, ForFormat, CentreString + pos, white, alpha);

            spriteBatch.DrawShadowString(Font, PoJo, TextPosition + pos, white, alpha);
        }
    }
}
