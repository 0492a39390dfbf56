/*
 * Base world store that keeps column blocks of voxel data in a square ring buffer of _XZSize by
 * _XZSize slots, indexed by world X and Z after masking and shifting by 4. The lookup methods
 * resolve a world coordinate to its slot and forward the call to the block there. An empty slot
 * holds the shared ErrorVlock rather than null. BuildRenderList gathers drawable chunks, sorts
 * them and publishes them under a lock; GetRenderList hands them to the renderer by swapping
 * lists, and PostRenderSwap must run once that list has been walked. Generation, queueing and
 * voxel reads are left to subclasses, and the base versions do nothing or return 0.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;

namespace Prilerel.World
{
    #region VDataManager.cs class def
    public class VDataManager
    {
        /// <summary>
        /// Flat array of _XZSize * _XZSize slots; slot (x, z) lives at x + z * _XZSize.
        /// </summary>
        protected VLockData[] _VlockBuffer;
        /// <summary>
        /// A single shared instance fills every empty slot, so ErrorVlock checks mark slots with no
        /// loaded data.
        /// </summary>
        protected VLockData ErrorVlock;

        public VDataChildManager ChildDataManager;

        //World size bound members
        protected int _XZSize;
        protected int _XZMask;
        protected int _XZShift;
        protected int _VlckXZMask;

        protected bool m_initialLoadComplete;
        protected bool m_initialLoadQueued;

        protected long m_RAMUsage;

        protected bool isFreshList;

        #region Management implementations of PlyaerBounds Check system
        /// <summary>
        /// The base store has no worker queues and reports 0.
        /// </summary>
        public virtual int WorkerQueuesLength { get { return 0; } }
        #endregion

        #region Initialization and the loading screen

        private float initialLoadProgress;
        public float InitialLoadProgress { get { return this.initialLoadProgress; } protected set { this.initialLoadProgress = value; } }

        //Boolean use to determine whether initial world caching has
        //been completed or not.
        public bool InitialLoadComplete { get { return this.m_initialLoadComplete; } }
        //Reset a world for new load
        public void ResetInitialLoad() { this.m_initialLoadComplete = false; }

        #endregion

        public long RAM { get { return this.m_RAMUsage; } }

        #region Update Queues
        public VLockTaskQueue GenQueue = new VLockTaskQueue();
        public VLockTaskQueue PropLightQueue = new VLockTaskQueue();
        public VLockTaskQueue PropAirQueue = new VLockTaskQueue();
        public VLockTaskQueue VBuffQueue = new VLockTaskQueue();
        public VLockTaskQueue FinalizeQueue = new VLockTaskQueue();
        public VLockTaskQueue _emptyVLockQueue = new VLockTaskQueue();
        public VLockTaskQueue _flushQueue = new VLockTaskQueue();
        #endregion

        protected Frustrum m_viewFrustrum = new Frustrum();
        protected Vector3 vMaxOffset = new Vector3(16.0f, 128.0f, 16.0f);
        protected Vector3 cMaxOffset = new Vector3(16.0f, 16.0f, 16.0f) * 0.5f;
        protected BoundingBox bb = new BoundingBox();

        #region Render List members
        protected readonly object m_renderListLock = new object();
        protected RenderList m_swapArray = new RenderList();
        protected RenderList m_renderList = new RenderList();
        #endregion

        public VDataManager()
        {

        }

        public virtual void Initialize(){}

        #region World Data Manipulation/Retrieval Methods
        public byte GetVoxel(Vector3i worldPosition)
        {
            return GetVoxel(worldPosition.X, worldPosition.Y, worldPosition.Z);
        }

        /// <summary>
        /// The base store holds no voxel data and returns 0 for every position.
        /// </summary>
        public virtual byte GetVoxel(int worldX, int worldY, int worldZ)
        {
            return (byte)0;
        }

        public virtual void FillVBufferLookups(ref byte[][] vTypes, ref ushort[][] light, ref byte[][] radiation, ref VLockData[] vlocks, VLockData centerVlock)
        {
        }

        /// <summary>
        /// A slot is reused by several world columns, so the position is valid only if the block
        /// stored there has the same block coordinates and is not the error block. For example,
        /// with a mask of 127, worldX 37 selects slot column (37 &amp; 127) &gt;&gt; 4 = 2 and
        /// requires VLockX == 37 &gt;&gt; 4 = 2.
        /// </summary>
        public bool ValidWorldPosition(int worldX, int worldY, int worldZ)
        {
            int index = (worldX & _XZMask) >> 4;
            int index1 = (worldZ & _XZMask) >> 4;
            int lockX = _VlockBuffer[index + index1 * _XZSize].VLockX;
            int lockZ = _VlockBuffer[index + index1 * _XZSize].VLockZ;

            return lockX == (worldX >> 4) && lockZ == (worldZ >> 4) && !_VlockBuffer[index + index1 * _XZSize].ErrorVlock;
        }

        /// <summary>
        /// Does no ownership check, unlike ValidWorldPosition, so a position whose slot holds
        /// another column reads that column's data.
        /// </summary>
        public ushort GetLight(int worldX, int worldY, int worldZ)
        {
            int index = (worldX & _XZMask) >> 4;
            int index1 = (worldZ & _XZMask) >> 4;
            return _VlockBuffer[index + index1 * _XZSize].GetLight(worldX, worldY, worldZ);
        }

        public byte GetRadiation(int worldX, int worldY, int worldZ)
        {
            int index = (worldX & _XZMask) >> 4;
            int index1 = (worldZ & _XZMask) >> 4;
            return _VlockBuffer[index + index1 * _XZSize].GetRadiation(worldX, worldY, worldZ);
        }

        public byte AirPressureAt(int worldX, int worldY, int worldZ)
        {
            int index = (worldX & _XZMask) >> 4;
            int index1 = (worldZ & _XZMask) >> 4;
            return _VlockBuffer[index + index1 * _XZSize].GetAirPressure(worldX, worldY, worldZ);
        }

        public byte GetVoxelLight(int worldX, int worldY, int worldZ, ref ushort light)
        {
            int index = (worldX & _XZMask) >> 4;
            int index1 = (worldZ & _XZMask) >> 4;
            return _VlockBuffer[index + index1 * _XZSize].GetVoxelLight(worldX, worldY, worldZ, ref light);
        }

        public int GetLitHeight(int worldX, int worldZ)
        {
            int index = (worldX & _XZMask) >> 4;
            int index1 = (worldZ & _XZMask) >> 4;
            // Passes the world coordinates, not the ring slot indices.
            return _VlockBuffer[index + index1 * _XZSize].GetTerrainHeight(worldX, worldZ);
        }

        /// <summary>
        /// Error slots are skipped in the loop because they share one ErrorVlock, which is cleared
        /// once afterwards. After this, the buffers and render lists are null, so lookups and
        /// render-list calls fail until they are rebuilt.
        /// </summary>
        public virtual void Flush()
        {
            for (int index = 0; index < _XZSize * _XZSize; ++index)
            {
                if (!this._VlockBuffer[index].ErrorVlock)
                {
                    this._VlockBuffer[index].Clear();
                    this._VlockBuffer[index] = (VLockData)null;
                }
            }

            this.ErrorVlock.Clear();
            this.ErrorVlock = (VLockData)null;
            this._VlockBuffer = (VLockData[])null;

            m_swapArray = null;
            m_renderList = null;

            GenQueue.Flush(0);
            PropLightQueue.Flush(0);
            PropAirQueue.Flush(0);
            VBuffQueue.Flush(0);
            FinalizeQueue.Flush(0);
            _emptyVLockQueue.Flush(0);
            _flushQueue.Flush(0);
        }

        /// <summary>
        /// ErrorVlock is counted once, then only real, non-null blocks are added, so the shared
        /// error block is not counted per slot; the empty-block queue is added last.
        /// </summary>
        protected virtual long UpdateRAMUsage()
        {
            long total_ram_usage = this.ErrorVlock.GetRAMUsage();

            #region calculate and update data cell ram usage
            for (int i = 0; i < _XZSize * _XZSize; i++)
            {
                if (_VlockBuffer[i] != null && !_VlockBuffer[i].ErrorVlock) total_ram_usage += this._VlockBuffer[i].GetRAMUsage();

                
            }
            #endregion

            total_ram_usage += this._emptyVLockQueue.RAMUsage();
            this.m_RAMUsage = total_ram_usage;
            return total_ram_usage;
        }

        /// <summary>
        /// Shifting the block coordinate left by 4 turns it into a world coordinate, so it maps to
        /// the same slot as ValidWorldPosition. On a miss, vlock is set to null and false is
        /// returned.
        /// </summary>
        public bool ContainsVlock(int vlckX, int vlckZ, ref VLockData vlock)
        {
            int index = (vlckX << 4 & this._XZMask) >> 4;
            int index1 = (vlckZ << 4 & this._XZMask) >> 4;
            VLockData vlockData = this._VlockBuffer[index + index1 * this._XZSize];
            bool flag = vlockData.ErrorVlock || vlockData.VLockX != vlckX || vlockData.VLockZ != vlckZ;
            if (flag)
                vlock = (VLockData)null;
            else
                vlock = vlockData;
            return !flag;
        }

        /// <summary>
        /// A block is released only when neither its light nor voxel data is locked and its Action
        /// is 0; its slot then points at ErrorVlock. Any other state leaves the slot alone and
        /// returns false.
        /// </summary>
        public bool ReleaseVLock(VLockData vd)
        {
            if (!vd.LockLightData && !vd.LockVoxelData)
            {
                if (vd.Action != (byte)0)
                    return false;
                int index = vd.VLockX & _VlckXZMask;
                int index1 = vd.VLockZ & _VlckXZMask;
                this._VlockBuffer[index + index1 * this._XZSize] = this.ErrorVlock;
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Queues world data tasks for processing.
        /// </summary>
        /// <param name="viewState">A player's current view cone.</param>
        /// <param name="shuttingDown">A value indicating whether the game is shutting down.</param>
        public virtual void QueueTasks(PlayerViewState viewState, bool shuttingDown, List<SetVoxelCommand> activeCommands, List<SetAirPropogationCommand> activeAirCommands, WorldAvatarListSnapShot avatars)
        {
 
        }

        #region RenderList stuff
        /// <summary>
        /// Builds a render list of all Vchunks with valid vertex/index buffers
        /// and sorts them.
        /// </summary>
        /// <param name="viewState">player's current view cone</param>
        protected void BuildRenderList(PlayerViewState viewState)
        {
            this.m_swapArray.Clear();

            // Every slot is walked, error slots included, and each block has exactly 8 chunks.
            for (int vz = 0; vz < this._XZSize; ++vz)
            {
                for (int vx = 0; vx < this._XZSize; ++vx)
                {
                    VLockData vlock = this._VlockBuffer[vx + vz * this._XZSize];

                    for (int i = 0; i < 8; ++i)
                    {
                        VChunk chunk = vlock.Chunks[i];

                        // A chunk qualifies if its buffers are set and it has a vertex face buffer
                        // or glass index buffer, or if it is waiting for a swap.
                        if (
                            (chunk.VBuffersSet && (chunk.renderVertexFaceBuffer != null || chunk.renderIndexFaceBufferGlass != null)) 
                            || chunk.VNeedSwap
                        )
                        {
                            // cMaxOffset is (8,8,8), so distance is taken to an offset point of
                            // the chunk. For example, a chunk at (32,0,0) seen from the origin
                            // gives p = (40,8,8) and RenderDistance2 = 1600 + 64 + 64 = 1728.
                            Vector3 p = (chunk.Position - viewState.Position) + cMaxOffset;
                            chunk.RenderDistance2 = p.LengthSquared();
                            m_swapArray.Add(chunk);
                        }                        
                    }
                }
            }

            // Sorted before the lock so that renderers waiting on GetRenderList are blocked only
            // for the swap.
            m_swapArray.Sort();

            lock (m_renderListLock)
            {
                // Cleared before the swap so that the list left behind in m_swapArray holds no
                // stale chunks for the next build.
                m_renderList.Clear();
                m_renderList.Swap(m_swapArray);

                isFreshList = true;
            }
        }

        /// <summary>
        /// Swaps the latest sorted list of Vchunks to be rendered into the given list.
        /// </summary>
        /// <param name="renderList">the list that receives the VChunks</param>
        public void GetRenderList(ref RenderList renderList)
        {
            lock (m_renderListLock)
            {
                // With no new build since the last call, the caller's list is left untouched and
                // keeps the previous chunks.
                if (!isFreshList) return;

                // After the swap, m_renderList holds the caller's old chunks, which are then
                // cleared.
                renderList.Swap(m_renderList);
                m_renderList.Clear();
                isFreshList = false;
            }
        }

        /// <summary>
        /// This method must be called after the system has iterated over a render
        /// list acquired through the use of the GetRenderList() mthod.
        /// </summary>
        /// <param name="renderList">the list resulting from a call to the GetRenderList() method</param>
        public void PostRenderSwap(ref RenderList renderList)
        {
            // Each chunk in the list gets its PostRenderSwap call, and only after that are the
            // empty-block and flush queues swapped.
            for (int i = 0; i < renderList._position; i++) renderList._renderList[i].PostRenderSwap();

            _emptyVLockQueue.SwapAndFlush(this._flushQueue);
        }
        #endregion
    }
    #endregion
}
