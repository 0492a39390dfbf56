/*
 * A dialog shown while a hosted game shuts down, with input ignored throughout. Each Update
 * advances the world's host-exit work. Once the world no longer reports IsHostExiting, Update
 * stops networking and starts the save through LoadingScreen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.World;
using static Prilerel.Network.PrilerelNetworkHandler;

namespace SpaceMiner.Screens.Networking
{
	public class HostSaveScreen: BaseDialog
	{
		string renderText;

		public HostSaveScreen() : base("Saving") {
			IgnoreInput = true;
		}

		protected override void LoadContent(ContentManager content)
		{
			renderText = WordWrapper.WrapText(Font, "Saving player data. Do not turn off the console", InnerBounds.Width);
		}

		protected override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			bool callLoadingFunction = false;

			GameWorld gw = GameWorld.GAMEWORLD;
			if (gw != null)
			{
				gw.HostExitUpdate(gameTime);
				// While IsHostExiting is still true the flag stays false, and the screen waits for
				// another frame.
				callLoadingFunction = !gw.IsHostExiting;
			}
			else
			{
				// With no world the game is reset and the save branch is skipped.
				GameManager.ResetGame();
			}

			if (callLoadingFunction)
			{
				NetworkHandler.StopNetwork();
				LoadingScreen.SaveGame(ScreenManager);
			}
		}

		protected override void DrawScreen(GameTime gameTime)
		{
			base.DrawScreen(gameTime);
			this.SpriteBatch.DrawShadowString(this.Font, renderText, this.InnerBounds.TopLeft(), Color.White * this.TransitionAlpha);
		}
	}
}
