using System;
using Microsoft.Xna.Framework;
using Prilerel.Audio;
using Prilerel.GameObjects;

namespace AiLab.EntityObjects
{
    /// <summary>
    /// Base of every creature the life system runs: where it stands and faces, which player's game
    /// controls it, its ranges, its animation state and its hit points. The game controlling an
    /// entity runs its behaviour; every other game moves it between the positions it receives.
    /// </summary>
    public class EntityBase
    {
        /// <summary>
        /// The kind of creature, sent over the network as a byte. The life system clones the
        /// template of the same kind to spawn one.
        /// </summary>
        public enum EntityTypes : byte
        {
            HUNTER,
            NestSwarmerMob
        }

        /// <summary>
        /// Hit points of a newly spawned entity.
        /// </summary>
        public const float MaxHitPoints = 10f;

        /// <summary>
        /// Seconds between two network position updates of the controlling game.
        /// </summary>
        public const float NetUpdateInterval = 0.2f;

        #region Position
        public Vector3 Position;
        /// <summary>
        /// Forward vector the entity faces.
        /// </summary>
        public Vector3 Rotation = Vector3.Forward;
        /// <summary>
        /// Forward vector the entity turns to.
        /// </summary>
        public Vector3 TargetRotation = Vector3.Forward;
        /// <summary>
        /// The cell the entity is heading for, or null when it follows nobody.
        /// </summary>
        public EntityPath thePath;
        #endregion

        #region Identity
        public int _entityID;
        public byte _entityType;
        /// <summary>
        /// Unique id of the player whose game runs this entity.
        /// </summary>
        public int _clientControllerID;
        /// <summary>
        /// Set when the entity stands for an avatar; bullets then leave it to the avatar.
        /// </summary>
        public WorldAvatar worldAvatar;
        #endregion

        #region Stats
        /// <summary>
        /// Squared distance within which the entity goes for a player.
        /// </summary>
        public int HostileRangeSq;
        /// <summary>
        /// Squared distance within which the entity strikes.
        /// </summary>
        public float MeleeRangeSq = 2.25f;
        /// <summary>
        /// Squared distance within which the entity shoots; 0 for entities that do not shoot.
        /// </summary>
        public float RangedRangeSq;
        internal float HitPoints = MaxHitPoints;
        internal float AttackCooldown;
        /// <summary>
        /// Seconds left before a dead entity is removed.
        /// </summary>
        public float DyingTimer;
        #endregion

        #region Animation
        public AnimationType CurrentAnimation = AnimationType.IDLE;
        public bool LoopAnimation = true;
        protected float _clipLength_sec;
        protected Vector3 _cameraVector;
        #endregion

        #region Network
        /// <summary>
        /// Position when the last network update arrived.
        /// </summary>
        public Vector3 Net_LastPositon;
        /// <summary>
        /// Position the last network update gave.
        /// </summary>
        public Vector3 Net_TargetPosition;
        /// <summary>
        /// Game time the last network update arrived.
        /// </summary>
        internal TimeSpan Net_UpdateTime;
        #endregion

        internal bool IsDead
        {
            get { return HitPoints <= 0; }
        }

        public virtual EntityBase Clone()
        {
            return (EntityBase)MemberwiseClone();
        }

        /// <summary>
        /// A new entity of the same kind, with its own id, at the given position.
        /// </summary>
        public virtual EntityBase Clone(int id, Vector3 pos)
        {
            EntityBase clone = Clone();
            clone._entityID = id;
            clone.Position = pos;
            return clone;
        }

        #region Behaviour
        public virtual int GetHostileRange()
        {
            return HostileRangeSq;
        }

        public virtual float GetAttackDamage()
        {
            return 1f;
        }

        public virtual void Die()
        {
            CurrentAnimation = AnimationType.DYING;
            LoopAnimation = false;
        }
        #endregion

        #region Sounds
        public virtual void TriggerSound(SoundType soundType)
        {
        }

        public virtual void TriggerSound(AnimationType aniType)
        {
        }

        public virtual void UpdateSound()
        {
        }
        #endregion

        #region Bounds
        /// <summary>
        /// A one-cell box around Position.
        /// </summary>
        public virtual BoundingBox Bounds()
        {
            return new BoundingBox(Position - Vector3.One * 0.5f, Position + Vector3.One * 0.5f);
        }

        /// <summary>
        /// The ray is given relative to playerPosition, and so is the hit point. A hit counts only
        /// within rayLength.
        /// </summary>
        public virtual bool Intersect(Ray ray, Vector3 playerPosition, float rayLength, ref Vector3 hitPoint,
            ref Vector3 hitNormal)
        {
            BoundingBox box = Bounds();
            box.Min -= playerPosition;
            box.Max -= playerPosition;
            float? distance = ray.Intersects(box);
            if (distance == null || distance.Value > rayLength)
                return false;

            hitPoint = ray.Position + ray.Direction * distance.Value;
            hitNormal = -ray.Direction;
            return true;
        }
        #endregion

        #region PositionUpdates
        /// <summary>
        /// Moves the entity from the position it had when the last update arrived to the position
        /// that update gave, over one update interval.
        /// </summary>
        public virtual void UpdatePositionNetwork(GameTime gameTime)
        {
            float step = (float)((gameTime.TotalGameTime - Net_UpdateTime).TotalSeconds / NetUpdateInterval);
            Position = Vector3.Lerp(Net_LastPositon, Net_TargetPosition, MathHelper.Clamp(step, 0f, 1f));
            Rotation = TargetRotation;
        }

        /// <summary>
        /// Takes a position update from the controlling game.
        /// </summary>
        internal void SetNetworkTarget(Vector3 position, Vector3 rotation, TimeSpan time)
        {
            Net_LastPositon = Position;
            Net_TargetPosition = position;
            TargetRotation = rotation;
            Net_UpdateTime = time;
        }
        #endregion
    }
}
