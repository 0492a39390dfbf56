/*
 * Info panel for a selected item: a background, the item's picture in an ItemBox, and two
 * word-wrapped texts. LoadContent computes the layout from Position and the background width, and
 * setting Item wraps the texts to those widths. Position must therefore be set, and LoadContent
 * run, before any item is assigned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Screens;

namespace SpaceMiner.Screens.Inventory
{
    public class InformationScreen
    {
        private const int Margin = 20;

        private BaseItem item;

        private readonly SpriteFont itemFont = GameFonts.SmallFont;
        private readonly SpriteFont infoFont = GameFonts.SmallFont;
        private string itemInfoText;
        private string infoText;

        private Rectangle itemInfoBounds;
        private Vector2 itemInfoTextPos;
        private float infoHeight;

        private Rectangle infoTextBounds;
        private Vector2 textPos;

        private Texture2D backTexture;
        private ItemBox itemBox;
        private float scale = GlobalHelpers.GameScale;
        public Vector2 Position { get; set; }

        public Color DrawColor { get; set; }

        public bool Visible { get; set; }

        public BaseItem Item
        {
            get { return item; }
            set
            {
                item = value;

                if (value != null)
                {
                    // The factory description wraps to the area under the picture, and the item's
                    // own information wraps to the column beside it.
                    itemInfoText = WordWrapper.WrapText(itemFont, ItemFactory.GetDescription(item.Name), itemInfoBounds.Width);
                    infoText = WordWrapper.WrapText(infoFont, value.GetInformation(true), infoTextBounds.Width);

                    infoHeight = infoFont.MeasureString(infoText).Y + Margin;
                    // The description starts at its reserved top or at the end of the info text,
                    // whichever is lower, so long info pushes it down.
                    var textHeight = (int)MathHelper.Max(itemInfoBounds.Y, infoTextBounds.Y + infoHeight);
                    itemInfoTextPos = new Vector2(Position.X + Margin, textHeight);
                    itemBox.Item = Item;
                }
                else
                {
                    itemInfoText = null;
                    infoText = null;
                    itemBox.Item = null;
                }
            }
        }

        public InformationScreen()
        {
            DrawColor = Color.White;
        }

        public void LoadContent(ContentManager contentManager)
        {
            backTexture = StaticResources.InformationBackground;

            var yPos = (int)Position.Y + Margin;

            var itemImageBounds = new Rectangle((int)Position.X + Margin, yPos, 144, 144);
            // The info column sits right of the 144-pixel picture and takes the rest of the
            // background width minus 60 for margins.
            infoTextBounds = new Rectangle(itemImageBounds.Right + Margin, yPos, backTexture.Width - 144 - 60, 144);
            itemBox = new ItemBox(GlobalHelpers.GameScale) { Bounds = itemImageBounds };

            textPos = new Vector2(infoTextBounds.X, infoTextBounds.Y);

            yPos += 144 + Margin;
            // The description area spans the background width minus a 20-pixel margin on each
            // side, starting below the picture.
            itemInfoBounds = new Rectangle((int)Position.X + Margin, yPos, backTexture.Width - 40, 100);
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Draw(backTexture, Position * scale, scale, DrawColor);

            // Without an item only the background is drawn, since the text fields are null then.
            if (Item == null)
                return;
            itemBox.Draw(spriteBatch, 1f, gameTime);

            spriteBatch.DrawString(infoFont, infoText, textPos, scale, DrawColor);

            spriteBatch.DrawString(itemFont, itemInfoText, itemInfoTextPos, scale, DrawColor);
        }
    }
}
