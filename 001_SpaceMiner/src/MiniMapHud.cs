/*
 * Draws a rotating circular minimap for the first local player as a HUD item. Update runs first:
 * once per game second it refreshes dropped-item positions, then derives the zoom from the
 * player's controller, recentres an overhead orthographic camera and, at zoom 1 or below, gathers
 * nearby terrain chunks into _visibleChunks. DrawToRenderTargets uses that camera and list to
 * paint terrain or a back plate, then dots and a spawn arrow, into a 224x224 offscreen target, and
 * empties the list again. Draw then maps that target onto a quad in screen space, turned against
 * the player's yaw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using SpaceMiner;
using SpaceMiner.GameObjects;
using SpaceMiner.IO;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using static Prilerel.PrilerelResources;

internal class MiniMapHud : HudItem
{
	private const int MapWidth = 224;

	private const int MapHeight = 224;

	private CameraOrthoGraphic _mapCamera;

	private CameraOrthoGraphic _screenCamera;

	private RenderTarget2D _mapTarget;

	private readonly GameplayScreen _screen;

	/// <summary>
	/// Number of valid entries at the front of _droppedItemPositions, as filled in by
	/// GetDroppedItemLocations.
	/// </summary>
	private int _droppedItemCount;

	/// <summary>
	/// Fractional part of total game seconds, in the range 0 to 1. Update uses it to detect a new
	/// whole second, and DrawToRenderTargets uses it to pulse the spawn dot.
	/// </summary>
	private float _secondFraction;

	private float _zoom;

	public readonly Vector4 PlayerDotColor = new Vector4(0f, 1f, 0f, 1f);

	public readonly Vector4 BotDotColor = new Vector4(0.25f, 0.5f, 1f, 1f);

	public readonly Vector4 HostileDotColor = Color.Red.ToVector4();

	public readonly Vector4 SpawnDotColor = new Vector4(1f, 1f, 1f, 1f);

	public readonly Vector4 ItemDotColor = Color.Orange.ToVector4();

	public readonly Vector4 AlertDotColor = Color.Red.ToVector4();

	public readonly Vector4 TealTint = new Vector4(0f, 0.75f, 0.5f, 0f);

	private Prilerel.Primitive.RenderList _visibleChunks = new Prilerel.Primitive.RenderList();

	/// <summary>
	/// Starts with 10 slots and is passed by ref, so GetDroppedItemLocations can replace the array.
	/// </summary>
	private Vector3[] _droppedItemPositions = new Vector3[10];

	protected Frustrum _frustrum = new Frustrum();

	public MiniMapHud(GameplayScreen screen)
	{
		_screen = screen;
		OffWhenFocusLost = true;
		Zoom = 1f;
		RenderDirectlyToScreen = true;
	}

	public float Zoom
	{
		get
		{
			return _zoom;
		}
		set
		{
			_zoom = value;
		}
	}

	public override void LoadContent(ContentManager contentManager, SpriteFont font)
	{
		CreateRenderTargets();
	}

	public void CreateRenderTargets()
	{
		// The 224x224 size matches MapWidth and MapHeight. The depth buffer is used by the chunk
		// pass, which runs before depth testing is switched off for the dots.
		_mapTarget = new RenderTarget2D(GameManager.Game.GraphicsDevice, 224, 224, false, SurfaceFormat.Color, DepthFormat.Depth24);

		_mapCamera = new CameraOrthoGraphic();
		_screenCamera = new CameraOrthoGraphic();
	}

	public override void Update(GameTime gameTime)
	{
		Player playerOne = Player.PlayerOne;
		if (playerOne == null)
		{
			return;
		}
		float previousFraction = _secondFraction;
		// Keeps only the fractional part of the total seconds, e.g. 12.37 s gives 0.37.
		_secondFraction = (float)(gameTime.TotalGameTime.TotalSeconds - (int)gameTime.TotalGameTime.TotalSeconds);
		// The fraction drops only when a new whole second starts (e.g. 0.95 then 0.02), so
		// dropped-item locations are refetched about once per second, not every frame.
		if (_secondFraction < previousFraction)
		{
			_screen.World.WorldItems.GetDroppedItemLocations(ref _droppedItemPositions, ref _droppedItemCount);
		}
		Zoom = playerOne.PlayerController.MiniMapZoom * 0.5f;
		// The view covers 224·Zoom world units on each side, so a larger Zoom shows more of the
		// world.
		_mapCamera.InitializeOrthographic(Vector3.Up * 256f, Vector3.Forward, Vector3.Down, Vector3.Right, (int)(224f * Zoom), (int)(224f * Zoom));
		_mapCamera.position.Y = 256f;
		// Snaps the camera centre to a multiple of Zoom. With Zoom 0.5 and X = 10.3, X/Zoom is
		// 20.6, which truncates to 20, giving 10.0. The cast truncates toward zero, so negative
		// coordinates snap upward.
		_mapCamera.position.X = (int)(playerOne.Position.X / Zoom) * Zoom;
		_mapCamera.position.Z = (int)(playerOne.Position.Z / Zoom) * Zoom;
		// Terrain chunks are gathered only at Zoom 1 or below. Above that, DrawToRenderTargets
		// draws the back plate instead.
		if (Zoom <= 1f)
		{
			// At Zoom 1 the range is 134.4, so the squared limit is about 18063. At Zoom 0.5 it is
			// 67.2, about 4516.
			float rangeSquared = Zoom * 134.40001f;
			rangeSquared *= rangeSquared;
			Prilerel.Primitive.RenderList renderList = _screen.World._mRenderList;
			if (_visibleChunks._position != 0)
			{
				_visibleChunks.Clear();
			}
			for (int i = 0; i < renderList._position; i++)
			{
				Vector3 chunkPosition = renderList._renderList[i].Position;
				float dx = chunkPosition.X - _mapCamera.position.X;
				float dz = chunkPosition.Z - _mapCamera.position.Z;
				// Shifts each chunk position by 8 on X and Z before the distance test, so chunks
				// are measured from that offset point rather than from their stored position.
				dx += 8f;
				dz += 8f;
				float distanceSquared = dx * dx + dz * dz;
				if (distanceSquared <= rangeSquared)
				{
					_visibleChunks.Add(renderList._renderList[i]);
				}
			}
			// The sorted list is consumed and then cleared by DrawToRenderTargets.
			_visibleChunks.MiniMapSort();
		}
	}

	public override void DrawToRenderTargets(SpriteBatch spriteBatch, GameTime gameTime)
	{
		Player playerOne = Player.PlayerOne;
		if (playerOne == null)
		{
			return;
		}
		Matrix rotationScale = Matrix.Identity;
		Matrix world = Matrix.Identity;
		Matrix viewProjection = _mapCamera.viewMatrix * _mapCamera.projectionMatrix;
		GameManager.Game.GraphicsDevice.SetRenderTarget(_mapTarget);
		// Cleared to transparent, so anything left undrawn stays see-through when Draw composites
		// the map.
		GameManager.Game.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Transparent, 1f, 0);
		GameManager.Game.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

		if (Zoom <= 1f)
		{
			// Draws the chunks gathered in Update. The player's height is passed through to the
			// chunk renderer.
			EffectVoxMap.EffectsHelper.RenderVChunks_MiniMap(_mapCamera, _visibleChunks, 1f, 0.75f, playerOne.Position.Y);
		}
		else
		{
			MiniMapResource._minimapEffect.CurrentTechnique = MiniMapResource._minimapEffect.Techniques["Technique_MapDot"];
			MiniMapResource._minimapEffect.Texture = MiniMapResource._minimapBackPlate;
			rotationScale = Matrix.CreateRotationX(-MathHelper.ToRadians(90f)) * Matrix.CreateScale(127.68f * Zoom);
			MiniMapResource._minimapEffect.WorldViewProjection = rotationScale * viewProjection;
			MiniMapResource._minimapEffect.CurrentTechnique.Passes[0].Apply();
			RenderRect.Draw(GameManager.Game.GraphicsDevice);
		}

		GameManager.Game.GraphicsDevice.DepthStencilState = Microsoft.Xna.Framework.Graphics.DepthStencilState.None;

		MiniMapResource._minimapEffect.CurrentTechnique = MiniMapResource._minimapEffect.Techniques["Technique_MapDot"];
		MiniMapResource._minimapEffect.Texture = MiniMapResource._mapDot;
		Vector3 spawn = GlobalHelpers.SpawnPoint.asVector3();
		Vector3 offset = spawn - _mapCamera.position;
		offset.Y = 0f;
		// Squared cutoff for dots, measured on the XZ plane. Zoom 0.5 gives 64², which is 4096.
		float radiusSquared = 128f * 128f * (Zoom * Zoom);
		if (offset.LengthSquared() < radiusSquared)
		{
			// Pulses the spawn dot once per second: its scale grows from half to full size of
			// max(4, 4·Zoom) as _secondFraction goes from 0 to 1.
			rotationScale = Matrix.CreateRotationX(-MathHelper.ToRadians(90f)) * Matrix.CreateScale(((_secondFraction + 1f) / 2f) * Math.Max(4f, Zoom * 4f));
			MiniMapResource._minimapEffect.DotColor = SpawnDotColor;
			world = rotationScale * Matrix.CreateTranslation(spawn - _mapCamera.position);
			MiniMapResource._minimapEffect.WorldViewProjection = world * viewProjection;
			MiniMapResource._minimapEffect.CurrentTechnique.Passes[0].Apply();
			RenderRect.Draw(GameManager.Game.GraphicsDevice);
		}
		// Dropped-item dots and world-item markers are skipped when the simplified map option is
		// on.
		if (_droppedItemCount != 0 && !OptionsIO.Options.SimplifyMap)
		{
			MiniMapResource._minimapEffect.DotColor = ItemDotColor;
			rotationScale = Matrix.CreateRotationX(-MathHelper.ToRadians(90f)) * Matrix.CreateScale(Math.Max(4f, Zoom * 4f));
			for (int i = 0; i < _droppedItemCount; i++)
			{
				offset = _droppedItemPositions[i] - _mapCamera.position;
				offset.Y = 0f;
				if (offset.LengthSquared() < radiusSquared)
				{
					world = rotationScale * Matrix.CreateTranslation(offset);
					MiniMapResource._minimapEffect.WorldViewProjection = world * viewProjection;
					MiniMapResource._minimapEffect.CurrentTechnique.Passes[0].Apply();
					RenderRect.Draw(GameManager.Game.GraphicsDevice);
				}
			}
		}
		
		if (!OptionsIO.Options.SimplifyMap)
		{
			_screen.World.WorldItems.MiniMapRender(_mapCamera, Zoom);
		}
		MiniMapResource._minimapEffect.Texture = MiniMapResource._mapDot;
		MiniMapResource._minimapEffect.DotColor = PlayerDotColor;
		rotationScale = Matrix.CreateRotationX(-MathHelper.ToRadians(90f)) * Matrix.CreateScale(Math.Max(4f, Zoom * 4f));
		// Unlike the spawn and item checks, avatars are culled by full 3D distance to the player,
		// including height, not by XZ distance to the camera.
		for (int j = 0; j < _screen.World._avatarSnapshot.Length; j++)
		{
			WorldAvatar worldAvatar = _screen.World._avatarSnapshot.UnsafeAccess(j);
			if (Vector3.DistanceSquared(worldAvatar.Position, playerOne.Position) < radiusSquared)
			{
				// Bots switch the colour just for their own dot. The colour is set back to
				// PlayerDotColor after drawing, so the next avatar starts from the default.
				if (worldAvatar.Gamer != null && worldAvatar.Gamer.IsBot)
				{
					MiniMapResource._minimapEffect.DotColor = BotDotColor;
				}
				world = rotationScale * Matrix.CreateTranslation(worldAvatar.Position - _mapCamera.position);
				MiniMapResource._minimapEffect.WorldViewProjection = world * viewProjection;
				MiniMapResource._minimapEffect.CurrentTechnique.Passes[0].Apply();
				RenderRect.Draw(GameManager.Game.GraphicsDevice);
				if (worldAvatar.Gamer != null && worldAvatar.Gamer.IsBot)
				{
					MiniMapResource._minimapEffect.DotColor = PlayerDotColor;
				}
			}
		}
		Vector3 toSpawn = spawn - playerOne.Position;
		// Bearing from the player to the spawn point, used to point the edge arrow.
		float angle = (float)Math.Atan2(toSpawn.X, -toSpawn.Z) - 3.1415926535f;
		MiniMapResource._minimapEffect.Texture = MiniMapResource._mapEdgeArrow;
		MiniMapResource._minimapEffect.DotColor = GlobalHelpers.HudBlueColor.ToVector4();
		rotationScale = Matrix.CreateRotationX(-MathHelper.ToRadians(90f)) * Matrix.CreateRotationY(-angle + 3.14159274f) * Matrix.CreateScale(Zoom * 36f * 0.333f);
		toSpawn.Y = 0f;
		toSpawn.Normalize();
		// Places the arrow 94·Zoom units from the map centre in the direction of spawn, flattened
		// to the XZ plane.
		world = rotationScale * Matrix.CreateTranslation(toSpawn * Zoom * 94f);
		MiniMapResource._minimapEffect.WorldViewProjection = world * viewProjection;
		MiniMapResource._minimapEffect.CurrentTechnique.Passes[0].Apply();
		RenderRect.Draw(GameManager.Game.GraphicsDevice);
		// Unbinds the offscreen target and restores default depth testing before the screen pass.
		GameManager.Game.GraphicsDevice.SetRenderTarget(null);

		GameManager.Game.GraphicsDevice.DepthStencilState = Microsoft.Xna.Framework.Graphics.DepthStencilState.Default;

		// Empties the chunk list after use, so Update must refill it before the next call.
		_visibleChunks.Clear();
	}

	public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
	{
		Player playerOne = Player.PlayerOne;
		if (playerOne == null)
		{
			return;
		}
		BlendState blendState = GameManager.Game.GraphicsDevice.BlendState;
		GameManager.Game.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
		Vector3 screenOffset = new Vector3(-488f, -222f, -250f);
		// Rotating by the negative camera yaw turns the map with the player's view. It is then
		// scaled to 112 units and moved to a fixed point in the 1280x720 screen space set up
		// below.
		Matrix world = Matrix.CreateRotationZ(-playerOne.Camera.RightLeftRotation) * Matrix.CreateScale(112f, 112f, 112f) * Matrix.CreateTranslation(screenOffset);
		_screenCamera.InitializeOrthographic(Vector3.Zero, Vector3.Up, Vector3.Forward, Vector3.Right, 1280, 720);
		Matrix viewProjection = _screenCamera.viewMatrix * _screenCamera.projectionMatrix;
		// The disk technique is used for the terrain view at Zoom 1 or below. The back-plate view
		// uses the plain textured technique with alpha blending.
		if (Zoom <= 1f)
		{
			MiniMapResource._minimapEffect.CurrentTechnique = MiniMapResource._minimapEffect.Techniques["TechniqueTextured_Disk"];
		}
		else
		{
			MiniMapResource._minimapEffect.CurrentTechnique = MiniMapResource._minimapEffect.Techniques["TechniqueTextured"];
			GameManager.Game.GraphicsDevice.BlendState = BlendState.AlphaBlend;
		}
		MiniMapResource._minimapEffect.WorldViewProjection = world * viewProjection;
		MiniMapResource._minimapEffect.Texture = _mapTarget;
		MiniMapResource._minimapEffect.CurrentTechnique.Passes[0].Apply();
		RenderRect.Draw(GameManager.Game.GraphicsDevice);
		// Restores the blend state that was active before this method ran.
		GameManager.Game.GraphicsDevice.BlendState = blendState;
	}

	public void DisposeRenderTargets()
	{
		// _mapTarget is set to null afterward, so CreateRenderTargets can build it again.
		if (_mapTarget != null)
		{
			_mapTarget.Dispose();
		}
		_mapTarget = null;
	}
}
