/*
 * Lays out and draws a nine-slice panel. A subclass supplies a backplate texture and nine source
 * rectangles. SetBounds cuts the requested size into nine destination rectangles and an inner
 * content area at the origin, and Offset then moves them, the title and the close position into
 * place. Draw stretches each backplate slice over its destination and writes the title on top,
 * with slice sizes multiplied by the game scale.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu
{
    public abstract class BaseBackground
    {
        /// <summary>
        /// Destination slices in row order; slice i is drawn with source rectangle i.
        /// </summary>
        private readonly Rectangle[] bounds = new Rectangle[9];
        private Rectangle?[] source;

        protected Rectangle _innerBounds;
        private Rectangle _bounds;

        public Rectangle InnerBounds { get { return _innerBounds; } }
        public Rectangle Bounds { get { return _bounds; } }

        protected static float Scale { get { return GlobalHelpers.GameScale; } }

        protected Texture2D Backplate { get; set; }
        protected SpriteFont TitleFont { get; set; }
        protected Vector2 TitlePosition { get; set; }

        protected Boolean CenterTitle { get; set; }

        public String Title { get; set; }
        public Boolean ShowTitle { get; set; }

        /// <summary>
        /// The position of the button that can close this background.
        /// </summary>
        public Vector2 ClosePosition { get; private set; }

        /// <summary>
        /// The close button offset from the top, right corner of the menu
        /// </summary>
        protected Vector2 CloseOffset { get; set; }

        protected BaseBackground(Texture2D backplate)
        {
            this.Backplate = backplate;
            this.TitleFont = LookAndFeel.DialogTitleFont;
            this.ShowTitle = true;
        }

        public virtual void LoadContent(ContentManager content)
        {
            
        }

        /// <summary>
        /// Nullable so each entry fits SpriteBatch.Draw's source argument; with null, SetBounds
        /// makes the whole area the inner area.
        /// </summary>
        protected void SetSourceBounds(params Rectangle[] source)
        {
            this.source = source == null ? null : Array.ConvertAll(source, r => (Rectangle?)r);
        }

        public void SetBounds(Rectangle bounds)
        {
            // Layout is built at (0,0) first and then shifted, because Offset adds to the current
            // positions; calling Offset again would move everything a second time.
            this.SetBounds(bounds.Width, bounds.Height);
            this.Offset(bounds.X, bounds.Y);
        }

        protected virtual void SetDefault(ref int width, ref int height)
        {
            if (this.Backplate != null)
            {
                // A zero size falls back to the backplate size, scaled by GameScale, so 200 at a
                // scale of 1.5 gives 300. A size given is already scaled (BaseDialog.SetWidth).
                if (width == 0) width = ScaleValue(this.Backplate.Width);
                if (height == 0) height = ScaleValue(this.Backplate.Height);
            }
        }

        protected static int ScaleValue(int size)
        {
            // The product is truncated, so 201 at a scale of 1.5 gives 301.
            return (int)(size * Scale);
        }

        /// <summary>
        /// Sets the bounds.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public virtual void SetBounds(int width, int height)
        {
            this.SetDefault(ref width, ref height);
                        
            _bounds = new Rectangle(0, 0, width, height);

            // There are no source bounds - uncohesive background panel.
            if (source == null)
            {
                _innerBounds = _bounds;
                return;
            }

            // Minus the width and height of the source box
            int x = 0, y = 0, w = (int)(source[3].Value.Width * Scale);
            int cap = (int)(source[5].Value.Width * Scale), bottom = (int)(source[1].Value.Height * Scale);
            int title = (int)(source[7].Value.Height * Scale);
            width -= w + cap;
            height -= bottom + title;

            bounds[0] = new Rectangle(x, y, w, bottom);
            bounds[1] = new Rectangle(x + w, y, width, bottom);
            bounds[2] = new Rectangle(x + w + width, y, cap, bottom);
            y += bottom;
            bounds[3] = new Rectangle(x, y, w, height);
            bounds[4] = new Rectangle(x + w, y, width, height);
            bounds[5] = new Rectangle(x + w + width, y, cap, height);
            y += height;

            bounds[6] = new Rectangle(x, y, w, title);
            bounds[7] = new Rectangle(x + w, y, width, title);
            bounds[8] = new Rectangle(x + w + width, y, cap, title);

            // The inner area is the middle slice, here (10, 8, 278, 172) before Offset.
            _innerBounds = new Rectangle(w, bottom, width, height);
        }

        public void Offset(int x, int y)
        {
            for (var i = 0; i < this.bounds.Length; i++)
            {
                this.bounds[i].Offset(x, y);
            }
            this._bounds.Offset(x, y);
            this._innerBounds.Offset(x, y);

            // A centered title is recomputed from the moved inner area each time, so x and y do
            // not enter it directly; otherwise the stored position is shifted by them like the
            // rest.
            if (this.CenterTitle)
            {
                if (!String.IsNullOrEmpty(this.Title))
                {
                    Vector2 size = this.TitleFont.MeasureString(this.Title) * Scale;
                    // Centered horizontally over the inner area and vertically in the band between
                    // the panel top and the inner top, using the text size at game scale.
                    this.TitlePosition = new Vector2(_innerBounds.X + (_innerBounds.Width - size.X) / 2, Bounds.Y + (_innerBounds.Y - Bounds.Y - size.Y) / 2);
                }
            }
            else
            {
                this.TitlePosition += new Vector2(x, y);
            }

            // The close position is the top-right corner plus CloseOffset, so a negative X pulls
            // it inside the panel.
            this.ClosePosition = new Vector2(Bounds.Right + this.CloseOffset.X, Bounds.Top + this.CloseOffset.Y);
        }

        public virtual void Draw(SpriteBatch spriteBatch, GameTime gameTime, Color color, float transitionAlpha)
        {
            color *= transitionAlpha;

            if (this.Backplate != null)
            {
                for (var i = 0; i < this.bounds.Length; i++)
                {
                    spriteBatch.Draw(this.Backplate, this.bounds[i], this.source[i], color);
                }
            }

            if (this.ShowTitle && !String.IsNullOrEmpty(this.Title))
            {
                spriteBatch.DrawString(this.TitleFont, this.Title, this.TitlePosition, color, 0f, Vector2.Zero, BaseBackground.Scale, SpriteEffects.None, 0f);
            }
        }

        public abstract BaseBackground Clone();
    }
}
