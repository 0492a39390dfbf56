/*
 * Base for menu entries that toggle when selected and draw a sprite beside their text. The sprite
 * sheet is a two by two grid: the column shows the Selected state and the row shows focus. Load
 * must run before Draw, because it loads the texture and sizes the entry. UpdateEntry recomputes
 * that size whenever the entry updates.
 */
namespace Prilerel.Screens.Menu
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    public abstract class SelectionItem : MenuEntry
    {
        protected SelectionItem(SpriteFont font, string text, string defaultImage) : base(font, text)
        {
            this.imageName = defaultImage;
        }

        public void Load(ContentManager contentManager)
        {
            this.Load(contentManager, this.imageName);
        }

        public virtual void Load(ContentManager contentManager, string filename)
        {
            this.image = contentManager.Load<Texture2D>(filename);
            // Halved because each cell of the sheet is a quarter of the image; a 64x64 texture
            // gives 32x32 cells.
            this.imgW = this.image.Width / 2;
            this.imgH = this.image.Height / 2;
            this.SetupSize();
        }

        protected virtual void HandleSelection()
        {
        }

        protected virtual void SetupSize()
        {
            float width = this.imgW * MenuEntry.Scale;
            float height = this.imgH * MenuEntry.Scale;
            if ((this.Font != null) && !string.IsNullOrEmpty(base.Text))
            {
                Vector2 vector = this.Font.MeasureString(base.Text) * MenuEntry.Scale;
                // Vertical offset that centers the text on the image. With Scale 1 and a 32-high
                // cell, text 20 high gives 6, placing the text at (38, 6). Text 40 high gives -4,
                // so the text sits 4 above the entry and the height grows by 8 to 40.
                float num3 = (height - vector.Y) / 2f;
                this.textY = System.Math.Abs(num3);
                this.textPos = new Vector2(width + this.textY, num3);
                if (num3 < 0f)
                {
                    height += this.textY * 2f;
                }
                // The width adds a gap equal to the vertical margin, plus the text width.
                width += this.textY + vector.X;
            }
            base.Height = height;
            base.Width = width;
        }

        protected override void UpdateEntry()
        {
            base.UpdateEntry();
            this.SetupSize();
        }

        public override bool OnSelectEntry(PlayerIndex playerIndex)
        {
            // A disabled entry keeps its state and reports false; otherwise Selected flips and the
            // subclass hook runs.
            if (!base.IsEnabled)
            {
                return false;
            }
            this.Selected = !this.Selected;
            this.HandleSelection();
            return true;
        }

        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.SpriteBatch;
            // The source rectangle takes the right column when Selected and the bottom row when
            // focused.
            spriteBatch.Draw(this.image, base.Position, new Rectangle(this.Selected ? this.imgW : 0, base.HasFocus ? this.imgH : 0, this.imgW, this.imgH), Color.White * screen.TransitionAlpha, 0f, Vector2.Zero, MenuEntry.Scale, SpriteEffects.None, 0f);
            spriteBatch.DrawShadowString(this.Font, base.Text, base.Position + this.textPos, MenuEntry.Scale, base.TextColor, screen.TransitionAlpha);
        }

        /// <summary>
        /// The absolute vertical margin, reused as the horizontal gap between the image and the
        /// text.
        /// </summary>
        private float textY;

        /// <summary>
        /// Offset of the text relative to the entry position.
        /// </summary>
        private Vector2 textPos;

        /// <summary>
        /// The name of the default image texture.
        /// </summary>
        private readonly string imageName;



        /// <summary>
        /// The sprite image texture.
        /// </summary>
        private Texture2D image;

        /// <summary>
        /// Width of the sprite (divided by 2 for the hover effect).
        /// </summary>
        private int imgW;

        /// <summary>
        /// Height of the sprite (divided by 2 for the hover effect).
        /// </summary>
        private int imgH;

        public bool Selected { get; set; }
    }
}
