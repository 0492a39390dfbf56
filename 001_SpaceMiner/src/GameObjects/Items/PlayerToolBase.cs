/*
 * Provides the shared base for hand-held player tools. It holds a tool's model and placement
 * (scale, offset, rotation and tip offset), turns them into a cached model transform, and renders
 * the model in front of the player's camera. SetModel must run first, because Draw returns early
 * without a model and because SetModel builds the transform that Draw and Net_GetToolTip multiply
 * through the player's heading, offset and look rotation. Draw also adds a walking bob and a jump
 * offset, and it records the tool tip's world position each frame. Subclasses supply firing,
 * updating and extra drawing through virtual hooks, while InteractsWith decides which targets the
 * tool can act on.
 */
using System;
using System.Xml.Linq;
using SpaceMiner.Screens.Hud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel.GameObjects;
using ZalbeTo;
using Prilerel;
using Prilerel.Helpers;
using Prilerel.Primitive;
using PlayerIndex = Microsoft.Xna.Framework.PlayerIndex;

namespace SpaceMiner.GameObjects.Items
{
	public abstract class PlayerToolBase : Gear
	{
        private const string BotText = "Bot";

        /// <summary>
        /// Prevent side to side sway
        /// </summary>
        public bool PreventSway { get; set; }
        
        /// <summary>
        /// _gunTransform is the scale-then-rotate matrix built by SetGunTransform, and
        /// _originalGunTransform is a copy taken at the same moment. Neither includes ToolOffset or
        /// TipOffset, which are applied at draw time.
        /// </summary>
        protected Matrix _gunTransform, _originalGunTransform;
        
        /// <summary>
        /// Player position at the last frame that advanced the walking sway. A difference from the
        /// current position means the player has moved.
        /// </summary>
        private Vector3 _lastPosition;
        /// <summary>
        /// Milliseconds of on-ground movement, used as the phase of the sine bob.
        /// </summary>
        private int _swayTime;
        /// <summary>
        /// Current bob amount. It keeps its last value while the player stands still.
        /// </summary>
        private float _swayStrength;
        /// <summary>
        /// Vertical offset driven by airborne vertical velocity. It eases back toward zero once the
        /// player stops moving vertically.
        /// </summary>
        private float _jumpSway;
		
        protected Vector3i? CurrentTargetVoxel
        {
            get;
            set;
        }

        protected VoxelType CurrentVoxType
        {
            get;
            set;
        }

        protected BaseModel ToolModel
        {
            get;
            private set;
        }

        protected Vector3 ToolScale
        {
            get;
            private set;
        }

        protected Vector3 ToolOffset
        {
            get;
            private set;
        }

        protected Vector3 TipOffset
        {
            get;
            private set;
        }

        protected Vector3 ToolRotation
        {
            get;
            private set;
        }

        protected bool IsReadied
        {
            get;
            private set;
        }

        protected Vector3 ToolTip
        {
            get;
            set;
        }

        /// <summary>
        /// Passed through to the model's Render call on every draw.
        /// </summary>
        public virtual int Level
        {
            get;
            protected set;
        }

        public bool ContinuousFire
        {
            get;
            set;
        }

        private string mCrosshairs;

        public string Crosshairs
        {
            get { return mCrosshairs; }
            protected set
            {
                mCrosshairs = value;
            }
        }

        protected Vector3 DefaultRotation
        {
            get;
            private set;
        }
	
		protected PlayerToolBase(string name, GearType gearType)
			: base(name,gearType)
        {
            HotbarItem = false;
            // 0.17453292 radians is 10 degrees. It is applied about X and Y by the short SetModel
            // overload.
            DefaultRotation = new Vector3(0.17453292f, 0.17453292f, 0f);
        }

        protected void SetModel(BaseModel toolModel, Vector3 toolScale, Vector3 toolOffset)
        {
            // This overload uses no tip offset and the default rotation.
            SetModel(toolModel, toolScale, toolOffset, Vector3.Zero, DefaultRotation);
        }

        protected void SetModel(BaseModel toolModel, Vector3 toolScale, Vector3 toolOffset, Vector3 tipOffset, Vector3 rotation)
        {
            ToolModel = toolModel;
            ToolScale = toolScale;
            ToolOffset = toolOffset;
            TipOffset = tipOffset;
            ToolRotation = rotation;
            // The cached transform depends on scale and rotation, so it must be rebuilt whenever
            // those change. Reading ToolModel.ScaleNorm here also means the model must not be
            // null.
            SetGunTransform();
        }
		
		protected virtual void Ready(bool ready)
		{
			IsReadied = ready;
		}


        public virtual void Update(GameTime gameTime)
        {
        }
	    
	    private void HandleOffsetKeyPresses()
		{
		    PlayerIndex playerIndex = GlobalHelpers.ControllingPlayer ?? PlayerIndex.One;
			InputState input = InputState.Instance;
			if (input == null) return;
			if (input.IsKeyDown(Keys.RightShift,playerIndex))
			{
				if (input.IsKeyDown(Keys.Right,playerIndex))
				{
					TipOffset += new Vector3(0.005f , 0f, 0f) / ToolModel.ScaleNorm;
				}
				else if (input.IsKeyDown(Keys.Left,playerIndex))
				{
					TipOffset += new Vector3(-0.005f, 0f, 0f) / ToolModel.ScaleNorm;
				}
				else if(input.IsKeyDown(Keys.Up,playerIndex))
				{
					TipOffset += new Vector3(0f, 0.005f, 0f) / ToolModel.ScaleNorm;
				}
				else if(input.IsKeyDown(Keys.Down,playerIndex))
				{
					TipOffset += new Vector3(0f, -0.005f, 0f) / ToolModel.ScaleNorm;
				}
				else if (input.IsKeyDown(Keys.Add,playerIndex))
				{
					TipOffset += new Vector3(0f, 0f, 0.005f) / ToolModel.ScaleNorm;
				}
				else if (input.IsKeyDown(Keys.Subtract,playerIndex))
				{
					TipOffset += new Vector3(0f, 0f, -0.005f) / ToolModel.ScaleNorm;
				}
				SetGunTransform();
				
				Console.WriteLine("TipOffset X:{0:0.000} Y:{1:0.000} Z:{2:0.000}",TipOffset.X,TipOffset.Y,TipOffset.Z);
			}
			else if (input.IsKeyDown(Keys.RightAlt,playerIndex))
			{
				if (input.IsKeyDown(Keys.Right,playerIndex))
				{
					ToolScale += new Vector3(0.005f, 0.005f, 0.005f);

				}
				else if (input.IsKeyDown(Keys.Left,playerIndex))
				{
					ToolScale += new Vector3(-0.005f, -0.005f, -0.005f);

				}
				SetGunTransform();

				Console.WriteLine("ToolScale X:{0:0.000} Y:{1:0.000} Z:{2:0.000}", ToolScale.X, ToolScale.Y, ToolScale.Z);
			}
			else if (input.IsKeyDown(Keys.RightControl,playerIndex))
			{
				if (input.IsKeyDown(Keys.Right,playerIndex))
				{
					ToolOffset += new Vector3(0.005f , 0f , 0f);
				}
					else if (input.IsKeyDown(Keys.Left,playerIndex))
				{
					ToolOffset += new Vector3(-0.005f , 0f , 0f);
				}
				else if(input.IsKeyDown(Keys.Up,playerIndex))
				{
					ToolOffset += new Vector3(0f, 0.005f , 0f);
				}
				else if(input.IsKeyDown(Keys.Down,playerIndex))
				{
					ToolOffset += new Vector3(0f,  -0.005f, 0f);
				}
				else if (input.IsKeyDown(Keys.Add,playerIndex))
				{
					ToolOffset += new Vector3(0f, 0f, 0.005f);
				}
				else if (input.IsKeyDown(Keys.Subtract,playerIndex))
				{
					ToolOffset += new Vector3(0f, 0f, -0.005f);
				}
				SetGunTransform();
				
				Console.WriteLine("Tool Offset X:{0:0.000} Y:{1:0.000} Z:{2:0.000}",ToolOffset.X,ToolOffset.Y,ToolOffset.Z);
			}
			else if (input.IsKeyDown(Keys.LeftAlt,playerIndex))
			{
				if (input.IsKeyDown(Keys.Right,playerIndex))
				{
					ToolRotation += new Vector3(0.005f , 0f , 0f);
				}
				else if (input.IsKeyDown(Keys.Left,playerIndex))
				{
					ToolRotation += new Vector3(-0.005f , 0f , 0f);
				}
				else if(input.IsKeyDown(Keys.Up,playerIndex))
				{
					ToolRotation += new Vector3(0f, 0.005f , 0f);
				}
				else if(input.IsKeyDown(Keys.Down,playerIndex))
				{
					ToolRotation += new Vector3(0f,  -0.005f, 0f);
				}
				else if (input.IsKeyDown(Keys.Add,playerIndex))
				{
					ToolRotation += new Vector3(0f, 0f, 0.005f);
				}
				else if (input.IsKeyDown(Keys.Subtract,playerIndex))
				{
					ToolRotation += new Vector3(0f ,0f, -0.005f);
				}
				SetGunTransform();
				
				Console.WriteLine("ToolRotation X:{0:0.000} Y:{1:0.000} Z:{2:0.000}",ToolRotation.X,ToolRotation.Y,ToolRotation.Z);
			}

			

			
		}
		protected void SetGunTransform()
		{
			// Scale is applied first, then rotations about X, Y and Z in that order, since XNA
			// matrices compose left to right for row vectors. The model's ScaleNorm multiplies the
			// per-axis ToolScale.
			_gunTransform = Matrix.CreateScale(ToolModel.ScaleNorm * ToolScale) *
							Matrix.CreateRotationX(ToolRotation.X) *
							Matrix.CreateRotationY(ToolRotation.Y) *
							Matrix.CreateRotationZ(ToolRotation.Z);


			_originalGunTransform = _gunTransform;
		}

	    /// <summary>
	    /// This is for networking purposes
	    /// </summary>
	    public Vector3 Net_GetToolTip(Player player)
	    {
	        Camera camera = player.Camera;

            // Positive X offsets to the player's right. Y is negated along PlayerDown, so positive
            // Y moves the tool up. Z is negated along PlayerForward, so positive Z pulls the tool
            // back toward the player.
            float z = -ToolOffset.Z;
	        float x = ToolOffset.X;
	        float y = -ToolOffset.Y;

	        var position = camera.PlayerRight*x + camera.PlayerDown*y + camera.PlayerForward*z;

	        // Points the model along the player's forward direction, with up opposite PlayerDown.
	        Matrix playerHeadingRotation = Matrix.CreateWorld(Vector3.Zero, camera.PlayerForward, Vector3.Negate(camera.PlayerDown));

	        // Unlike Draw, which uses the camera quaternion and camera position, this rebuilds the
	        // look rotation from LookVector and the avatar's PersonalDown. The result is then
	        // placed at the avatar's Position.
	        Matrix lookRot = DirectionCodeDecoder.GetRenderRotMatrix(camera.LookVector, ((WorldAvatar)player).PersonalDown);

	        Matrix atTransform = (_gunTransform * playerHeadingRotation * Matrix.CreateTranslation(position)) * lookRot;

	        // In model space the tip sits half the tool's Z scale along -Z, shifted by TipOffset.
	        // The full transform then carries it into world space.
	        var output = Vector3.Transform(new Vector3(0, 0, -ToolScale.Z * 0.5f) + TipOffset, atTransform) + ((WorldAvatar)player).Position;
	        return output;
	    }

	    public virtual void Draw(Player player, GameTime gameTime, float brightness)
		{
			var iTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

			Camera camera = player.Camera;

		    BaseModel toolModel = ToolModel;
			// Until SetModel supplies a model, nothing is drawn and ToolTip keeps its previous
			// value.
			if (toolModel == null) return;

            if (!PreventSway)
            {
                float time = 0;
                // Sway only advances in frames where the player has moved since the last recorded
                // position.
                if (_lastPosition != player.Position)
                {
                    if (player.IsOnGround())
                    {
                        _swayTime += gameTime.ElapsedGameTime.Milliseconds;
                        _lastPosition = player.Position;
                        // One full sine cycle takes 1000 ms of movement. At 250 ms rad is π/2 and
                        // the strength peaks at 0.005; at 500 ms it returns to 0.
                        double rad = (_swayTime / (500f)) * Math.PI;
                        _swayStrength = (float)Math.Sin(rad) * 0.005f;
                    }
                    else
                    {
                        // While airborne the target offset is proportional to vertical velocity,
                        // so a velocity of 2 gives 0.01. _lastPosition is not updated in the air,
                        // so every airborne frame after moving lands here again.
                        time = player.PlayerController.Velocity.Y * 0.005f;
                    }
                }
                // Each frame moves the jump offset 30% of the way to its target. With a target of
                // 0, an offset of 0.01 becomes 0.007, then 0.0049, and it snaps to zero once below
                // 0.0001.
                if (_jumpSway != 0 || time != 0)
                {
                    _jumpSway = MathHelper.Lerp(_jumpSway, time,0.3f);
                    if (Math.Abs(_jumpSway - 0) < 0.0001)
                        _jumpSway = 0;
                }
                
            }
		    float z = -ToolOffset.Z;
            // The bob shifts the tool left by half the strength and moves it along PlayerDown by
            // the full strength plus the jump offset.
            float x = ToolOffset.X - (_swayStrength / 2);
            float y = -ToolOffset.Y + (_swayStrength) + _jumpSway;

            var position = (camera.PlayerRight * x) + (camera.PlayerDown * y) + (camera.PlayerForward * z);
			
			Matrix playerHeadingRotation = Matrix.CreateWorld(Vector3.Zero, camera.PlayerForward, Vector3.Negate(camera.PlayerDown));

            Quaternion rot = camera.cameraRotation ;
            rot.Normalize();

		    // The order is model transform, then heading, then offset translation, then camera
		    // rotation. This expresses the offset in the camera-rotated frame.
		    Matrix atTransform = _gunTransform * playerHeadingRotation * Matrix.CreateTranslation(position) * Matrix.CreateFromQuaternion(rot);
		    
            // Set before DrawExtra, so subclass drawing sees this frame's tip rather than the
            // previous one.
            ToolTip = Vector3.Transform(new Vector3(0, 0, -ToolScale.Z * 0.5f) + TipOffset, atTransform) + camera.position;

		    DrawExtra(player, gameTime);
		    GameWorld.Clear();
		    var focusDir = Vector3.Transform(new Vector3(0.0f, 0.1f, 0.0f), camera.cameraRotation);
	        // The model's light direction is the look vector tilted slightly toward the player's
	        // personal down.
	        var lights = Vector3.Normalize(camera.LookVector + player.PlayerController.PersonalDown * 0.2F);

	        float tint;
		    var lightColor = player.GetLightColor(out tint);
		    toolModel.Render(camera.viewMatrix, camera.projectionMatrix, atTransform, GameWorld.LightDir, GameWorld.DayLightLevel(), Level, gameTime, lights, focusDir, lightColor, tint, 0.6f, false, brightness, new Vector4(0));
	        
		}

        protected virtual void DrawExtra(Player player, GameTime gameTime)
        {
        }

        public virtual void Net_Fire(Player player, Vector3 endPoint, float dt)
        {

        }

        public virtual float GetToolJitter()
	    {
	        return 0;
	    }

        public virtual void Update(Crosshairs crossHairs, GameTime gameTime)
        {
        }

        #region Crosshairs, Reticle, etc

        public virtual Color GetReticleColor()
        {
            return GlobalHelpers.HudBlueColor;
        }
	    #endregion Crosshairs, Reticle, etc



        public virtual bool InteractsWith(IInteractive interactive, out string text, out Color color, out bool xInteractive)
        {
            text = null;
            color = Color.Green;
            xInteractive = true;
            try
            {
                // A target bound to an owner is refused unless its UniqueId matches the avatar
                // that owns this tool.
                var ownerInteractive = interactive as IOwnerInteractive;
                if (ownerInteractive != null)
                {
                    if (ownerInteractive.UniqueId != ((WorldAvatar)Owner).UniqueId)
                        return false;
                }

                // Voxel-type items and bots are accepted, and only bots get a label. Every other
                // target returns false.
                var voxTypeItem = interactive as VoxelTypeItem;
                if (voxTypeItem != null)
                    return true;
                var bot = interactive as Bot;
                if (bot != null)
                {
                    text = BotText;
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Any exception, for example when Owner is null or not a WorldAvatar, yields false
                // with no text and with xInteractive cleared.
                text = null;
                xInteractive = false;
                return false;
            }
            
        }

	    /// <summary>
	    /// This constructor leaves the model and type unset, and it leaves DefaultRotation at
	    /// Vector3.Zero.
	    /// </summary>
	    protected PlayerToolBase()
	    {
		    HotbarItem = false;
	    }
    }
}
