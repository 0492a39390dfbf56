namespace SpaceMiner.GameObjects.Items {
    #region Namespace Imports

    using System;

    using Prilerel;
    using Prilerel.Audio;
    using Prilerel.Helpers;
    using Prilerel.Network;
    using Prilerel.Primitive;

    using Microsoft.Xna.Framework;

    using Networking.NetMessages;
    using SpaceMiner.GameObjects.Bullets;

    #endregion

    /// <summary>
    /// Implements a RocketLauncher object.
    /// </summary>
    public class RocketLauncher : Weapon {
        #region  Constructors

        /// <summary>
        /// Initializes a new instance of the RocketLauncher class.
        /// </summary>
        /// <param name="name"> This items name. </param>
        /// <param name="power"> This items power. </param>
        public RocketLauncher(String name, Single power)
            : base(name, power) { }

        /// <summary>
        /// Initializes a new instance of the RocketLauncher class.
        /// </summary>
        public RocketLauncher() { }

        #endregion

        #region  Methods

        #region Overrides

        /// <summary>
        /// Clones this object
        /// </summary>
        /// <returns> A copy of this object as a BaseItem. </returns>
        protected override BaseItem Clone() {
            // The clone keeps only name and power; the model and sounds come from Initialize and
            // SetSounds.
            return new RocketLauncher(Name, Power);
        }

        /// <summary>
        /// Load/Initialize any data needed for this object.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            this.SetModel(
                BaseModel.GetModel("WEAPON_ROCKET_LAUNCHER"),
                new Vector3(.80f, .80f, .80f),
                new Vector3(.50f, -.40f, -.50f),
                new Vector3(-.04f, .175f, 0),
                DefaultRotation);
        }

        /// <summary>
        /// Sets the sounds for this object.
        /// </summary>
        protected override void SetSounds() {
            PrimarySound = SoundType.LaunchMissile;
            PrimaryNoSound = SoundType.Wrong;
            SecondarySound = SoundType.LaunchMissile;
            SecondaryNoSound = SoundType.Wrong2;
        }

        #region Hooks

        /// <summary>
        /// Fires a projectile 
        /// </summary>
        /// <param name="primary"> Whether this is the primary fire. </param>
        /// <param name="activated"> If false, nothing is fired. </param>
        public override void EmitBlast(Boolean primary, Boolean activated, Single dt) {

            // Returning here leaves CurrentTargetVoxel unchanged and sends no network message.
            if (!activated) {
                return;
            }

            Single range = Bullet.BulletRange[4];

            Vector3 targetPoint;
            Vector3i? targetVoxel;
            RayTarget.FindVoxelTarget(out targetVoxel, out targetPoint,
                Owner.PlayerController.Camera.position,
                Owner.PlayerController.Camera.LookVector,
                range);

            // This is set even when the ray hits nothing, so a miss clears any earlier target.
            this.CurrentTargetVoxel = targetVoxel;

            if (!targetVoxel.HasValue) {
                var camera = Owner.PlayerController.Camera;
                // On a miss the point from FindVoxelTarget is replaced by the point at full range
                // along the look vector, so the rocket still flies (range r gives camera position
                // + LookVector × r).
                targetPoint = camera.position + camera.LookVector * range;
            }

            // Only the shooting side passes true for procIntersects; copies fired in Net_Fire pass
            // false.
            this.FireBullet(this.ToolTip, targetPoint, this.CurrentTargetVoxel.HasValue, true);

            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame) {
                // The message carries only the sender id, bullet type and look vector, so each
                // receiver casts its own ray in Net_Fire to find the target.
                NetworkMessage message = Message_FireOnce.PackMessage(
                    ((Prilerel.GameObjects.WorldAvatar)Player.PlayerOne).UniqueId,
                    Bullet.BulletType.RocketBullet, Player.PlayerOne.Camera.LookVector);

                message.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                message.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageIO(message);
            }
        }

        /// <summary>
        /// Net sided firing.
        /// </summary>
        /// <param name="player"> The player that is fireing </param>
        /// <param name="lookVector"> The vector the player is facing</param>
        public override void Net_Fire(Player player, Vector3 lookVector, Single dt) {

            // Get the ToolTip.
            Vector3 toolTip = Vector3.Zero;
            // This must stay the same BulletRange entry as in EmitBlast, or remote copies of the
            // shot will reach a different distance.
            Single range = Bullet.BulletRange[4];

            toolTip = this.Net_GetToolTip(player);

            // Get the ray.
            Vector3 targetPoint;
            Vector3i? targetVoxel;
            RayTarget.FindVoxelTarget(out targetVoxel, out targetPoint,
                player.PlayerController.Position, lookVector, range);

            // Fire the bullet.
            FireBullet(toolTip, targetPoint, targetVoxel.HasValue, false);
        }

        protected void FireBullet(Vector3 toolTip, Vector3 targetPoint, bool hitVoxel, bool procIntersects) {

            // Create Bullet
            BulletManager.FireBullet(
              Bullet.BulletType.RocketBullet,
              toolTip,
              targetPoint,
              hitVoxel,
              procIntersects
              );
        }
        #endregion

        #endregion

        #endregion
    }
}
