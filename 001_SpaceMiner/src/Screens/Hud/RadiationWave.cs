/*
 * Draws a radiation readout in the HUD. A backplate is drawn through the sprite batch, which is
 * then flushed, and a sine wave is drawn over it through HudEffectRenderer. Each frame moves the
 * wave's phase forward at a rate that grows with Value, and Value also sets the wave's frequency.
 * MinimalRadiationWave draws a cut-down version with the same wave, an extra vitals backplate and
 * no icon.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.Screens;
using Prilerel;

namespace SpaceMiner.Screens.Hud
{
    /// <summary>
    /// HUD readout of Value as a scrolling wave drawn by HudEffectRenderer.
    /// </summary>
    public class RadiationWave : HudItem
    {
        protected Texture2D _texture;
        protected Texture2D _label;
        protected Texture2D _backplate;
        protected Texture2D _vitalsBackplate;
        protected Texture2D _icon;
        /// <summary>
        /// Wave phase. It builds up across frames and is never reset, so the scrolling stays
        /// smooth.
        /// </summary>
        protected float offset = 0;
        StringBuilder sb = new StringBuilder();

        public RadiationWave()
        {
            // Hides this item when the game loses focus.
            OffWhenFocusLost = true;
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _texture = contentManager.Load("Radiation_Wave");
            _label = contentManager.Load("Radiation_Text");
            _backplate = contentManager.Load("Sine_Wave_Bkd");
            _vitalsBackplate = contentManager.Load("feathered_oval");
            _icon = contentManager.Load("Radiation_Icon");
            // Fixed screen position. The drawing offsets in both Draw methods are measured from
            // it.
            Position = new Vector2(540, 15);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Drawn one pixel down and right in black, under the green copy, to give a shadow.
            spriteBatch.Draw(_icon, Position + new Vector2(191, -26),  Color.Black);
            spriteBatch.Draw(_icon, Position + new Vector2(190, -27),  GlobalHelpers.HudGreenColor);
            sb.Length = 0;
            sb.AppendNumber((int)Value);
            // For example, at Value 5 one second adds 2 to the phase. At Value 0 it still adds one
            // third, so the wave keeps moving.
            offset += (float)gameTime.ElapsedGameTime.TotalSeconds * (Value + 1) / 3;
            
            spriteBatch.Draw(_backplate, Position + new Vector2(-8, -13),null, Color.White, 0f, new Vector2(0,0), 1.1f, SpriteEffects.None,0f);
            // Ending and restarting the batch flushes the backplate, so it is on screen before the
            // effect draws over it.
            spriteBatch.End();
            spriteBatch.Begin();
            Matrix transform = Matrix.Identity;
            // The Y term is measured up from the bottom of the viewport rather than down from the
            // top.
            Vector3 translation = new Vector3(Position.X-6, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height -_texture.Height - Position.Y, 0);
            transform = Matrix.CreateScale((float)(_texture.Width+18), (float)_texture.Height, 1) * Matrix.CreateTranslation(translation);
            // The frequency rises with Value, for example 6 at Value 30 against 5 at Value 0.
            HudEffectRenderer.Instance.DrawSineWave(_texture, transform, offset, Value / 30 + 5, GlobalHelpers.HudGreenColor);
        }

    }

    /// <summary>
    /// Leaves out the icon, and adds the feathered vitals backplate behind the wave. The wave sits
    /// 10 pixels further along the Y term.
    /// </summary>
    public class MinimalRadiationWave : RadiationWave
    {
        public MinimalRadiationWave()
        {
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            offset += (float)gameTime.ElapsedGameTime.TotalSeconds * (Value + 1) / 3;
            spriteBatch.Draw(_backplate, Position + new Vector2(-8, -13), null, Color.White, 0f, new Vector2(0, 0), 1.1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(_vitalsBackplate, Position + new Vector2(-230, -160), null, Color.White, 0f, new Vector2(0, 0), 1.1f, SpriteEffects.None, 0f);
            spriteBatch.End();
            spriteBatch.Begin();
            Matrix transform = Matrix.Identity;
            Vector3 translation = new Vector3(Position.X - 6, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _texture.Height - Position.Y + 10, 0);
            transform = Matrix.CreateScale((float)(_texture.Width + 18), (float)_texture.Height, 1) * Matrix.CreateTranslation(translation);
            HudEffectRenderer.Instance.DrawSineWave(_texture, transform, offset, Value / 30 + 5, GlobalHelpers.HudGreenColor);
        }

    }
}
