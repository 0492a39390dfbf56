/*
 * Shows a fixed-size "CONTROLS" dialog with a "B" back button and one keyboard-mapping image,
 * which is loaded in LoadContent and centered in the dialog's inner area.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
	public class ControlDialog : BaseDialog
	{
		private Texture2D _texture2D;
		private Vector2 _position;
		public ControlDialog()
			: base("CONTROLS")
		{
			YPosition = -1;
			SetWidth(835);
			SetHeight(600);
		}
		public override void LoadContent()
		{
			AddDisplayButton("B", "b-back");
			base.LoadContent();
			_texture2D = Content.Load<Texture2D>("MenuTextures\\Keyboard_Mapper");
			// Centers the scaled image. For example, an inner width of 800 and an image 400 wide
			// at Scale 1 give an X offset of 200.
			_position = new Vector2((InnerBounds.X + (InnerBounds.Width - _texture2D.Width * Scale) / 2),
									(InnerBounds.Y + (InnerBounds.Height - _texture2D.Height * Scale) / 2));
		}
		protected override void DrawScreen(GameTime gameTime)
		{
			base.DrawScreen(gameTime);
			// The image fades with the dialog's TransitionAlpha.
			SpriteBatch.Draw(_texture2D, _position, null, Color.White * TransitionAlpha, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
		}
	}
}
