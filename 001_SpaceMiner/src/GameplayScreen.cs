/*
 * Runs the in-game screen. The constructor can build the local player and GameWorld, LoadContent
 * allocates two 1280x720 render targets and adds a HUD screen, and then Update, HandleInput and
 * Draw drive the world each frame. Update advances network state, the world and the HUD, and
 * tracks whether the screen is covered, so input is ignored while covered and the mouse is reset
 * once focus returns. Draw first composes the HUD into secondPassRT. It then draws the world
 * either straight to the back buffer or into firstPassRT, which is shown through an effect when
 * wiggle or noise post-processing is on. World must exist before LoadContent runs, because
 * LoadContent calls World.ResetPlayer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Audio;
using SpaceMiner.Screens.Hud;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;
using Prilerel.IO;
using SpaceMiner.Networking;
using SpaceMiner.GameObjects.Items;
using Microsoft.Xna.Framework.Input;
using Prilerel.Network;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.Networking.GameState;
using SpaceMiner.XM_TerrainSystem;
using SpaceMiner.GameObjects.Players;

namespace SpaceMiner
{
	public class GameplayScreen : GameScreen
	{
		private readonly SpriteFont _spriteFont = GameFonts.SmallFont;
		/// <summary>
		/// Starts true, so input is ignored until the first Update with a ready world. That first
		/// uncovered Update also sets reAquiredFocus.
		/// </summary>
		private bool hasLostFocus = true;
		public bool ShowHud = true;
		FrameRateCounter frameRateCounter;
		/// <summary>
		/// Reused by DrawMiniMapPlayers, which refills it through CopyList on each call.
		/// </summary>
		private WorldAvatarListSnapShot _snapShot = new WorldAvatarListSnapShot();
		public static bool ShowHostiles { get; set; }
		/// <summary>
		/// Fade-to-black amount between 0 and 1. It moves 1/32 per Update toward 1 while covered
		/// and toward 0 otherwise, so a full fade takes 32 updates.
		/// </summary>
		private float _postProcessTransitionAlpha;
		private HudScreen hudScreen;
		private Effect effect;
		private Texture2D firstPass;
		private RenderTarget2D firstPassRT;
		private Texture2D secondPass;
		private RenderTarget2D secondPassRT;
		/// <summary>
		/// Set when the screen becomes uncovered. HandleInput consumes it by resetting the mouse
		/// once.
		/// </summary>
		private bool reAquiredFocus;

		public GameWorld World { get; private set; }
		
		/// <summary>
		/// When createWorld is false, the caller must call CreateGameWorld before LoadContent runs.
		/// </summary>
		public GameplayScreen(ScreenManager screenManager, PlayerIndex controllingPlayer, bool createWorld)
		{
			ScreenManager = screenManager;
			ControllingPlayer = controllingPlayer;

			TransitionOnTime = TimeSpan.FromSeconds(1.5);
			TransitionOffTime = TimeSpan.FromSeconds(0.5);

			if (createWorld)
			{
				Player.PlayerOne = PlayerSystem.GetPlayer(GlobalHelpers.worldName, PrilerelNetworkHandler.NetworkHandler.ThisGamer, null);
				SetupPlayer(Player.PlayerOne);
				CreateGameWorld(controllingPlayer, true, null, null);
			}

			EasterEgg.AddInputEgg(new PressureReleaseEgg());
		}

		public void SetupPlayer(Player player)
		{
			// A null mod leaves the player unchanged. Equipment is applied only to a player that
			// is not already loaded.
			IPlayerMod mod = GameManager.GetPlayerInfo();
			if (mod != null)
			{
				player.PlayerLevel = mod.PlayerLevel;
				if (!player.IsLoaded)
					Equipinator2000.PackageEquip(player, mod);
			}
		}

		public void CreateGameWorld(PlayerIndex player, bool local, SyncWorldItemsMessage worldItems, BiomeTypeLogger biomeTypeLog)
		{
			// Replaces any existing World. Its GameId is then taken from GlobalHelpers.WorldId.
			World = new GameWorld(ScreenManager, player, GlobalHelpers.worldName, GlobalHelpers.GamePlayTimeTemp, local, worldItems, biomeTypeLog);
			World.GameId = GlobalHelpers.WorldId;
		}
		public void Initialize()
		{
			ScreenManager.Game.ResetElapsedTime();
		}
		public override void LoadContent()
		{
			ContentManager content = GlobalHelpers.screenManager.Game.Content;
			// The effect and the frame counter are created only on the first call. The render
			// targets and the HUD screen are created again on every call.
			if (effect == null)
			{
				effect = content.Load<Effect>("PostProcessEffects");
				frameRateCounter = new FrameRateCounter(ScreenManager.Game, new Vector2(880, 120), Color.White, Color.Black, _spriteFont);
				// The frame counter is enabled only while a debugger is attached.
				frameRateCounter.Enabled = System.Diagnostics.Debugger.IsAttached;
			}
			ScreenManager.Game.ResetElapsedTime();

			firstPassRT = new RenderTarget2D(ScreenManager.Game.GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
			secondPassRT = new RenderTarget2D(ScreenManager.Game.GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
			World.ResetPlayer();
			hudScreen = new MinimalHudScreen(this);
			ScreenManager.AddScreen(hudScreen, null);
			hudScreen.LoadContent(Content);
			Player.SpawnMessages();
		}
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// Passes false to base.Update instead of the real covered flag. The real flag is still
			// used below for fading, focus and the world update.
			base.Update(gameTime, otherScreenHasFocus, false);
			if (World == null || !World.IsReady())
				return;
			if (ControllingPlayer != null)
			{
				if (NetworkGameState.NETWORKGameState != null)
					NetworkGameState.NETWORKGameState.Update(gameTime);

				if (coveredByOtherScreen)
					_postProcessTransitionAlpha = Math.Min(_postProcessTransitionAlpha + 1.0f / 32, 1f);
				else
					_postProcessTransitionAlpha = Math.Max(_postProcessTransitionAlpha - 1.0f / 32, 0f);
				// Detects the change from covered to uncovered, so HandleInput can reset the mouse
				// once.
				if (!coveredByOtherScreen && hasLostFocus)
					reAquiredFocus = true;
				hasLostFocus = coveredByOtherScreen;
				ScreenManager.DrawCursor = coveredByOtherScreen;

				World.Update(gameTime, IsActive, coveredByOtherScreen);
				// PlayerOne can be null after the world update. Vibration is then cleared and the
				// HUD update is skipped.
				if (Player.PlayerOne == null)
				{
					VibrationController.ClearAllVibration();
					return;
				}

				Player.PlayerOne.vibrate.Update(gameTime);
				if (IsActive)
					hudScreen.Update(gameTime, coveredByOtherScreen);
				else
				{
					// When inactive, both post-process flags are cleared. Draw then renders
					// straight to the back buffer and stops the wiggle sound.
					World.doWigglePostProcess = false;
					World.doNoisePostProcess = false;
				}
			}
		}

		public override void HandleInput(GameTime gameTime, InputState input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

			// Uses the covered state from the last Update.
			if (hasLostFocus)
				return;

			if (ControllingPlayer != null)
			{
				EasterEgg.HandleInput(input, ControllingPlayer.Value);
				var player = ControllingPlayer.Value;
				bool gamePadDisconnected = input.IsGamePadDisconnected(player);
				// A pause request or a disconnected gamepad opens the PauseMenu instead of routing
				// input to the player.
				if (!input.IsPauseGame(ControllingPlayer) && !gamePadDisconnected)
				{
					if (input.IsNewKeyPress(Keys.OemTilde, player))
					{
						// Toggling the HUD ends input handling for that frame.
						ShowHud = !ShowHud;
						return;
					}
					if (reAquiredFocus)
					{
						input.ResetMouse();
						reAquiredFocus = false;
					}
					if (Player.PlayerOne == null)
						return;
					Player.PlayerOne.HandleInput(gameTime, input, ControllingPlayer);
					// The mouse is reset after the player reads it on each frame.
					input.ResetMouse();
				}
				else
					AddScreen(new PauseMenu(), false);
			}
		}
		/// <summary>
		/// Counts prTime down and returns a HUD alpha that rises to 0.6 over the first 20% of
		/// totalPRTime, then falls linearly toward 0. With totalPRTime 10, a prTime of 9 gives
		/// 1/2*0.6=0.3, and a prTime of 5 gives 0.5*0.6=0.3. It returns 0 once either time is at or
		/// below zero.
		/// </summary>
		private float GetPostProcessTransitionAlpha(GameTime gameTime)
		{
			if (World.totalPRTime <= 0 || World.prTime <= 0)
				return 0;

			// prTime only counts down when Draw calls this method, which happens only while
			// ShowHud is true.
			World.prTime-=(float)gameTime.ElapsedGameTime.TotalSeconds;
			if (World.prTime > World.totalPRTime * .8f)
			{
				float x = World.totalPRTime - World.prTime;
				return x/(World.totalPRTime*.2f)*.6f;
			}
			return (World.prTime/World.totalPRTime)*.6f;
		}
		public override void Draw(GameTime gameTime)
		{
			GameWorld gameWorld = World;
			if (gameWorld == null || !gameWorld.IsReady())
				return;
			// Captured once, so every step of this frame uses the same flag values.
			bool doNoisePostProcess = World.doNoisePostProcess;
			bool doWigglePostProcess = World.doWigglePostProcess;
			SpriteBatch spriteBatch;
			if (ShowHud)
			{
				//Draw hud char markers to a texture
				hudScreen.DrawToRenderTargets(ScreenManager.SpriteBatch, gameTime, hasLostFocus);
				// Cleared to transparent so that only HUD pixels carry into the sphere drawn
				// later. The back buffer is restored afterwards.
				ScreenManager.Game.GraphicsDevice.SetRenderTarget(secondPassRT);
				ScreenManager.Game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Transparent, 1, 0);
				spriteBatch = ScreenManager.SpriteBatch;
				//Draw textures to screen.
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
				hudScreen.DrawTexture(gameTime, spriteBatch, hasLostFocus);
				spriteBatch.End();
				ScreenManager.Game.GraphicsDevice.SetRenderTarget(null);
				// RenderTarget2D derives from Texture2D, so the target is used directly as the HUD
				// texture.
				secondPass = secondPassRT;
			}

			//Point of interest here.
			//This is when drawing should commence to firstPassRT.
			//This sets the rendertarget to firstPassRT!
			if (doWigglePostProcess || doNoisePostProcess)
				ScreenManager.Game.GraphicsDevice.SetRenderTarget(firstPassRT);

			//Start drawing everything!

			ScreenManager.Game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1, 0);
			// Earlier SpriteBatch passes change the depth state, so the 3D world needs the default
			// depth state restored.
			ScreenManager.Game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

			//Draw world stuff to firstPassRT
			World.Draw(gameTime, ShowHud);

			spriteBatch = ScreenManager.SpriteBatch;
			//Draw super cool effects!
			spriteBatch.Begin();
			if (ShowHud)
			{
				//Draw stuff above world and below hud (like player name tags!)
				World.DrawPlayerNames(spriteBatch);
				// Draws the HUD texture composed above, with the current post-process alpha.
				HudEffectRenderer.Instance.DrawHudSphere(secondPass, doNoisePostProcess, GetPostProcessTransitionAlpha(gameTime), gameTime);
				hudScreen.DrawDirectToScreen(spriteBatch, gameTime, hasLostFocus);
			}
			spriteBatch.End();

			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied); //Resets spriteBatch settings
			World.AwardManager.Draw(spriteBatch, gameTime);
			spriteBatch.End();

			// Fades toward black using Lerp(1-TransitionAlpha, 1, _postProcessTransitionAlpha/2).
			// When fully transitioned in and covered, this gives Lerp(0, 1, 0.5)=0.5.
			if (TransitionPosition > 0 || _postProcessTransitionAlpha > 0)
			{
				float alpha = MathHelper.Lerp(1.0f - TransitionAlpha, 1.0f, _postProcessTransitionAlpha / 2);
				ScreenManager.FadeBackBufferToBlack(alpha);
			}

			//Don't do final post process if it's not needed
			if (!doWigglePostProcess && !doNoisePostProcess)
			{
				// With no post-process, the frame is already on the back buffer. The looping
				// wiggle sound is stopped here.
				AudioManager.StopSound(SoundType.UnderWaterWiggle, true);
				return;
			}
			//Rendering stuff to screen
			ScreenManager.Game.GraphicsDevice.SetRenderTarget(null);
			ScreenManager.Game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1, 0);
			firstPass = firstPassRT;
			// Noise takes priority when both flags are set. The wiggle sound plays only with the
			// wiggle technique.
			if (doNoisePostProcess)
			{
				effect.CurrentTechnique = effect.Techniques["PostProcessNoise"];
			}
			else
			{
				if (AudioManager.PlaySounds)
					AudioManager.PlayCue(SoundType.UnderWaterWiggle, null, false);
				effect.CurrentTechnique = effect.Techniques["PostProcessWiggle"];
			}
			effect.Parameters["fNoiseAmount"].SetValue(World.noiseAmount);
			effect.Parameters["fTimer"].SetValue((float)gameTime.TotalGameTime.TotalSeconds);
			effect.Parameters["iSeed"].SetValue(124);


			//Draw firstPass texture to screen after effect has been applied.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, effect);
			// Stretches the whole firstPassRT over the presentation bounds through the selected
			// technique.
			spriteBatch.Draw(firstPass, ScreenManager.Game.GraphicsDevice.PresentationParameters.Bounds, Color.White);
			spriteBatch.End();
		}

		/// <summary>
		/// Draws one marker per PlayerBase avatar at its X/Z offset from pos, at one pixel per
		/// world unit. PlayerOne is lime green and others are aquamarine. For example, an avatar at
		/// (110, y, 95) with pos at (100, y, 100) is drawn at Center+(10,-5).
		/// </summary>
		public void DrawMiniMapPlayers( SpriteBatch sb, Vector2 Center, Texture2D tex, Vector3 pos )
		{
			WorldAvatarList.WorldAvatars.CopyList(_snapShot);

			for( int i = 0; i < _snapShot.Length; ++i )
			{
				// Avatars that are not PlayerBase become null and are skipped.
				PlayerBase player = _snapShot.UnsafeAccess(i) as PlayerBase;
				
				// No markers are drawn while GameWorld.GAMEWORLD is null.
				if( player!= null && GameWorld.GAMEWORLD != null )
				{
					
					Vector3 pp = player.Position-pos;

					if (player == Player.PlayerOne)
					#region player
					{
						sb.Draw(
						tex,
						Center + new Vector2(pp.X, pp.Z),
						null,
						Color.LimeGreen,
						0,
						new Vector2(tex.Width / 2f, tex.Height / 2f),
						1,
						SpriteEffects.None,
						0);
					}
					#endregion player
					else
					#region hostiles
					{
						sb.Draw(
						tex,
						Center + new Vector2(pp.X, pp.Z),
						null,
						Color.MediumAquamarine,
						0,
						new Vector2(tex.Width / 2f, tex.Height / 2f),
						1,
						SpriteEffects.None,
						0);
					}
					#endregion hostiles
				}
			}
		}
	}
}
