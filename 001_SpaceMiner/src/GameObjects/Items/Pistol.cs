/*
 * Implements a pistol that aims by casting a ray into the voxel world and passes the resulting
 * target point to the shared bullet manager, along with muzzle effects. Local shots go through
 * EmitBlast, which also broadcasts a fire message in network games. Remote shots arrive through
 * Net_Fire, which rebuilds the target from the sent look vector. Both paths end in FireBullet, so
 * bullet type and effects match.
 */
using System;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.Networking;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Helpers;
using Prilerel.Network;
using Prilerel.ParticleSystems;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Items
{
    public class Pistol : Weapon
    {
        public Pistol(string name, float power) : base(name, power) {
        }

        protected override BaseItem Clone() {
            return new Pistol(Name, Power);
        }

        public override void Initialize() {
            base.Initialize();

            SetModel(BaseModel.GetModel("WEAPON_PISTOL"), new Vector3(0.4f, 0.4f, 0.4f),
                new Vector3(0.5f, -0.5f, -0.5f), new Vector3(-0.115f, 0.14f, 0.195f), DefaultRotation);
            CapTime = 250;
        }

        protected override void SetSounds() {
            PrimarySound = SoundType.StandardPistonFire;
            PrimaryNoSound = SoundType.StandardPistonNoFire;
            SecondarySound = SoundType.StandardPistonFire;
            SecondaryNoSound = SoundType.StandardPistonSecondaryNoFire;
        }

        /// <summary>
        /// Nothing happens unless activated, and the primary flag is never read, so primary and
        /// secondary fire behave the same here.
        /// </summary>
        public override void EmitBlast(bool primary, bool activated, float dt) {
            if(!activated) return;

            float maxDistance = Bullet.BulletRange[(int) Bullet.BulletType.PistolBullet];
            Vector3 targetPoint;
            //First see if the ray intersects any voxels.
            Vector3i? vectorTarget;
            // Casts from the owner's camera along its look vector, capped at the pistol bullet's
            // range, and the voxel hit, if any, is kept in CurrentTargetVoxel.
            RayTarget.FindVoxelTarget(out vectorTarget, out targetPoint, Owner.PlayerController.Camera.position,
                Owner.PlayerController.Camera.LookVector, maxDistance);
            CurrentTargetVoxel = vectorTarget;

            //No voxels so target the max distance
            var cam = Owner.PlayerController.Camera;
            // With no voxel hit, the target becomes the point exactly maxDistance along the look
            // vector.
            if(!vectorTarget.HasValue) targetPoint = cam.LookVector*maxDistance + cam.position;

            // Send bullet to firing system
            FireBullet(ToolTip, targetPoint, CurrentTargetVoxel.HasValue, true);

            //Client has to wait for the server to give updates from other clients,
            //but can send off the Fire messages now
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame) {
                // The message carries only the shooter's id, the bullet type and the look vector,
                // and receivers rebuild origin and target from these in Net_Fire.
                var message = SpaceMiner.Networking.NetMessages.Message_FireOnce.PackMessage(((WorldAvatar) Player.PlayerOne).UniqueId, Bullet.BulletType.PistolBullet, Player.PlayerOne.Camera.LookVector);

                message.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                message.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageIO(message);
            }
        }

        public override void Net_Fire(Player player, Vector3 lookVector, float dt) {

            Vector3 origin = Vector3.Zero, targetPoint;
            Vector3i? vectorTarget;
            float maxDistance = Bullet.BulletRange[(int)Bullet.BulletType.PistolBullet];

            origin = Net_GetToolTip(player);

            // Remote shots cast from the player's controller position and pass procIntersects
            // false, unlike the local path.
            RayTarget.FindVoxelTarget(out vectorTarget, out targetPoint, player.PlayerController.Position,lookVector, maxDistance);

            FireBullet(origin, targetPoint, vectorTarget.HasValue, false);
        }

        /// <summary>
        /// Queues the pistol bullet, then spawns a flash and a puff at the tool tip, with the puff
        /// aimed from the tip toward the target.
        /// </summary>
        protected void FireBullet(Vector3 toolTip, Vector3 targetPoint, bool hitVoxel, bool procIntersects) {
            BulletManager.FireBullet(Bullet.BulletType.PistolBullet, toolTip, targetPoint, hitVoxel, procIntersects);
            ParticleSystemTask.Construct_MuzzleFlash(toolTip, Color.FromNonPremultiplied(255, 160, 64, 192), 1F, 0);
            ParticleSystemTask.Construct_MuzzlePuff(toolTip, Vector3.Normalize(targetPoint - toolTip), 1F, 0);
        }

        public Pistol() {
        }
    }
}
