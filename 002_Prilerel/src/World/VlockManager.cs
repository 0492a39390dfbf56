/*
 * Runs one unit of background chunk work per DoWork pass, taking the first task found in a fixed
 * priority order: face building, internal light propagation, air processing, terrain generation,
 * then the child data manager's generation queue. Every handled task is passed on to the finalize
 * queue of the manager it came from. DoWork returns true when it handled a task and false when
 * every queue was empty. WakeUp sets the event that DoWork resets at the start of each pass. The
 * two position lists are shared scratch space, cleared and refilled for each generated block.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Messaging;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using Prilerel.TerrainSystem;

namespace Prilerel.World
{
    public class VlockManager : ManagerBase
    {
        private VDataManager dataManager;
        private GraphicsDevice graphicsDevice;
        private VertexLightProcessor vertexLightProcessor;
        private TerrainGenerator terrainGenerator;
        private ChunkFaceBuilder bufferBuilder;
        private VET_TerrainSystem terrainSystem;
        /// <summary>
        /// Filled by Generate and then read by ApplyLog and SyncItems. Both lists are cleared
        /// before each generation so positions from one block never carry over into the next.
        /// </summary>
        private List<Vector3i> generatedPositions = new List<Vector3i>();
        private List<Vector3i> loggedPositions = new List<Vector3i>();

        public VlockManager(GraphicsDevice graphics, bool threaded, VDataManager dataManager, int afinity_xbox, TerrainGenerator generator, VET_TerrainSystem terrainSystem)
            : base("VlockManager", threaded, afinity_xbox)
        {
            this.graphicsDevice = graphics;
            this.dataManager = dataManager;
            this.terrainGenerator = generator;
            this.terrainSystem = terrainSystem;
            this.vertexLightProcessor = new VertexLightProcessor();
            this.bufferBuilder = new ChunkFaceBuilder();
        }

        public void WakeUp()
        {
            this.m_arEvent.Set();
        }

        protected override bool DoWork()
        {
            // Reset before the queues are checked, so a WakeUp that comes while they are checked
            // is kept and the worker does not wait with a task queued.
            this.m_arEvent.Reset();
            // Buffer building is checked first, so chunks awaiting faces are served before any
            // lighting or generation work.
            VLockData data = this.dataManager.VBuffQueue.DeQueueTask();
            if (data != null)
            {
                foreach (VChunk chunk in data.Chunks)
                {
                    if (chunk.Dirty)
                    {
                        // The single | evaluates both sides, so glass faces are built even when
                        // the solid build returns true; with || they would be skipped. Example:
                        // solid true, glass false means both run and VNeedSwap is set.
                        if (this.bufferBuilder.BuildSolidFaces(this.graphicsDevice, this.dataManager, chunk) | this.bufferBuilder.BuildGlassFaces(this.graphicsDevice, this.dataManager, chunk))
                        {
                            chunk.VNeedSwap = true;
                        }
                        else
                        {
                            chunk.VBuffersSet = true;
                        }
                        // Dirty is cleared on both branches, so the chunk is not rebuilt on a
                        // later pass unless it is marked again.
                        chunk.Dirty = false;
                    }
                }
                // The block is finalized even when none of its chunks were dirty.
                this.dataManager.FinalizeQueue.QueueTask(data);
                return true;
            }
            data = this.dataManager.PropLightQueue.DeQueueTask();
            if (data != null)
            {
                this.vertexLightProcessor.PropInternal(this.dataManager, data);
                this.dataManager.FinalizeQueue.QueueTask(data);
                return true;
            }
            data = this.dataManager.PropAirQueue.DeQueueTask();
            if (data != null)
            {
                this.vertexLightProcessor.ProcessAir(this.dataManager, data);
                this.dataManager.FinalizeQueue.QueueTask(data);
                return true;
            }
            data = this.dataManager.GenQueue.DeQueueTask();
            if (data != null)
            {
                data.Action = VLockData.VLOCK_ACTION.GENERATING;
                this.generatedPositions.Clear();
                this.loggedPositions.Clear();
                // The order matters: Generate records positions, ApplyLog works from them and
                // fills loggedPositions, SyncItems takes both lists, and light heights are set
                // only on the finished terrain. HasData is set only after all of these steps.
                this.terrainGenerator.Generate(data, this.generatedPositions);
                VLockChangeLog.ApplyLog(data, this.generatedPositions, this.loggedPositions);
                this.terrainSystem.SyncItems(data, this.generatedPositions, this.loggedPositions);
                VertexLightProcessor.SetLightHeights(data);
                data.HasData = true;
                this.dataManager.FinalizeQueue.QueueTask(data);
                return true;
            }
            // The child's generation queue is served only when all of this manager's own queues
            // are empty, and its result goes to the child's finalize queue.
            if (this.dataManager.ChildDataManager != null)
            {
                data = this.dataManager.ChildDataManager.GenQueue.DeQueueTask();
                if (data != null)
                {
                    data.Action = VLockData.VLOCK_ACTION.GENERATING;
                    this.generatedPositions.Clear();
                    this.loggedPositions.Clear();
                    this.terrainGenerator.Generate(data, this.generatedPositions);
                    VLockChangeLog.ApplyLog(data, this.generatedPositions, this.loggedPositions);
                    this.terrainSystem.SyncItems(data, this.generatedPositions, this.loggedPositions);
                    VertexLightProcessor.SetLightHeights(data);
                    data.HasData = true;
                    this.dataManager.ChildDataManager.FinalizeQueue.QueueTask(data);
                    return true;
                }
            }
            // No queue held a task on this pass.
            return false;
        }
    }
}
