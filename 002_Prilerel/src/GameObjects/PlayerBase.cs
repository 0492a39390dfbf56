/*
 * Shared base for player objects in a networked game. It holds the player's camera, animated
 * model, gamer link and observer mode, and turns player state into network messages through
 * subclass Write and Read. NetworkUpdate shifts the last received position, look vector and time
 * into the Last fields and stores the new ones, and UpdateAvatarPosition interpolates between the
 * two each frame to smooth remote movement. Avatar data is fetched asynchronously from the gamer,
 * and the callback builds the renderer and a standing animation when the description is valid.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Primitive.Animated;
using Prilerel.Primitive.Models;

#endregion

namespace Prilerel.GameObjects
{
    public abstract class PlayerBase : WorldAvatar
    {
        public int isDev = -1;
        public double LastPositionUpdateTime = 0;
        protected static readonly Vector2 Offscreen = new Vector2(-1000, -1000);

        /// <summary>
        /// The Last and Next pairs hold the two most recent network samples; their times are
        /// compared with the local TotalGameTime in milliseconds.
        /// </summary>
        public Vector3 LastPosition = Vector3.Zero;
        public Vector3 LastLookVector = Vector3.Zero;
        public Vector3 NextPosition = Vector3.Zero;
        public Vector3 NextLookVector = Vector3.Zero;
        /// <summary>
        /// Starting at 1 against Last's 0 gives an interval of 1 before any update arrives.
        /// </summary>
        public double NextPositionUpdateTime = 1;
        /// <summary>
        /// Starts at Offscreen, (-1000, -1000), which lies outside any visible viewport.
        /// </summary>
        public Vector2 screenPosition = Offscreen;
        public Color ScreenNameColor = Color.White;

        private String _stringTag;

        #region Network Stuff here
        private int _UniqueId;

        public AnimationStateTransition _modelState;

        public AvatarDescription avatarDescription;
        public AvatarRenderer avatarRenderer;
        public AvatarAnimation avatarAnimation;

        #endregion

        protected ObserverMode _observerMode;

        private int _itemId;
        private Camera _camera;

        protected PlayerBase()
        {
            ObservationMode = ObserverMode.Off;
        }

        #region public properties

        public bool IsLocalPlayer
        {
            // Decided by the network handler alone, not by this player's Gamer, so every player
            // counts as local in a non-network game or on the host.
            get { return !PrilerelNetworkHandler.NetworkHandler.IsNetworkGame || PrilerelNetworkHandler.NetworkHandler.IsHost; }
        }

        public override Vector3 LookVector
        {
            get { return Camera.LookVector; }
            // The setter is ignored; the direction always comes from Camera, which must be set
            // before this is read.
            set { }
        }

        public override bool IsOnGround()
        {
            return true;
        }

        public int ItemId
        {
            get { return _itemId; }
            set { _itemId = value; }
        }

        public override bool CacheLocationInWorld
        {
            get { return false; }
        }

        public override String StringTag
        {
            get
            {
                // Built from GamerTag on the first read and kept afterwards. Because GamerTag is
                // "Unavailable" while Gamer is null, the cached text depends on whether Gamer was
                // set by that first read.
                if (_stringTag == null || _stringTag == "")
                {
                    _stringTag = Prilerel.Helpers.StringCleaner.GetCleanString(GamerTag, Screens.GameFonts.MediumFont);
                }

                return _stringTag;
            }
        }

        public Camera Camera
        {
            get { return _camera; }
            protected set { _camera = value; }
        }

        public string GamerTag
        {
            get
            {
                if (Gamer == null)
                    return "Unavailable";
                else
                    return Gamer.Gamertag;
            }
        }

        #endregion

        #region Network Stuff here
        public override int UniqueId
        {
            get
            {
                // While a gamer is attached its id is returned, and the setter only changes the
                // fallback used when Gamer is null.
                if (Gamer == null)
                    return _UniqueId;
                else
                    return Gamer.UniqueID;
            }
            set { _UniqueId = value; }
        }
        private PrilerelNetworkGamer _gamer;

        public override PrilerelNetworkGamer Gamer
        {
            get { return _gamer; }
            set { _gamer = value; }
        }

        private AnimatedModel _animatedModel;
        public AnimatedModel PlayerModel
        {
            get { return _animatedModel; }
            protected set { _animatedModel = value; }
        }
        private bool _networkLoaded = false;
        public bool IsNetworkLoaded
        {
            get { return _networkLoaded; }
            set { _networkLoaded = value; }
        }

        public bool IsObserver { get { return this.ObservationMode == ObserverMode.On; } }

        public ObserverMode ObservationMode
        {
            get { return _observerMode; }
            set
            {
                _observerMode = value;
                // Every assignment is logged, including the Off value set in the constructor.
                global::Prilerel.Logger.Log(string.Format("ObserverMode set to {0}", value));
            }
        }

        protected abstract void Write(DynamicCustomBinaryBuffer buffer);

        protected abstract void Read(DynamicCustomBinaryBuffer buffer);

        /// <summary>
        /// This is for sending a player data.
        /// </summary>
        /// <param name="code">The message type you want this to be</param>
        /// <returns></returns>
        public NetworkMessage PackMessage(NetCode code)
        {
            // Subclass Write fills a buffer built on a 2000-byte array, and the message carries
            // that buffer with the caller's code.
            var mw = new DynamicCustomBinaryBuffer(new byte[2000]);
            Write(mw);
            var message = new NetworkMessage();
            message.Code = code;
            message.Buffer = mw;
            return message;
        }

        public void LoadGameAvatar(NetworkGamer gamer)
        {
            Console.WriteLine("Loading Avatar Begin " + gamer.DisplayName);
            try
            {
                // Read here binds to the private IAsyncResult overload, the only one that matches
                // the callback. The result arrives later, so the avatar fields keep their earlier
                // values until the callback runs, and exceptions thrown while starting the request
                // are logged.
                AvatarDescription.BeginGetFromGamer((Gamer)gamer, Read, null);  
            }
            catch (Exception e)
            {
                global::Prilerel.Logger.Log(e);
            }
        }

        private void Read(IAsyncResult iasyncResult)
        {
            Console.WriteLine("Loading Avatar Result");
            try
            {
                // The description is stored even when it is invalid, but the renderer and
                // animation are replaced only when it is valid.
                avatarDescription = AvatarDescription.EndGetFromGamer(iasyncResult);
                if (avatarDescription.IsValid)
                {
                    avatarRenderer = new AvatarRenderer(avatarDescription);
                    avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand0);
                }
            }
            catch (Exception e)
            {
                global::Prilerel.Logger.Log(e);
            }
        }

        public void UnpackMessage(DynamicCustomBinaryBuffer buffer)
        {
            // Hands the buffer to the subclass's Read, the counterpart of the Write used by
            // PackMessage.
            Read(buffer);
        }
        #endregion

        #region virtual methods to override

        /// <summary>
        /// Only drives the model's transition helper, and does nothing when either the model or its
        /// helper is null.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            //see if we can transition to a new state setup
            if (PlayerModel != null && PlayerModel.AnimationTransitionHelper != null)
                PlayerModel.AnimationTransitionHelper.EvaluateState(this, gameTime);
        }

        public NetworkMessage PackUpdateMessage()
        {
            // The message is flagged for broadcast and stamped with this player's Gamer as sender.
            var code = PlayerUpdateMessage.PackMessage(this);
            code.Broadcast = true;
            code.Gamer_From = Gamer;
            return code;
        }

        public void NetworkUpdate(PlayerUpdateMessage updateMessage)
        {
            // The previous target becomes the start of the next interpolation, so movement always
            // runs from the prior sample toward the new one.
            LastPosition = NextPosition;
            LastPositionUpdateTime = NextPositionUpdateTime;
            LastLookVector = NextLookVector;

            NextPosition = updateMessage.Position;
            NextPositionUpdateTime = updateMessage.ElaspedGameTime;
            NextLookVector = updateMessage.LookVector;

            // The down code is cast to byte and used as an index into the direction table.
            PersonalDown = Helpers.DirectionCodeDecoder.Direction_Vector3[(byte)updateMessage.Down];
            IsNetworkLoaded = true;
        }

        public void UpdateAvatarPosition(GameTime gameTime)
        {
            // The position stays unchanged until a non-zero target arrives, and a target exactly
            // at the origin is skipped as well.
            if (NextPosition == default(Vector3))
                return;

            double totalTime = NextPositionUpdateTime - LastPositionUpdateTime;
            // Elapsed time is counted from the newest sample's timestamp, not from the previous
            // one.
            double time = gameTime.TotalGameTime.TotalMilliseconds - NextPositionUpdateTime;

            // t = time / (totalTime + 1), clamped to [0, 1], where the +1 keeps a zero interval
            // from dividing by zero. With Last 1000, Next 1100 and now 1150, totalTime is 100 and
            // time is 50, so t = 50/101 ≈ 0.495. Camera must be set, since the look vector is
            // written too.
            Position = Vector3.Lerp(LastPosition, NextPosition, MathHelper.Clamp((float)(time / (totalTime + 1)), 0f, 1f));
            Camera.LookVector = Vector3.Lerp(LastLookVector, NextLookVector, MathHelper.Clamp((float)(time / (totalTime + 1)), 0f, 1f));
        }

        /// <summary>
        /// This is for drawing just the multiplayer PlayerCharacters.
        /// </summary>
        /// <param name="ignore"></param>
        /// <param name="ignore2"></param>
        /// <param name="ingore4"></param>
        public virtual void DrawPlayer(Prilerel.Camera camera, GameTime gameTime, float ignore, Vector3 ignore2, Vector4 ingore4) { }

        #endregion

        #region ActionMethods

        /// <summary>
        /// Perform the observation toggle duty, and return a result that can be used in the calling place for UI manipulation
        /// If the value returned is None, then no more operation is required.
        /// </summary>
        public ObserverMode ToggleObserver()
        {
            // The current mode is read as its underlying byte value before anything changes.
            int mode = (byte)this.ObservationMode;

            // Gamer must be set. The host only flips between On and Off and returns None, so the
            // caller has nothing more to do.
            if (this.Gamer.IsHost)
            {
                this.ObservationMode = this.ObservationMode == ObserverMode.On ? ObserverMode.Off : ObserverMode.On;
                return ObserverMode.None;
            }
            // Other players step through byte values 0 to 3, wrapping from 3 back to 0, and the
            // new mode is returned for the UI.
            if (++mode > 3)
                mode = 0;
            this.ObservationMode = (ObserverMode)(byte)mode;
            return this.ObservationMode;
        }

        #endregion

        #region Query methods
        /// <summary>
        /// Test if a ray intersects a model based at a specific place
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="rayLength"></param>
        /// <param name="hitPoint"></param>
        /// <param name="hitNormal"></param>
        /// <returns></returns>
        public virtual bool Intersect(Ray ray, float rayLength, ref Vector3 hitPoint, ref Vector3 hitNormal, bool exact)
        {
            // The offset is 1.5 units along PersonalDown, which moves the tested model toward the
            // player's down direction.
            Vector3 right = this.PersonalDown * 1.5f;
            Matrix orientation = Helpers.DirectionCodeDecoder.GetRenderRotMatrix(Camera.LookVector, PersonalDown);

            // XNA multiplies row vectors on the left, so the model is scaled, then rotated, then
            // moved to the offset position.
            Matrix viewGlobe = Matrix.CreateScale(PlayerModel.ScaleNorm) *
                               orientation *
                               Matrix.CreateTranslation(Position + right);
            // PlayerModel and Camera must both be set, and the hit point and normal come back
            // through the ref arguments.
            return PlayerModel.Intersect(ray, viewGlobe, rayLength, ref hitPoint, ref hitNormal, exact);
        }
        #endregion   
    }
}
