/*
 * Implements a continuous-fire hitscan gun that turns elapsed time into a whole number of shots
 * and charges the owner power for each one. Each shot tilts the look direction by one of 24 random
 * rotation matrices, ray-casts against voxel terrain, and spawns a bullet and a muzzle puff.
 * Initialize must run before any firing, because it builds the rotation table. ResetTrigger
 * records the trigger state, broadcasts begin/stop messages in network games and clears the time
 * carry. EmitBlast is the local firing path and Net_Fire replays a remote player's fire, and both
 * share the same LastFireDT carry.
 */
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Bullets;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Helpers;
using Prilerel.ParticleSystems;
using Prilerel.Network;
using Prilerel.Primitive;
using SpaceMiner.Networking.NetMessages;

namespace SpaceMiner.GameObjects.Items
{
    public class MachineGun : Weapon
    {
        /// <summary>
        /// Shots per second. At 10, a 0.25 s step gives 2 shots and carries 0.05 s forward.
        /// </summary>
        protected float FireRate = 10F;
        /// <summary>
        /// Time left over after whole shots were taken out, added to the next step's dt.
        /// ResetTrigger sets it to zero.
        /// </summary>
        protected float LastFireDT;

        /// <summary>
        /// While false, the next activated EmitBlast treats the call as the first shot of a burst.
        /// </summary>
        public bool TriggerDown { get; protected set; }

        public MachineGun(string name, float power)
            : base(name, power)
        {
            TriggerDown = false;
        }

        public MachineGun()
        {
        }

        /// <summary>
        /// The copy gets only Name and Power, so its recoil table stays null until its own
        /// Initialize runs.
        /// </summary>
        protected override BaseItem Clone()
        {
            return new MachineGun(Name, Power);
        }

        /// <summary>
        /// Filled with 24 random rotations in Initialize. Both firing paths pick from it with
        /// Next() % 24, so the size and that modulus must change together.
        /// </summary>
        Matrix[] m_Recoil;

        public override void Initialize()
        {
            base.Initialize();

            // Temp model.
            SetModel(BaseModel.GetModel("WEAPON_MACHINE_GUN"),
                new Vector3(0.75F, 0.75F, 0.75F),
                new Vector3(0.5F, -0.40F, -0.5F),
                new Vector3(-0.175F, 0.19F, 0.145F),
                DefaultRotation);

            ContinuousFire = true;

            // Full spread in degrees. RandomRecoilAngle turns 5 into an angle within about ±2.5
            // degrees per axis.
            var rayRecoil = 5F;

            m_Recoil = new Matrix[24];
            // Each pass fills six slots, one for each axis order (XYZ, XZY, YXZ, YZX, ZXY, ZYX),
            // with fresh angles. Four passes fill all 24 slots.
            for (int i = 0; i < 24; i += 6)
            {
                m_Recoil[i] = Matrix.CreateRotationX(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationY(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationZ(RandomRecoilAngle(rayRecoil));
                m_Recoil[i + 1] = Matrix.CreateRotationX(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationZ(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationY(RandomRecoilAngle(rayRecoil));
                m_Recoil[i + 2] = Matrix.CreateRotationY(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationX(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationZ(RandomRecoilAngle(rayRecoil));
                m_Recoil[i + 3] = Matrix.CreateRotationY(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationZ(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationX(RandomRecoilAngle(rayRecoil));
                m_Recoil[i + 4] = Matrix.CreateRotationZ(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationX(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationY(RandomRecoilAngle(rayRecoil));
                m_Recoil[i + 5] = Matrix.CreateRotationZ(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationY(RandomRecoilAngle(rayRecoil))
                    * Matrix.CreateRotationX(RandomRecoilAngle(rayRecoil));
            }

            SetRecoil(0.25F, 0.05F, 500);
        }

        private static float RandomRecoilAngle(float maxDegrees)
        {
            // NextDouble lies in [0,1), so (0.5 - r) lies in (-0.5, 0.5]. Multiplying by
            // 2π·max/360 gives radians in (-max/2, max/2] degrees. For 5 that is about ±0.0436
            // rad.
            return (float)(6.283185307179586 * (0.5 - GlobalHelpers.GlobalRandom.NextDouble()) * (maxDegrees / 360d));
        }

        protected override void SetSounds()
        {
            // Machine Gun.
            PrimarySound = SoundType.MachineGunFire;
            PrimaryNoSound = SoundType.ArmsNoEnergy;
            SecondarySound = SoundType.MachineGunFire;
            SecondaryNoSound = SoundType.CantAttack;
        }

        protected override float GetPowerUsage(bool primary)
        {
            return base.GetPowerUsage(primary);
        }

        protected override void Blast(bool primary, bool activated, float dt)
        {
            // Recoil is applied on every call, even when EmitBlast fired nothing.
            EmitBlast(primary, activated, dt);
            Recoil();
        }

        public override void ResetTrigger(bool triggerDown)
        {
            // Messages go out only when the state actually changes, only in a network game, and
            // only for the gun owned by Player.PlayerOne. Begin carries the bullet type and look
            // vector; stop carries only the owner id.
            if (triggerDown != TriggerDown && PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && Owner == Player.PlayerOne)
            {
                if (triggerDown)
                {
                    var msg = Message_FireBegin.PackMessage(Owner.UniqueId, Bullet.BulletType.MachineGunBullet, Owner.Camera.LookVector);
                    msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    msg.Broadcast = true;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageIO(msg);
                }
                else
                {
                    var msg = Message_FireStop.PackMessage(Owner.UniqueId);
                    msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    msg.Broadcast = true;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
                }
            }

            TriggerDown = triggerDown;
            // Clearing the carry makes each press or release start rate counting from zero.
            LastFireDT = 0F;
        }

        public override void EmitBlast(bool primary, bool activated, float dt)
        {
            // An inactive call fires nothing and leaves the trigger state and carry as they were.
            if (!activated)
                return;

            int hits = 0;
            if (TriggerDown)
            {
                // The carry joins this step's time. Example: dt 0.08 plus carry 0.05 gives 0.13,
                // so 1 shot and a new carry of 0.03.
                dt += LastFireDT;

                //Check the Rate of Fire.
                hits = (int)(dt * FireRate);
                LastFireDT = dt - (float)hits / FireRate;
            }
            else
            {
                // The first call after a release fires one shot at once. ResetTrigger(true) then
                // marks the trigger down, sends FireBegin in a network game and zeroes the carry.
                hits = 1;
                LastFireDT = 0F;
                ResetTrigger(true);
            }

            int attempts = hits;
            // Afterwards hits counts only the shots that power was paid for. If UsePower fails on
            // the third of five attempts, hits is 2. Power already spent is not refunded.
            for (hits = 0; hits < attempts; hits++)
            {
                if (!Owner.UsePower(GetPowerUsage(primary)))
                {
                    break;
                }
            }

            if (hits > 0)
            {
                // The sound plays once per call, however many shots fire.
                PlaySound(primary, activated);

                // Fire a machine gun bullet. Also add a particle system burst at the spot it hit.
                var rayRange = Bullet.BulletRange[3];
                Vector3 terrainIntersect;
                Vector3i? targetVoxel;
                Vector3 dir;
                for (int i = 0; i < hits; i++)
                {
                    int index = GlobalHelpers.GlobalRandom.Next() % 24;
                    // The rotated vector minus the original gives an offset. The next line adds
                    // that offset to the controller camera's look vector and normalizes the
                    // result.
                    dir = Vector3.Transform(Owner.Camera.LookVector, m_Recoil[index]);
                    dir -= Owner.Camera.LookVector;
                    Vector3 lookVec = Vector3.Normalize(Owner.PlayerController.Camera.LookVector + dir);
                    RayTarget.FindVoxelTarget(out targetVoxel, out terrainIntersect,
                        Owner.PlayerController.Camera.position, lookVec, rayRange);
                    // After the loop this holds the target of the last shot only.
                    CurrentTargetVoxel = targetVoxel;

                    // The hit flag is true when the ray reached a voxel. The last argument is true
                    // here, while Net_Fire passes false.
                    BulletManager.FireBullet(Bullet.BulletType.MachineGunBullet, ToolTip, terrainIntersect,
                        CurrentTargetVoxel != null, true);
                    ParticleSystemTask.Construct_MuzzlePuff(ToolTip, Vector3.Normalize(terrainIntersect - ToolTip), 1F, 0);
                }
            }
        }

        /// <summary>
        /// Counts shots from dt and LastFireDT just like the trigger-down branch of EmitBlast, but
        /// does not test activation or use power. The ray starts at Owner.Position rather than the
        /// camera position.
        /// </summary>
        public override void Net_Fire(Player player, Vector3 lookVector, float dt)
        {
            #region Bullets
            int hits = 0;
            dt += LastFireDT;

            //Check the Rate of Fire.
            hits = (int)(dt * FireRate);
            LastFireDT = dt - (float)hits / FireRate;

            if (hits > 0)
            {
                PlaySound(true, true);
            }
            #endregion

            Vector3 targetPoint = Vector3.Zero;

            #region FireBullet

            var rayRange = Bullet.BulletRange[3];
            // The muzzle point for every replayed shot comes from Net_GetToolTip for the given
            // player.
            targetPoint = Net_GetToolTip(player);
            Vector3 terrainIntersect;
            Vector3i? targetVoxel;
            Vector3 dir;
            for (int i = 0; i < hits; i++)
            {
                int index = GlobalHelpers.GlobalRandom.Next() % 24;
                dir = Vector3.Transform(lookVector, m_Recoil[index]);
                dir -= lookVector;
                Vector3 lookVec = Vector3.Normalize(lookVector + dir);
                RayTarget.FindVoxelTarget(out targetVoxel, out terrainIntersect,
                    Owner.Position, lookVec, rayRange);

                // targetPoint is the muzzle point here and terrainIntersect is the end point,
                // matching FireBullet's (toolTip, targetPoint) order.
                FireBullet(targetPoint, terrainIntersect, targetVoxel != null, false);
            }

            #endregion
        }

        protected void FireBullet(Vector3 toolTip, Vector3 targetPoint, bool hitVoxel, bool procIntersect)
        {
            BulletManager.FireBullet(Bullet.BulletType.MachineGunBullet, toolTip, targetPoint, hitVoxel, procIntersect);
            // The puff is placed at the ToolTip property, but its direction runs from the toolTip
            // argument to the target.
            ParticleSystemTask.Construct_MuzzlePuff(ToolTip, Vector3.Normalize(targetPoint - toolTip), 1F, 0);
        }
    }
}
