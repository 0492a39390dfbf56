/*
 * Keeps a set of VLockData columns, each keyed by its 16-voxel X/Z cell as z * 16000 + x, and
 * drives their life cycle on each QueueTasks call. That call first returns locks from
 * FinalizeQueue to the idle state. It then routes voxel and air commands to the lock that holds
 * each position. Next, for every avatar it applies queued voxel changes to idle locks in the 3x3
 * cells around it and claims or allocates locks for empty cells. Finally, it sends idle locks that
 * are no longer near any avatar to the parent's flush queue. New locks come from the parent's
 * empty pool and wait on GenQueue while they are marked GENERATING.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using Prilerel.TerrainSystem;

#endregion

namespace Prilerel.World
{
    //This Class Stores the Data Blocks handled by one child of the VDataManager and keeps track of their RAM usage.
    public class VDataChildManager
    {
        //this dictionary maps locations to vlock data - providing incredibly fast lookup for this system. 
        private Dictionary<long, VLockData> vlockDataMap = new Dictionary<long, VLockData>();
        /// <summary>
        /// Gives access to the shared empty-lock pool, the flush queue and lookups of locks held
        /// elsewhere.
        /// </summary>
        private VDataManager _parent;

        /// <summary>
        /// New locks go onto GenQueue. Locks placed on FinalizeQueue are set back to NONE at the
        /// start of the next QueueTasks.
        /// </summary>
        public VLockTaskQueue GenQueue = new VLockTaskQueue();
        public VLockTaskQueue FinalizeQueue = new VLockTaskQueue();

        /// <summary>
        /// Counts only locks waiting on GenQueue.
        /// </summary>
        public int WorkerQueuesLength
        {
            get { return GenQueue.Length; }
        }

        public VDataChildManager(VDataManager parent)
        {
            _parent = parent;
        }

        public byte GetVoxel(int worldX, int worldY, int worldZ)
        {
            // The arithmetic shift gives floor division by 16. World (37, y, 50) lands in cell (2,
            // 3), with key 3 * 16000 + 2 = 48002, and world x = -1 lands in cell -1.
            var vlockCornerX = worldX >> 4;
            var vlockCornerZ = worldZ >> 4;

            long searchLocation = vlockCornerZ * 16000 + vlockCornerX;

            VLockData vd;
            if (vlockDataMap.TryGetValue(searchLocation, out vd))
                return vd.GetVoxel(worldX, worldY, worldZ);

            // 254 is returned for any position whose column this child does not hold. Y is not
            // checked here.
            return 254;
        }

        public byte GetVoxel(Vector3i worldPosition)
        {
            var vlockCornerX = worldPosition.X >> 4;
            var vlockCornerZ = worldPosition.Z >> 4;

            long searchLocation = vlockCornerZ * 16000 + vlockCornerX;

            VLockData vd;
            if (vlockDataMap.TryGetValue(searchLocation, out vd))
                return vd.GetVoxel(worldPosition.X, worldPosition.Y, worldPosition.Z);

            return 254;
        }

        //Clear All Data. called by the parent manager.
        public void Flush()
        {
            // Each lock's data is cleared before the map is emptied. The locks are not returned to
            // any pool by this method.
            foreach (var vd in vlockDataMap.Values)
                vd.Clear();

            vlockDataMap.Clear();
        }

        /// <summary>
        /// Holds the total from the last UpdateRAM call, and 0 before one.
        /// </summary>
        long _ramUsage = 0;
        public long RAM { get { return _ramUsage; }}

        private long UpdateRAM()
        {
            long ram = 0;
            foreach (var vd in vlockDataMap.Values)
                ram += vd.GetRAMUsage();

            _ramUsage = ram;
            return ram;
        }

        //mark every lock that finished processing as idle
        private void FinalizeLoadedLocks()
        {
            // Draining the queue marks every lock that finished its work as idle, so it can take
            // commands and be released.
            while (FinalizeQueue.Length != 0)
            {
                var vd = FinalizeQueue.DeQueueTask();
                vd.Action = VLockData.VLOCK_ACTION.NONE;
            }
        }

        /// <summary>
        /// Queues the pending commands onto the loaded Vlocks, then loads and releases Vlocks around the avatars
        /// </summary>
        public void QueueTasks(bool shuttingDown, List<SetVoxelCommand> activeCommands, List<SetAirPropogationCommand> activeAirCommands, WorldAvatarListSnapShot avatars)
        {
            // Running this first lets locks that just finished count as idle later in this same
            // call.
            FinalizeLoadedLocks();

            //QUEUE UP THE ACTIVE COMMANDS
            foreach (var svc in activeCommands)
            {
                var tx = svc.Position.X >> 4;
                var tz = svc.Position.Z >> 4;

                // Voxel commands with no lock in this child are finalized at once, so they never
                // stay pending.
                long searchLocation = tz * 16000 + tx;

                VLockData vd;
                if (vlockDataMap.TryGetValue(searchLocation, out vd))
                    vd.PushSetVoxelCommand(svc);
                else
                    svc.FinalizeCommand(); // There is No Lock to be Processed by -> just finalize this Command
            }

            //QUEUE UP THE ACTIVE AIR PROPOGATION COMMANDS
            foreach (var aProp in activeAirCommands)
            {
                // Air commands with no lock in this child are dropped, not finalized.
                SetAirPropogationCommand ac = aProp;

                var tx = ac.Position.X >> 4;
                var tz = ac.Position.Z >> 4;

                long searchLocation = tz * 16000 + tx;

                VLockData vd;
                if (vlockDataMap.TryGetValue(searchLocation, out vd))
                    vd.PushSetAirCommand(ac);
            }

            if (avatars != null)
                ProcessAvatars(avatars, shuttingDown);

            ProcessLocks(avatars, shuttingDown);
        }

        /// <summary>
        /// A buffer reused across cells; PopSetVoxelCommands fills it by ref, and it is cleared
        /// after each use.
        /// </summary>
        List<SetVoxelCommand> localCommands = new List<SetVoxelCommand>();

        //go through avatar location and see if any are within 1 vlock of the center
        private void ProcessAvatars(WorldAvatarListSnapShot currentAvatars, bool shuttingDown)
        {
            // Only avatars with CacheLocationInWorld set are used. An avatar at x = 40, z = -5 is
            // in cell (2, -1), so cells x 1 to 3 and z -2 to 0 are checked.
            for (int i = 0; i < currentAvatars.Length; i++)
            {
                if (currentAvatars.UnsafeAccess(i).CacheLocationInWorld == false)
                    continue;

                Vector3i lookatLocation = new Vector3i(currentAvatars.UnsafeAccess(i).Position);


                for (int zPrime = -1; zPrime <= 1; zPrime++)
                {
                    var tz = (lookatLocation.Z >> 4) + zPrime;

                    for (int xPrime = -1; xPrime <= 1; xPrime++)
                    {
                        var tx = (lookatLocation.X >> 4) + xPrime;

                        long searchLocation = tz * 16000 + tx;

                        VLockData vd;
                        if (vlockDataMap.TryGetValue(searchLocation, out vd))
                        {
                            // Commands are applied only to idle locks. A lock still generating
                            // keeps its commands until a later call.
                            if (vd.Action == VLockData.VLOCK_ACTION.NONE)
                            {
                                #region Process Loaded Command Queue

                                //Process All Commands
                                if (vd.PendingSetVoxelCommands > 0)
                                {
                                    vd.PopSetVoxelCommands(ref localCommands);

                                    //continue if there are no commands
                                    if (localCommands.Count == 0) 
                                        continue;

                                    // Each command is applied to the voxel data and then
                                    // finalized. IsLit is cleared once a batch has been applied.
                                    foreach (var cmd in localCommands)
                                    {
                                        ProcessSetVoxelCommand(cmd, vd);
                                        cmd.FinalizeCommand();
                                    }

                                    localCommands.Clear();
                                    vd.IsLit = false;
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            // While shutting down, cells with no lock are neither claimed nor
                            // allocated.
                            if (shuttingDown)
                                continue;

                            #region GET ANY FINALIZED LOCKS REMAINING IN THE WORLD
                            // The else below belongs to the ContainsVlock test, so a new lock is
                            // allocated only when the parent reports none. A lock the parent holds
                            // that has no removal request is left alone, and the cell stays empty
                            // here.
                            VLockData foundVlock = null;
                            if (_parent.ContainsVlock(tx, tz, ref foundVlock))
                            {
                                if (foundVlock.RemoveRequested)
                                { 
                                    if(_parent.ReleaseVLock(foundVlock))
                                    {
                                        searchLocation = foundVlock.VLockZ * 16000 + foundVlock.VLockX;
                                        foundVlock.RemoveRequested = false;
                                        vlockDataMap[searchLocation] = foundVlock;

                                    }
                                }
                            }
                                
                            #endregion
                            else
                            {
                                //allocate a new lock and queue it for generation
                                var newVlock = _parent._emptyVLockQueue.DeQueueOrAllocate();
                                // Marking the lock GENERATING keeps both command processing and
                                // release away from it until it comes back through FinalizeQueue.
                                newVlock.Init(tx, tz, false);
                                newVlock.Action = VLockData.VLOCK_ACTION.GENERATING;

                                searchLocation = newVlock.VLockZ * 16000 + newVlock.VLockX;
                                vlockDataMap[searchLocation] = newVlock;

                                GenQueue.QueueTask(newVlock);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Converts the world position to an index in the lock's voxel array, which has 256 entries
        /// per Y layer and 16 per Z row. World (37, 5, 50) gives local x 5 and z 2, so the index is
        /// 1280 + 32 + 5 = 1317. Masking with 15 maps x = -1 to local 15.
        /// </summary>
        public static void ProcessSetVoxelCommand(SetVoxelCommand svc, VLockData vd)
        {
            var localX = svc.Position.X & 15;
            var localZ = svc.Position.Z & 15;
            var localY = svc.Position.Y;

            var index = (localY << 8) + (localZ << 4) + localX;
            var oldVox = vd.VoxelData[index];

            //Is this a Destroyed Voxel
            if (svc.VType == 0)
            {
                //remove any lighting effects if this is removing a light voxel
                if (VertexLightProcessor._isLight[oldVox])
                {
                    vd.RemoveLightSource(svc.Position);
                    vd.VoxelData[index] = 0;
                    return;
                }

                //no light found, proceed anyway
                vd.VoxelData[index] = 0;
                return;
            }

            //perform the actual change to the block data here
            vd.VoxelData[index] = svc.VType;

            //check for color settings
            if (VertexLightProcessor._isLight[svc.VType])
            {
                VoxLight vl;
                if (VET_TerrainSystem._voxelCodex.IsModel[svc.VType])
                {
                    vl = new VoxLight{Position= svc.Position, VoxType = svc.VType, Color = svc.Color};
                    vd.SetLightSource(vl);
                    return;
                }

                vl = new VoxLight { Position = svc.Position, VoxType = svc.VType, Color = new Vector3b(VertexLightProcessor._lightColors[svc.VType]) };
                vd.SetLightSource(vl);
            }
        }

        //go through all loaded locks and move any out of range to the dispose queue
        private void ProcessLocks(WorldAvatarListSnapShot activeAvatars, bool forceLocksToFlush)
        {
            //go through each vlock
            foreach (var key in vlockDataMap.Keys)
            {
                VLockData vd = vlockDataMap[key];

                bool removeLock = true;
                //check if the lock is within 1 of one or more avatars
                for (var index = 0; index < activeAvatars.Length; index++)
                {
                    if (activeAvatars.UnsafeAccess(index).CacheLocationInWorld == false)
                        continue;

                    var lookAtLocation = activeAvatars.UnsafeAccess(index).Position;
                    var dx = ((int)lookAtLocation.X >> 4) - vd.VLockX;
                    var dz = ((int)lookAtLocation.Z >> 4) - vd.VLockZ;

                    if (dx * dx <= 1 && dz * dz <= 1)
                    {
                        removeLock = false;
                        break;
                    }
                }

                // A forced flush ignores avatar range, but it still releases only idle locks with
                // no pending commands.
                if (removeLock || forceLocksToFlush)
                {
                    //only idle locks can be released
                    if (vd.Action == VLockData.VLOCK_ACTION.NONE)
                    {
                        //if it has unapplied changes - keep it
                        if (vd.PendingSetVoxelCommands > 0)
                            continue;

                        //remove it
                        _parent._flushQueue.QueueTask(vd);
                        // Keys are collected and removed after the loop, because removing from a
                        // Dictionary while enumerating its Keys throws.
                        _removeKeys.Add(key);
                    }
                }
            }

            //All the Locks out of range are put on the Dispose queue, Now Remove them from the dictionary
            foreach (var key in _removeKeys)
                vlockDataMap.Remove(key);

            _removeKeys.Clear();
        }

        /// <summary>
        /// A key list reused by ProcessLocks and cleared after each pass.
        /// </summary>
        List<long> _removeKeys = new List<long>();

        /// <summary>
        /// Takes cell coordinates, not world coordinates.
        /// </summary>
        public bool ContainsVLock(int vlockCornerX, int vlockCornerZ)
        {
            long searchLocation = vlockCornerZ * 16000 + vlockCornerX;
            VLockData vd;

            return vlockDataMap.TryGetValue(searchLocation, out vd);
        }

        /// <summary>
        /// Removes the lock from this child and hands it to the caller, returning null when the
        /// cell is absent.
        /// </summary>
        public VLockData GrabVLock(int vlockCornerX, int vlockCornerZ)
        {
            long searchLocation = vlockCornerZ * 16000 + vlockCornerX;
            VLockData vd;
            vlockDataMap.TryGetValue(searchLocation, out vd);
            vlockDataMap.Remove(searchLocation);
            return vd;
        }

        public int Count
        {
            get { return vlockDataMap.Count(); }
        }
    }
}
