/*
 * Simulates and draws a single shot or mining beam. One of the Init_ methods sets the type, start
 * point, speed and lifetime so that the shot reaches its end point just as its lifetime runs out.
 * Update is then called each frame to advance it with constant-acceleration motion and to spawn
 * particle effects once, periodically or at expiry. Render draws only the rifle and pick beams as
 * cylinders, using the start, end and orientation stored by their Init methods. EmitBulletHit is a
 * separate entry point that spawns an impact effect coloured by type.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using AiLab.WorldModel;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.ParticleSystems;
using static SpaceMiner.EffectVoxMap;


namespace SpaceMiner.GameObjects.Bullets
{
    public class Bullet
    {
        /// <summary>
        /// Numeric values double as indexes into BulletRange, so NONE is 0 and Pick_0 and its alias
        /// Pick are both 5.
        /// </summary>
        public enum BulletType { NONE, PistolBullet, RifleBullet, MachineGunBullet, RocketBullet, Pick_0, Pick = Pick_0 };

        /// <summary>
        /// Per-type range read by the Init methods: pistol 32, rifle 96, machine gun 64, rocket 64,
        /// pick 16; each shot's speed is this value times a per-type factor.
        /// </summary>
        public static float[] BulletRange = { 0, 32, 96, 64, 64, 16 };
        /// <summary>
        /// Colour parameters handed to EffectsHelper.RenderWeaponCylinder: vector4_0 and vector4_1
        /// for the rifle beam, vector4_2 and vector4_3 for the pick beam.
        /// </summary>
        private static Vector4 vector4_0 = new Vector4(1, 0, 0, 0);
        private static Vector4 vector4_1 = new Vector4(1, 0.5f, 0.25f, 0.75f);
        private static Vector4 vector4_2 = new Vector4(1, 1, 0, 0.1f);
        private static Vector4 vector4_3 = new Vector4(1, 1, 0.5f, 0.75f);

        public BulletType                   Type = BulletType.NONE;
        public byte                         DamageAmount = 2;
        public LifeManager.DamageType       DType;
        public Vector3                      LastPosition;
        public Vector3                      CurrentPosition;
        public Vector3                      Velocity, Acceleration;
        /// <summary>
        /// Set by the Init methods; in Update it only decides whether a BoltHit effect is spawned
        /// when the lifetime expires.
        /// </summary>
        public bool                         HitVoxel;
        /// <summary>
        /// LifeTime keeps the starting value so Render can fade alpha as CurrentLifeTime /
        /// LifeTime; CurrentLifeTime counts down and may end below zero.
        /// </summary>
        public float                        CurrentLifeTime, LifeTime;
        /// <summary>
        /// Only the rocket uses this, as seconds since its last bolt emission.
        /// </summary>
        protected float                     EmitDT;
        /// <summary>
        /// Every Init method sets this so the first Update emits the one-off bolt or tip effect; it
        /// is cleared once emitted.
        /// </summary>
        public bool                         needsPSEmit;

        public void Update(float dt)
        {
            // Once the lifetime goes negative, dt is shortened by the overshoot so the last step
            // stops at the end point: 0.01 s left and dt 0.016 gives CurrentLifeTime -0.006 and a
            // final step of 0.01 s.
            CurrentLifeTime -= dt;
            if (CurrentLifeTime < 0)
            {
                dt += CurrentLifeTime;   // CurrentLifeTime is negative
            }
            this.LastPosition = CurrentPosition;
            // Position advances by v*dt + a*dt²/2 using the velocity from before this step, which
            // is why velocity is updated only afterwards.
            CurrentPosition += (0.5f * Acceleration * dt + Velocity) * dt;
            Velocity += Acceleration * dt;

            switch (Type)
            {
                case BulletType.PistolBullet:
                    if (CurrentLifeTime <= 0 && HitVoxel)
                    {
                        // The impact effect is placed half a unit back from the final position
                        // along the direction of travel.
                        ParticleSystemTask.Construct_BoltHit(CurrentPosition - Vector3.Normalize(Velocity) * 0.5f, Color.LimeGreen, 0);
                    }

                    if (needsPSEmit)
                    {
                        // The bolt is created once and handed the remaining lifetime and velocity
                        // instead of being re-emitted each frame.
                        ParticleSystemTask.Construct_PistolBolt(CurrentPosition, Velocity, Color.LimeGreen, CurrentLifeTime, 0);
                        needsPSEmit = false;
                    }
                    break;
                case BulletType.RifleBullet:
                    if (CurrentLifeTime <= 0 && HitVoxel)
                    {
                        ParticleSystemTask.Construct_BoltHit(CurrentPosition - Vector3.Normalize(Velocity) * 0.5f, Color.Red, 0);
                    }
                    break;
                case BulletType.MachineGunBullet:
                    if (CurrentLifeTime <= 0 && HitVoxel)
                    {
                        ParticleSystemTask.Construct_BoltHit(CurrentPosition - Vector3.Normalize(Velocity) * 0.5f, Color.Orange, 0);
                    }

                    if (needsPSEmit)
                    {
                        ParticleSystemTask.Construct_MachineGunBolt(CurrentPosition, Velocity, Color.Orange, CurrentLifeTime, 0);
                        needsPSEmit = false;
                    }
                    break;
                case BulletType.RocketBullet:
                    if (CurrentLifeTime <= 0)
                    {
                        if (HitVoxel)
                        {
                            ParticleSystemTask.Construct_BoltHit(CurrentPosition - Vector3.Normalize(Velocity) * 0.5f, Color.Blue, 0);
                        }
                    }
                    else
                    {
                        // While the rocket is alive, every update lays a trail segment from
                        // LastPosition to CurrentPosition.
                        ParticleSystemTask.Construct_RocketTale(CurrentPosition, LastPosition, dt, 0);
                    }

                    EmitDT += dt;
                    // EmitDT is reset only when a bolt is emitted, so after the first bolt from
                    // Init a new one follows about every 1.95 s of flight, each given at most 2 s
                    // of life.
                    if (EmitDT >= 1.95f)  // emit about every 2 seconds
                    {
                        needsPSEmit = true;
                    }

                    if (needsPSEmit)
                    {
                        EmitDT = 0;
                        ParticleSystemTask.Construct_RocketBolt(CurrentPosition, Velocity, Color.Blue, Math.Min(2, CurrentLifeTime), 0);
                        needsPSEmit = false;
                    }
                    break;

                case BulletType.Pick_0:
                    if (needsPSEmit)
                    {
                        // The tip effect sits 0.3 units ahead of the pick's starting point along
                        // its direction and is emitted once.
                        ParticleSystemTask.Construct_EmitMine_Tip(LastPosition + Vector3.Normalize(Velocity) * 0.3f, Color.Red, Color.Yellow, 0.75f, 0);
                        needsPSEmit = false;
                    }
                    break;
            }
        }

        public void Render(Camera camera)
        {
            if (Type == BulletType.RifleBullet)
            {
                // Fades from 1 at launch to 0 when the lifetime runs out.
                float alpha = CurrentLifeTime / LifeTime;

                // bulletStart, bulletEnd and bulletOrient are set only by Init_RifleBullet and
                // Init_PickBullet, which is why only those two types are drawn here.
                Vector3 laserDirection = Vector3.Normalize(bulletEnd - bulletStart);
                EffectsHelper.RenderWeaponCylinder(camera, laserDirection, bulletOrient, bulletStart, vector4_0, vector4_1, Vector4.One, alpha, 1f);
            }
            else if (Type == BulletType.Pick_0)
            {
                float alpha = CurrentLifeTime / LifeTime;

                Vector3 laserDirection = Vector3.Normalize(bulletEnd - bulletStart);
                EffectsHelper.RenderWeaponCylinder(camera, laserDirection, bulletOrient, bulletStart, vector4_2, vector4_3, Vector4.One, alpha, 1f);
            }
        }

        /// <summary>
        /// Speed is half the pistol range, 16 units per second, and the lifetime 2*dist/range
        /// equals dist/16, so a target 8 units away is reached in 0.5 s. origin and endPoint must
        /// differ, since the direction is divided by their distance.
        /// </summary>
        public void Init_PistolBullet(Vector3 origin, Vector3 endPoint, int level, bool hitVoxel, bool procIntersects)
        {
            float range = BulletRange[1];

            Vector3 dir = endPoint - origin;
            float dist = dir.Length();
            dir /= dist;

            Type = BulletType.PistolBullet;
            CurrentPosition = origin;
            LastPosition = origin;
            Velocity = dir * range * 0.5f;   // Adding a factor of 0.5 to help sync networked actions
            Acceleration = Vector3.Zero;
            CurrentLifeTime = 2.0f * dist / range;
            LifeTime = CurrentLifeTime;
            HitVoxel = hitVoxel;
            needsPSEmit = true;
            processIntersections = procIntersects;
        }

        public void Init_RifleBullet(Vector3 origin, Vector3 endPoint, int level, bool hitVoxel, bool procIntersects)
        {
            float range = BulletRange[2];

            bulletStart = origin;
            bulletEnd = endPoint;

            Vector3 dir = endPoint - origin;
            // Beam orientation for Render, with a radius of 0.0125 against 0.05 for the pick.
            bulletOrient = Cylinder.PointCylinder(endPoint, origin, 0.0125f);

            float dist = dir.Length();
            dir /= dist;

            Type = BulletType.RifleBullet;
            CurrentPosition = origin;
            LastPosition = origin;
            Velocity = dir * range * 1.0f;
            Acceleration = Vector3.Zero;
            // Speed 96 and lifetime dist/96, so the beam fades over the time the shot takes to
            // cover the distance: 48 units gives 0.5 s.
            CurrentLifeTime = 1.0f * dist / range;
            LifeTime = CurrentLifeTime;
            HitVoxel = hitVoxel;
            needsPSEmit = true;
            processIntersections = procIntersects;
        }

        /// <summary>
        /// The pick beam moves at three times its range, 48 units per second, with lifetime
        /// dist/48; processIntersections is always false.
        /// </summary>
        public void Init_PickBullet(Vector3 origin, Vector3 endPoint, int level)
        {
            float range = BulletRange[5];

            bulletStart = origin;
            bulletEnd = endPoint;

            Vector3 dir = endPoint - origin;
            bulletOrient = Cylinder.PointCylinder(endPoint, origin, 0.05f);

            float dist = dir.Length();
            dir /= dist;

            Type = BulletType.Pick_0;
            CurrentPosition = origin;
            LastPosition = origin;
            Velocity = dir * range * 3.0f;
            Acceleration = Vector3.Zero;
            CurrentLifeTime = 1.0f * dist / (range*3);
            LifeTime = CurrentLifeTime;
            needsPSEmit = true;
            processIntersections = false;
        }

        /// <summary>
        /// Same timing as the pistol: speed 32 (half of 64) and lifetime 2*dist/64, so 16 units
        /// take 0.5 s.
        /// </summary>
        public void Init_MachineGunBullet(Vector3 origin, Vector3 endPoint, int level, bool hitVoxel, bool procIntersects)
        {
            float range = BulletRange[3];

            Vector3 dir = endPoint - origin;
            float dist = dir.Length();
            dir /= dist;

            Type = BulletType.MachineGunBullet;
            CurrentPosition = origin;
            LastPosition = origin;
            Velocity = dir * range * 0.5f;   // Adding a factor of 0.5 to help sync networked actions
            Acceleration = Vector3.Zero;
            CurrentLifeTime = 2.0f * dist / range;
            LifeTime = CurrentLifeTime;
            HitVoxel = hitVoxel;
            needsPSEmit = true;
            processIntersections = procIntersects;
        }

        /// <summary>
        /// Slowest shot: speed 16 (a quarter of 64) and lifetime 4*dist/64, so 32 units take 2 s,
        /// about one periodic bolt interval in Update.
        /// </summary>
        public void Init_RocketBullet(Vector3 origin, Vector3 endPoint, int level, bool hitVoxel, bool procIntersects)
        {
            float range = BulletRange[4];

            Vector3 dir = endPoint - origin;
            float dist = dir.Length();
            dir /= dist;

            Type = BulletType.RocketBullet;
            CurrentPosition = origin;
            LastPosition = origin;
            Velocity = dir * range * 0.25f;
            Acceleration = Vector3.Zero;
            CurrentLifeTime = 4.0f * dist / range;
            LifeTime = CurrentLifeTime;
            HitVoxel = hitVoxel;
            needsPSEmit = true;
            processIntersections = procIntersects;
        }


        /// <summary>
        /// Chooses colour and emit step by type: pistol and machine gun use step 2, rifle 5, rocket
        /// turns blue but keeps step 1, and any other type, including the pick, uses white with
        /// step 1.
        /// </summary>
        public void EmitBulletHit(Vector3 hitPoint, Vector3 hitNormal)
        {
            Color color = Color.White;
            float emitStep = 1;

            switch (this.Type)
            {
                case BulletType.PistolBullet:
                    color = Color.LimeGreen;
                    emitStep = 2;
                    break;

                case BulletType.RifleBullet:
                    color = Color.Red;
                    emitStep = 5;
                    break;

                case BulletType.MachineGunBullet:
                    color = Color.Orange;
                    emitStep = 2;
                    break;

                case BulletType.RocketBullet:
                    color = Color.Blue;
                    break;
            }

            ParticleSystemTask.Construct_EmitBulletHit(hitPoint, hitNormal, color, emitStep, 0);
        }


        /// <summary>
        /// Copied from the procIntersects argument, except that the pick always stores false;
        /// nothing in this class reads it.
        /// </summary>
        public bool         processIntersections;
        public Vector3      bulletStart;
        public Vector3      bulletEnd;
        public Matrix       bulletOrient;


        /// <summary>
        /// Fields keep their defaults until an Init method runs, so Type stays NONE and neither
        /// Update nor Render does anything type-specific.
        /// </summary>
        public Bullet()
        {
        }
    }
}
