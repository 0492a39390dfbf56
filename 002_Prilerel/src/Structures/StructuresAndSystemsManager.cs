/*
 * Coordinates a structure system and an air flow system and feeds both the same queue of world
 * changes. LogChange appends under _changeQueueLock. Update drains the queue by swapping buffers,
 * then applies each entry to both systems under _systemLock, which also guards the query methods.
 * InitializeSystems must run before the first Update. Update initializes both systems once, then
 * updates them whenever more than half a second has passed.
 */
using System;
using Prilerel.Primitive;
using Prilerel.World;
using Prilerel.World.FlowSystems;
using ZalbeTo;

namespace Prilerel.Structures
{
    public class StructuresAndSystemsManager
    {
        // Public fields.
        public FlowSystem DuctAndAirSystem;
        public StructureSystem Structures;

        // Protected fields.
        protected ChangeQueueEntry[] _changeQueue = new ChangeQueueEntry[100];
        /// <summary>
        /// With two buffers, ProcessChanges can take the filled one and apply it outside the queue
        /// lock while new changes go into the other.
        /// </summary>
        protected ChangeQueueEntry[] _changeQueueSwap = new ChangeQueueEntry[100];
        protected int _changeQueueIndex = 0;
        protected object _changeQueueLock = new object();
        protected object _systemLock = new object();

        // Private fields.
        private DateTime _lastTime = DateTime.Now;
        private Boolean inLock = false;
        private Boolean initialized = false;

        // Public methods.
        /// <summary>Constructor</summary>
        public StructuresAndSystemsManager() { }

        public void InitializeSystems(StructureSystem structureSystem)
        {
            Structures = structureSystem;
            DuctAndAirSystem = new AirSystem(FlowSystem.FlowSystemType.AIR, structureSystem);
        }

        public void Update()
        {
            if (!initialized)
            {
                lock (_systemLock)
                {
                    Structures.InitializeSystem();
                    DuctAndAirSystem.InitializeSystem();
                }
                initialized = true;
            }

            ProcessChanges();

            // update every half second
            float elapsedTime = (float)((DateTime.Now - _lastTime).TotalSeconds);
            // The systems receive the real elapsed seconds, so a late tick passes for example 0.7
            // rather than 0.5.
            if (elapsedTime > 0.5f)
            {
                _lastTime = DateTime.Now;

                Structures.Update(elapsedTime);
                DuctAndAirSystem.Update(elapsedTime);
            }
        }

        // Protected methods.
        protected void ProcessChanges()
        {
            if (_changeQueueIndex == 0)
                return;

            int count = 0;

            lock (_changeQueueLock)
            {
                ChangeQueueEntry[] swapChangeQueue = _changeQueueSwap;
                // After the swap, _changeQueueSwap holds the filled entries with count giving how
                // many, and the old swap buffer becomes the write buffer starting at index 0.
                _changeQueueSwap = _changeQueue;
                _changeQueue = swapChangeQueue;

                count = _changeQueueIndex;
                _changeQueueIndex = 0;
            }

            lock (_systemLock)
            {
                // While this flag is set, GetIdAndFlowStats returns 0 at once instead of waiting,
                // unless the caller forces the lock.
                inLock = true;

                for (int i = 0; i < count; ++i)
                {
                    ChangeQueueEntry entry = _changeQueueSwap[i];

                    Structures.ProcessChange(entry);

                    DuctAndAirSystem.ProcessChange(entry);
                }

                inLock = false;
            }
        }

        public void LogChange(int worldX, int worldY, int worldZ, byte type)
        {
            lock (_changeQueueLock)
            {
                // The buffer grows before it is full. With 100 slots and an index of 99 it is
                // copied into a new array of 119. Only the active buffer grows, so the two buffers
                // can end up different sizes.
                if (_changeQueueIndex + 1 >= _changeQueue.Length)
                {
                    ChangeQueueEntry[] tempQueue = new ChangeQueueEntry[_changeQueueIndex + 20];
                    Array.Copy(_changeQueue, tempQueue, _changeQueueIndex);
                    _changeQueue = tempQueue;
                }

                _changeQueue[_changeQueueIndex].position = new Vector3i(worldX, worldY, worldZ);
                _changeQueue[_changeQueueIndex].type = type;

                _changeQueueIndex++;
            }
        }

        public Structure FindStructure(Vector3i position)
        {
            lock (_systemLock)
            {
                return Structures.FindStructure(position);
            }
        }

        public int GatherValidStructuresCount(VoxelType structType)
        {
            lock (_systemLock)
            {
                return Structures.GatherValidStructuresCount(structType);
            }
        }

        public int GatherValidStructuresCount(VoxelType structType, int radius, Vector3i pos)
        {
            lock (_systemLock)
            {
                return Structures.GatherValidStructuresCount(structType, radius, pos);
            }
        }

        public byte GetIdAndFlowStats(FlowSystem.FlowSystemType type, Vector3i position, ref int flowSystemID, ref StructFlowData flowStats, bool forceLock)
        {
            if (inLock && !forceLock)
                return 0;

            lock (_systemLock)
            {
                switch (type)
                {
                    // Only AIR is handled, and any other type falls through to return 0.
                    case FlowSystem.FlowSystemType.AIR:
                        return DuctAndAirSystem.GetIdAndFlowStats(position, ref flowSystemID, ref flowStats);
                }
            }

            return 0;
        }
    }
}
