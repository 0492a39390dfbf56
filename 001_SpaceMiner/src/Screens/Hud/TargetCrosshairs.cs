/*
 * A crosshair named "target" that draws the base crosshair and then a red ring centered on
 * Position, scaled to 200 pixels wide.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Primitive;

namespace SpaceMiner.Screens.Hud
{
	public class TargetCrosshairs : Crosshairs
	{
		private Texture2D _texture;
		private Vector2 _origin;
		private float _scale;
		public TargetCrosshairs()
			:
			base("target")
		{
		}
		public override void LoadContent(ContentManager contentManager, SpriteFont font)
		{
			base.LoadContent(contentManager, font);
			_texture = ContentExtension.Load(contentManager, "Inner_Rings");
			_origin = new Vector2(_texture.Width / 2, _texture.Height / 2);
			// For example, a ring texture 400 pixels wide gives a scale of 0.5.
			_scale = 200f/_texture.Width;
		}

		public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
		{
			base.Draw(spriteBatch, gameTime);
			spriteBatch.Draw(_texture, Position, null, Color.Red, 0, _origin, _scale, SpriteEffects.None, 0);
		}
	}
}
