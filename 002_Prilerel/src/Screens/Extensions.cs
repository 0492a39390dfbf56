/*
 * Extension helpers for a SpriteBatch that draw text with a one-pixel black drop shadow or a
 * four-copy black outline, draw textures and solid rectangles at a game scale, draw rectangle
 * frames and a full-viewport fade, and reset a StringBuilder. The shorter overloads fill in
 * defaults such as scale 1 and alpha 1 and forward to the full ones. Where scale applies differs
 * between helpers: the scaled DrawString helpers and the first Draw(Rectangle) overload multiply
 * the position too, while the shadow, outline, FillRect, DrawRect and Vector2 Draw helpers leave
 * the position as given.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens
{
    public static class Extensions
    {
        #region SpriteImageExtensions

        public static void DrawShadowString(this SpriteBatch spriteBatch, SpriteFont font, string message, Vector2 position, Color color)
        {
            DrawShadowString(spriteBatch, font, message, position, color, 1.0f);
        }

        public static void DrawShadowString(this SpriteBatch spriteBatch, SpriteFont font, string message, Vector2 position, Color color, float alpha)
        {
            // The black copy sits one pixel right and down and is drawn before the colored text,
            // so with call-order sorting the text lands on top of it; alpha multiplies both
            // colors, so shadow and text fade together.
            spriteBatch.DrawString(font, message, position + Vector2.One, Color.Black * alpha);
            spriteBatch.DrawString(font, message, position, color * alpha);
        }

        public static void DrawShadowString(this SpriteBatch spriteBatch, SpriteFont font, string message, Vector2 position, float scale, Color color, float alpha)
        {
            // Only the glyphs are scaled: the shadow offset stays one pixel and the position is
            // not multiplied by scale, unlike the scaled DrawString helpers below.
            spriteBatch.DrawString(font, message, position + Vector2.One, Color.Black * alpha, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, message, position, color * alpha, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public static void DrawOutlineString(this SpriteBatch spriteBatch, SpriteFont font, string message, Vector2 position, Color color, float alpha)
        {
            Color outlineColor = Color.Black * alpha;
            color = color * alpha;
            // The four black copies land on the diagonals: (x-1, y-1), then (x-1, y+1), (x+1, y+1)
            // and (x+1, y-1); the last two steps return to (x, y) for the colored text, which is
            // drawn last so it covers the middle of the outline.
            Vector2 outLinePosition = position - Vector2.One;
            spriteBatch.DrawString(font, message, outLinePosition, outlineColor);
            outLinePosition.Y += 2.0f;
            spriteBatch.DrawString(font, message, outLinePosition, outlineColor);
            outLinePosition.X += 2.0f;
            spriteBatch.DrawString(font, message, outLinePosition, outlineColor);
            outLinePosition.Y -= 2.0f;
            spriteBatch.DrawString(font, message, outLinePosition, outlineColor);
            outLinePosition.Y += 1.0f;
            outLinePosition.X -= 1.0f;
            spriteBatch.DrawString(font, message, outLinePosition, color);
        }

        public static void DrawShadowString(this SpriteBatch spriteBatch, SpriteFont font, StringBuilder message, Vector2 position, Color color)
        {
            // Forwards to the full StringBuilder overload with scale 1 and alpha 1.
            DrawShadowString(spriteBatch, font, message, position, 1.0f, color, 1.0f);
        }

        public static void DrawShadowString(this SpriteBatch spriteBatch, SpriteFont font, string message, Vector2 position, float scale, Color color)
        {
            DrawShadowString(spriteBatch, font, message, position, scale, color, 1.0f);
        }

        public static void DrawShadowString(this SpriteBatch spriteBatch, SpriteFont font, StringBuilder message, Vector2 position, float scale, Color color, float alpha)
        {
            spriteBatch.DrawString(font, message, position + Vector2.One, Color.Black * alpha, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, message, position, color * alpha, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public static void DrawOutlineString(this SpriteBatch spriteBatch, SpriteFont font, StringBuilder message, Vector2 position, Color color, float alpha)
        {
            Color outlineColor = Color.Black * alpha;
            color = color * alpha;
            // Same four-diagonal outline as the string overload, walked the same way back to the
            // original position for the final colored copy.
            Vector2 outLinePosition = position - Vector2.One;
            spriteBatch.DrawString(font, message, outLinePosition, outlineColor);
            outLinePosition.Y += 2.0f;
            spriteBatch.DrawString(font, message, outLinePosition, outlineColor);
            outLinePosition.X += 2.0f;
            spriteBatch.DrawString(font, message, outLinePosition, outlineColor);
            outLinePosition.Y -= 2.0f;
            spriteBatch.DrawString(font, message, outLinePosition, outlineColor);
            outLinePosition.Y += 1.0f;
            outLinePosition.X -= 1.0f;
            spriteBatch.DrawString(font, message, outLinePosition, color);
        }

        public static void DrawImage(this SpriteBatch spriteBatch, Image image, Color color)
        {
            // The texture is scaled by the Image's Scale, which is the global game scale, while
            // the position is used as stored; the null source draws the whole texture.
            Draw(spriteBatch, image.Texture, image.Position, null, image.Scale, color);
        }

        public static void DrawString(this SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, float scale, Color color)
        {
            // The position is multiplied by scale as well as the glyphs, so callers pass unscaled
            // coordinates: (100, 50) at scale 1.5 draws at (150, 75).
            spriteBatch.DrawString(font, text, position * scale, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        public static void DrawString(this SpriteBatch spriteBatch, SpriteFont font, StringBuilder text, Vector2 position, float scale, Color color)
        {
            spriteBatch.DrawString(font, text, position * scale, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Draws an image, scaling if required.
        /// </summary>
        public static void Draw(this SpriteBatch spriteBatch, Texture2D image, Rectangle bounds, float scale, Color color)
        {
            // Only the rectangle's X and Y are used, scaled like the DrawString helpers; Width and
            // Height are ignored, and the texture keeps its own size times scale.
            spriteBatch.Draw(image, new Vector2(bounds.X, bounds.Y) * scale, null, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Draws an image, scaling if required.
        /// </summary>
        public static void Draw(this SpriteBatch spriteBatch, Texture2D image, Rectangle bounds, Rectangle? source, float scale, Color color)
        {
            // The destination rectangle comes from XnaExtensions.Scale and the texture is
            // stretched to fill it; a null source uses the whole texture.
            spriteBatch.Draw(image, XnaExtensions.Scale(bounds, scale, false), source, color);
        }

        public static void Draw(this SpriteBatch spriteBatch, Texture2D image, Vector2 position, float scale, Color color)
        {
            // The position is not scaled here, only the drawn size of the texture.
            spriteBatch.Draw(image, position, null, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws an image, scaling if required.
        /// </summary>
        public static void Draw(this SpriteBatch spriteBatch, Texture2D image, Vector2 position, Rectangle? source, float scale, Color color)
        {
            spriteBatch.Draw(image, position, source, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public static void FillRect(this SpriteBatch spriteBatch, Rectangle bounds, float scale, Color color)
        {
            FillRect(spriteBatch, PrilerelResources.Blank, bounds, scale, color);
        }

        public static void FillRect(this SpriteBatch spriteBatch, Texture2D image, Rectangle bounds, float scale, Color color)
        {
            // Only the size is scaled, truncated to whole pixels, while X and Y stay as given:
            // 10x20 at scale 0.75 becomes 7x15. Scale 1 is then passed on because the size has
            // already been scaled here.
            bounds.Width = (int)(bounds.Width * scale);
            bounds.Height = (int)(bounds.Height * scale);
            Draw(spriteBatch, image, bounds, null, 1f, color);
        }

        public static void DrawRect(this SpriteBatch spriteBatch, Rectangle bounds, int thickness, float scale, Color color)
        {
            // The frame is four bars: top and bottom span the scaled width, and the side bars are
            // shortened by two thicknesses to fit between them. With 100x50 bounds, thickness 2
            // and scale 1, the top bar is at y, the sides are 46 tall from y+2, the right bar is
            // at x+98 and the bottom bar at y+48; X and Y are not scaled.
            int width = (int)(bounds.Width * scale);
            int height = (int)(bounds.Height * scale) - thickness * 2;
            int x = bounds.X; int y = bounds.Y;
            spriteBatch.Draw(PrilerelResources.Blank, new Rectangle(x, y, width, thickness), color);
            y += thickness;
            spriteBatch.Draw(PrilerelResources.Blank, new Rectangle(x, y, thickness, height), color);
            spriteBatch.Draw(PrilerelResources.Blank, new Rectangle(x + width - thickness, y, thickness, height), color);
            y += height;
            spriteBatch.Draw(PrilerelResources.Blank, new Rectangle(x, y, width, thickness), color);
        }
        #endregion

        public static void FadeBackground(this SpriteBatch spriteBatch, Viewport viewport, Color color, float fade)
        {
            // A fade outside (0, 1] draws nothing, so zero skips the draw; the rectangle starts at
            // (0, 0) and spans the viewport's width and height.
            if (fade > 0f && fade <= 1f)
            {
                spriteBatch.Draw(PrilerelResources.Blank, new Rectangle(0, 0, viewport.Width, viewport.Height), color * fade);
            }
        }

        public static void Set(this StringBuilder sb, string text)
        {
            // Clearing Length and then appending reuses the same builder, so text that is kept for
            // drawing changes in place.
            sb.Length = 0;
            sb.Append(text);
        }
    }
}
