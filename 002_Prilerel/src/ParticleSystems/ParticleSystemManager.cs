/*
 * Runs a singleton particle manager in which game threads record effect requests in per-thread
 * task lists and a worker turns them into particles. PushTasks moves the requests into a shared
 * queue under a lock on the manager and signals the worker when threaded. DoWork copies that queue
 * into a private working list under the same lock. It then replays each task outside the lock into
 * a ParticleBatch, with positions made relative to the current origin, and hands the batch to the
 * particle system that Draw renders. StaticLoadContent must run before LoadContent, because
 * LoadContent passes the static effect and texture to the particle system.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Messaging;

namespace Prilerel.ParticleSystems
{
    public class ParticleSystemManager : ManagerBase
    {
        /// <summary>
        /// Tile count of the spark sheet, passed to the particle system when instance content is
        /// loaded.
        /// </summary>
        private const int ParticleTextureTiles = 15; 

        /// <summary>
        /// Set by both Initialize and the constructor, so the most recently constructed manager is
        /// the one Manager returns.
        /// </summary>
        private static ParticleSystemManager instance;

        private static Effect particleEffect;
        private static Texture2D sparkSheet;

        private ParticleSystem particleSystem;

        public static ParticleSystemManager Manager { get { return instance; } }

        /// <summary>
        /// Each asset is loaded only while its static field is null, so later calls keep the first
        /// loaded effect and sheet.
        /// </summary>
        public static void StaticLoadContent(ContentManager content)
        {
            if (particleEffect == null)
            {
                particleEffect = content.Load<Effect>("ParticleSystem/ParticleEffect");
            }
            if (sparkSheet == null)
            {
                sparkSheet = content.Load<Texture2D>("ParticleSystem/SparkSheet");
            }
        }

        private Vector3 origin;
        public Vector3 ParticleSystemOrigin
        {
            get { return origin; }
            // Routed through SetOrigin, which ignores a value equal to the current origin.
            set { SetOrigin(value); }
        }

        /// <summary>
        /// Replaces any earlier instance; the constructor already assigns it, so the assignment
        /// here only repeats that.
        /// </summary>
        public static void Initialize(GraphicsDevice graphics, bool threaded, int afinity_xbox)
        {
            ParticleSystemManager.instance = new ParticleSystemManager(graphics, threaded, afinity_xbox);
        }

        public ParticleSystemManager(GraphicsDevice graphics, bool threaded, int afinity_xbox)
            : base("ParticleSystem", threaded, afinity_xbox)
        {
            this.particleSystem = new ParticleSystem(graphics);
            instance = this;
        }
        /// <summary>
        /// Reads the static assets, so StaticLoadContent has to be called before this or null
        /// assets reach the particle system.
        /// </summary>
        public void LoadContent()
        {
            this.particleSystem.LoadContentForInstance(sparkSheet, particleEffect, ParticleTextureTiles, 2f, 5000);
            this.particleBatch.Init(500);
        }

        /// <summary>
        /// The base manager is stopped first, and particle content is unloaded only when
        /// unloadContent is true.
        /// </summary>
        public void StopManager(bool unloadContent)
        {
            base.StopManager();
            if (unloadContent)
            {
                this.particleSystem.UnloadContent();
            }
        }

        private void SetOrigin(Vector3 value)
        {
            if (value == origin) { return; }
            origin = value;
        }

        /// <summary>
        /// Takes no lock and reads no task list; it only forwards the frame time and matrices to
        /// the particle system.
        /// </summary>
        public void Draw(float dt, Matrix viewMatrix, Matrix projectionMatrix)
        {
            this.particleSystem.Draw(dt, viewMatrix, projectionMatrix);
        }


        /// <summary>
        /// Read and reset only inside DoWork, so the particle thread can walk it without holding
        /// the lock.
        /// </summary>
        ParticleSystemTaskList workingTasks = new ParticleSystemTaskList(1000);
        /// <summary>
        /// Shared between PushTasks and DoWork; every access happens while holding the monitor on
        /// this manager.
        /// </summary>
        ParticleSystemTaskList queuedTasks = new ParticleSystemTaskList(1000);
        ParticleBatch particleBatch = new ParticleBatch();

        /// <summary>
        /// Holds the lock only for the copy, so producers calling PushTasks are not blocked while
        /// effects are built; it always returns false.
        /// </summary>
        protected override bool DoWork()
        {
            int pCounterID;
            bool lockTaken = false;
            try
            {
                // The lockTaken form of Monitor.Enter lets the finally block exit only when the
                // lock was actually acquired.
                System.Threading.Monitor.Enter(this, ref lockTaken);
                this.workingTasks.MergeAndFlush(this.queuedTasks);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Only entries below Position are valid; slots past it may still hold tasks from
            // earlier frames.
            for (pCounterID = 0; pCounterID < workingTasks.Position; pCounterID++)
            {
                processPSTask_(this.workingTasks.Tasks[pCounterID]);
            }
            // The list is reused by resetting Position rather than clearing entries; the next
            // merge overwrites the old slots.
            workingTasks.Position = 0;
            // Runs after every task has been replayed, so the particle system gets one batch per
            // DoWork pass.
            this.particleBatch.QueueAndFlush(this.particleSystem);
            return false;
        }

        public void PushTasks()
        {
            // Returns at once when no per-thread task lists exist.
            if ((ParticleSystemTaskList.ps_TaskList_ForThread == null) || (ParticleSystemTaskList.ps_TaskList_ForThread.Length == 0)) { return; }
            int pCounterID;
            bool t;
            t = false;
            for (pCounterID = 0; pCounterID < ParticleSystemTaskList.ps_TaskList_ForThread.Length; pCounterID++)
            {
                // Empty per-thread lists are skipped so the lock is taken only for lists that hold
                // tasks.
                if (ParticleSystemTaskList.ps_TaskList_ForThread[pCounterID].Position != 0)
                {
                    bool lockTaken = false;
                    try
                    {
                        // The lock is taken and released per list, so DoWork can slip in between
                        // two merges.
                        Monitor.Enter(this, ref lockTaken);

                        this.queuedTasks.MergeAndFlush(ParticleSystemTaskList.ps_TaskList_ForThread[pCounterID]);
                        t = true;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this);
                        }
                    }
                }
            }
            // The worker event is signalled only in threaded mode and only if at least one list
            // was merged.
            if (t && this.m_threaded)
            {
                this.m_arEvent.Set();
            }
        }

        /// <summary>
        /// Each case subtracts the origin from EmitPosition; TargetPosition is shifted only for
        /// ArcingBolt and RocketTale, and AuxVector only for ArcingBolt. For example, origin
        /// (100,0,0) and EmitPosition (105,2,0) reach the batch as (5,2,0). A task type with no
        /// case is dropped.
        /// </summary>
        private void processPSTask_(ParticleSystemTask pPSTask_)
        {
            switch (pPSTask_.Type)
            {
                case ParticleSystemTask.PSTask.MuzzleFlash: particleBatch.MuzzleFlash(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.MuzzlePuff: particleBatch.MuzzlePuff(pPSTask_.EmitPosition - this.origin, pPSTask_.TargetPosition, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.HitPuff: particleBatch.HitPuff(pPSTask_.EmitPosition - this.origin, pPSTask_.AuxVector, pPSTask_.StartColor, pPSTask_.DT, pPSTask_.Count); break;
                case ParticleSystemTask.PSTask.HitFlash: particleBatch.HitFlash(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.ConeTail: particleBatch.ConeTail(pPSTask_.EmitPosition - this.origin, pPSTask_.AuxVector, pPSTask_.TargetPosition, pPSTask_.StartColor, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.CoronaTail: particleBatch.CoronaTail(pPSTask_.EmitPosition - this.origin, pPSTask_.AuxVector, pPSTask_.TargetPosition, pPSTask_.StartColor, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.SmokeTail: particleBatch.SmokeTail(pPSTask_.EmitPosition - this.origin, pPSTask_.AuxVector, pPSTask_.StartColor, pPSTask_.DT, pPSTask_.Count); break;
                case ParticleSystemTask.PSTask.SparkTail: particleBatch.SparkTail(pPSTask_.EmitPosition - this.origin, pPSTask_.AuxVector, pPSTask_.TargetPosition, pPSTask_.StartColor, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.FlameTail: particleBatch.FlameTail(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor, pPSTask_.DT, pPSTask_.Count); break;
                case ParticleSystemTask.PSTask.ExplosionCore: particleBatch.ExplosionCore(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor, pPSTask_.EndColor, pPSTask_.DT, pPSTask_.Count); break;
                case ParticleSystemTask.PSTask.ExplosionFlames: particleBatch.ExplosionFlames(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor, pPSTask_.EndColor, pPSTask_.DT, pPSTask_.Count); break;
                case ParticleSystemTask.PSTask.ExplosionSmokeDense: particleBatch.ExplosionDenseSmoke(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor, pPSTask_.DT, pPSTask_.Count); break;
                case ParticleSystemTask.PSTask.ExplosionSmokeMedium: particleBatch.ExplosionMediumSmoke(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor, pPSTask_.DT, pPSTask_.Count); break;
                case ParticleSystemTask.PSTask.ExplosionSmokeAccent: particleBatch.ExplosionAccentSmoke(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor, pPSTask_.DT, pPSTask_.Count); break;

                case ParticleSystemTask.PSTask.EmitMine_Tip: particleBatch.EmitMine_Tip(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor, pPSTask_.EndColor, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.EmitBeamContactPoint: particleBatch.EmitBeamContactPoint(pPSTask_.Count, pPSTask_.EmitPosition - this.origin, pPSTask_.AuxVector, pPSTask_.StartColor, pPSTask_.EndColor); break;
                // All three vectors are made origin-relative here, unlike the other cases.
                case ParticleSystemTask.PSTask.ArcingBolt: particleBatch.EmitArcingBolt(pPSTask_.Count, pPSTask_.EmitPosition - this.origin, pPSTask_.TargetPosition - this.origin, pPSTask_.AuxVector - this.origin, pPSTask_.StartColor, pPSTask_.EndColor, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.EmitMineBurst: particleBatch.EmitMineBurst(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor); break;

                case ParticleSystemTask.PSTask.ShootingStar: particleBatch.ShootingStar(pPSTask_.EmitPosition - this.origin, pPSTask_.TargetPosition); break;
                case ParticleSystemTask.PSTask.PistolBolt: particleBatch.PistolBolt(pPSTask_.EmitPosition - this.origin, pPSTask_.TargetPosition, pPSTask_.StartColor, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.BoltHit: particleBatch.BoltHit(pPSTask_.EmitPosition - this.origin, pPSTask_.StartColor); break;
                case ParticleSystemTask.PSTask.RifleBolt: particleBatch.RifleBolt(pPSTask_.EmitPosition - this.origin, pPSTask_.TargetPosition, pPSTask_.StartColor, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.MachineGunBolt: particleBatch.MachineGunBolt(pPSTask_.EmitPosition - this.origin, pPSTask_.TargetPosition, pPSTask_.StartColor, pPSTask_.DT); break;

                case ParticleSystemTask.PSTask.RocketBolt: particleBatch.RocketBolt(pPSTask_.EmitPosition - this.origin, pPSTask_.TargetPosition, pPSTask_.StartColor, pPSTask_.DT); break;
                case ParticleSystemTask.PSTask.RocketTale: particleBatch.RocketTale(pPSTask_.EmitPosition - this.origin, pPSTask_.TargetPosition - this.origin, pPSTask_.DT); break;

                case ParticleSystemTask.PSTask.BulletHit: particleBatch.BulletHit(pPSTask_.EmitPosition - this.origin, pPSTask_.TargetPosition, pPSTask_.StartColor, pPSTask_.DT); break;
            }
        }
    }
}
