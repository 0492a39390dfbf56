/*
 * Draws inventory items into UI slots. The instance Draw overloads all reach one method that draws
 * an optional red and green amount meter. It then draws either a plain sprite cut from the item
 * sheet or, for stacks, an offset icon or 3D model with a right-aligned count. The static Draw
 * shifts the screen point by 640 and 360 with y flipped, and renders voxel stack items as a cube
 * that spins when a GameTime is given.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Screens;
using ZalbeTo;
using System.Text;
using static SpaceMiner.EffectVoxMap;

namespace SpaceMiner.InventoryDisplay
{
    public class InventoryItems
    {
        private readonly SpriteFont font;

        /// <summary>
        /// Taken from ItemFactory.ItemSheet when the object is built; Dispose only drops this
        /// reference.
        /// </summary>
        private Texture2D texture = ItemFactory.ItemSheet;
        private float m_Scale;
        private CameraOrthoGraphic m_Camera;

        private readonly StringBuilder amount = new StringBuilder();

        private static readonly Matrix _rotationX = Matrix.CreateRotationX(MathHelper.ToRadians(20));
        /// <summary>
        /// Static pose: 30 degrees about Y, then a 20 degree tilt about X.
        /// </summary>
        private static readonly Matrix _rotationY = Matrix.CreateRotationY(MathHelper.ToRadians(30)) * _rotationX;

        public float Scale
        {
            get { return m_Scale; }
            set { m_Scale = value; }
        }

        public CameraOrthoGraphic Camera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public InventoryItems(SpriteFont font)
        {
            this.font = font;
            this.Scale = 1f;
            this.Camera = new CameraOrthoGraphic();
        }

        public static void Draw(Prilerel.Camera camera, BaseItem item, Point screenPoint, float depth, float scale, GameTime gameTime, float alpha)
        {
            Matrix rotationMatrix;
            float time = 0;
            if (gameTime == null) // if No game time passed, assume there is no animation and use static matrix
                rotationMatrix = _rotationY;
            else
            {
                // The spin angle in radians grows by 2 per second of game time.
                time = (float)gameTime.TotalGameTime.TotalSeconds*2;
                rotationMatrix = GetPlayerSpriteMatrix(scale, time);
            }

            // Moves the origin to the centre and makes y point up: for a point at (640, 360) and
            // scale 22, both x and y become -11.
            float x = screenPoint.X - 640 - scale * 0.5f;
            float y = 360 - screenPoint.Y - scale * 0.5f;
            float z = depth;

            Matrix matrix = Matrix.CreateScale(scale) * rotationMatrix * Matrix.CreateTranslation(x, y, z);

            // Only a VoxelStackItem is rendered here, and any other item draws nothing.
            // Translucent voxel types use the glass cube renderer.
            var stackItem = item as VoxelStackItem;
            if (stackItem != null)
            {
                if (Prilerel.TerrainSystem.VET_TerrainSystem._voxelCodex.Translucent[(byte)stackItem.VoxType])
                    EffectsHelper.RenderVoxelCubeGlass(camera, matrix, (byte)stackItem.VoxType, time, alpha);
                else
                    EffectsHelper.RenderVoxelCube(camera, matrix, (byte)stackItem.VoxType, time, alpha);
            }
        }

        static Matrix GetPlayerSpriteMatrix(float scale, float timeValue)
        {
            // Spins the icon about a pivot: shift by -offset, rotate about Y, shift back by
            // +offset, then apply the fixed X tilt. Each translation also lifts y by 1.
            const float iconScale = 1.2f;

            Matrix icon = Matrix.CreateScale(iconScale);
            float offset = (scale * iconScale) / 2;
            icon *= Matrix.CreateTranslation(-offset, 1, -offset);
            icon *= Matrix.CreateRotationY(timeValue);
            icon *= Matrix.CreateTranslation(offset, 1, offset);
            icon *= _rotationX;
            return icon;
        }

        public void Draw(SpriteBatch spriteBatch, BaseItem item, Rectangle dstRect, float transitionAlpha)
        {
            this.Draw(spriteBatch, item, dstRect, transitionAlpha, true);
        }

        public void Draw(SpriteBatch spriteBatch, BaseItem item, Rectangle dstRect, float transitionAlpha, bool offsetImage)
        {
            // Defaults to depth 100 and no GameTime, so models render in the static pose.
            this.Draw(spriteBatch, item, dstRect, transitionAlpha, offsetImage, 100, null);
        }

        public void Draw(SpriteBatch spriteBatch, BaseItem item, Rectangle dstRect, float transitionAlpha, bool offsetImage, float depth, GameTime gameTime)
        {
            if (item == null)
                return;
            Color color = Color.White * transitionAlpha;

            Rectangle srcRectangle = ItemFactory.GetBounds(item.DrawName);
            // Source width is padded by 4. A 58-wide slot over a 40-wide source gives 58/44, about
            // 1.32, so the bar and count show. Below 1.1 they are skipped.
            float imageScaleRatio = dstRect.Width / (float)(srcRectangle.Width + 4);
            bool verySmall = imageScaleRatio < 1.1f;
            // A NormalizedAmount of -1 means no meter is drawn.
            if (item.NormalizedAmount != -1 && !verySmall)
            {
                // Draw Base bar
                int width = (int)(8 * imageScaleRatio);
                Rectangle baseBar = new Rectangle(dstRect.Right - width - 1,
                    dstRect.Top + 1, width, dstRect.Height - 2);
                spriteBatch.Draw(StaticResources.Blank, baseBar, null, this.Scale, Color.Red * transitionAlpha);

                // draw Meter
                int remainder = (int)(baseBar.Height * (1 - item.NormalizedAmount));
                // Green covers the filled fraction from the bottom: a height of 56 at 0.25 leaves
                // a remainder of 42 and a 14-pixel green bar.
                baseBar.Y += remainder;
                baseBar.Height -= remainder;
                spriteBatch.Draw(StaticResources.Blank, baseBar, null, this.Scale, Color.Green * transitionAlpha);
            }

            // A single item that is not a stack is drawn as a plain sprite with no count.
            if (item.Amount == 1 && !(item is VoxelStackItem))
            {
                // 2D Image
                spriteBatch.Draw(this.texture, dstRect, srcRectangle, this.Scale, color);
            }
            else
            {
                Vector2 offset = Vector2.Zero;
                if (offsetImage)
                {
                    offset = ItemFactory.GetOffset(item.DrawName);
                    // The image is shifted by the item offset, and the count position adds
                    // offset.X back.
                    dstRect.Offset(-(int)offset.X, -(int)offset.Y);
                }
                // For model icons, the sprite batch is ended before the 3D render and restarted
                // after it with Begin's default settings. The model is centred 2*Scale up-left of
                // the slot centre and scaled by 22*Scale*ratio.
                if (!item.HasModelIcon)
                    // 2D Image
                    spriteBatch.Draw(this.texture, dstRect, srcRectangle, this.Scale, color);
                else
                {
                    // models
                    spriteBatch.End();
                    Draw(Camera, item, new Point(dstRect.Center.X - (int)(2f * Scale), dstRect.Center.Y - (int)(2f * Scale)), depth / imageScaleRatio, 22f * Scale * imageScaleRatio, gameTime, transitionAlpha);
                    spriteBatch.Begin();
                }

                if (verySmall)
                    return;

                // Clears the reused builder before writing the count.
                this.amount.Length = 0;
                this.amount.AppendNumber(item.Amount);
                Vector2 size = this.font.MeasureString(this.amount);
                // The count is right-aligned 4 pixels inside the slot and vertically centred, then
                // multiplied by Scale.
                Vector2 position = new Vector2(dstRect.Right - size.X + offset.X - 4, dstRect.Y + (dstRect.Height - size.Y) / 2) * this.Scale;
                spriteBatch.DrawShadowString(this.font, this.amount, position, this.Scale, color, transitionAlpha);
            }
        }

        public void Dispose()
        {
            this.texture = null;
        }
    }
}
