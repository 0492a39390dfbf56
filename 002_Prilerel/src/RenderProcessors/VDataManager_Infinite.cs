using System;
using System.Collections.Generic;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.Structures;
using Prilerel.World;
using ZalbeTo;

namespace Prilerel.RenderProcessors
{
    /// <summary>
    /// The endless world: the ring of VLocks follows the player, so VLocks that fall out of range
    /// are released and the ones coming into range are generated. Each VLock goes through
    /// generation, lighting, air and buffer building on the VlockManager workers; this class
    /// decides, once per world pass, what each VLock needs next. Bots far from the player keep
    /// the world around them through the child manager.
    /// </summary>
    public class VDataManager_Infinite : VDataManager
    {
        /// <summary>
        /// VLocks per side of the ring; a power of two.
        /// </summary>
        protected const int RING_SIZE = 16;

        /// <summary>
        /// The initial load is done when the VLocks this far from the player are ready to draw.
        /// </summary>
        protected const int INITIAL_RADIUS = 3;

        protected int _centerX;
        protected int _centerZ;

        private List<SetVoxelCommand> _childCommands = new List<SetVoxelCommand>();
        private List<SetAirPropogationCommand> _childAirCommands = new List<SetAirPropogationCommand>();
        private List<SetVoxelCommand> _localCommands = new List<SetVoxelCommand>();
        private List<SetAirPropogationCommand> _localAirCommands = new List<SetAirPropogationCommand>();

        public override int WorkerQueuesLength
        {
            get
            {
                int length = GenQueue.Length + PropLightQueue.Length + PropAirQueue.Length + VBuffQueue.Length;
                if (ChildDataManager != null)
                    length += ChildDataManager.WorkerQueuesLength;
                return length;
            }
        }

        public override void Initialize()
        {
            _XZSize = RING_SIZE;
            _XZShift = 4;
            _XZMask = (RING_SIZE << 4) - 1;
            _VlckXZMask = RING_SIZE - 1;

            ErrorVlock = new VLockData();
            ErrorVlock.Init(0, 0, true);

            _VlockBuffer = new VLockData[_XZSize * _XZSize];
            for (int i = 0; i < _VlockBuffer.Length; i++)
                _VlockBuffer[i] = ErrorVlock;

            ChildDataManager = new VDataChildManager(this);
        }

        #region World data
        /// <summary>
        /// A voxel of a VLock that is not loaded reads as ERROR; above the world is empty and
        /// below it is ERROR.
        /// </summary>
        public override byte GetVoxel(int worldX, int worldY, int worldZ)
        {
            if (worldY >= VLockData.Y_SIZE)
                return (byte)VoxelType.NONE;
            if (worldY < 0)
                return (byte)VoxelType.ERROR;

            VLockData vlock = null;
            if (ContainsVlock(worldX >> 4, worldZ >> 4, ref vlock))
                return vlock.GetVoxel(worldX, worldY, worldZ);
            if (ChildDataManager != null)
                return ChildDataManager.GetVoxel(worldX, worldY, worldZ);
            return (byte)VoxelType.ERROR;
        }

        /// <summary>
        /// Fills the 4 x 4 lookup grid of ChunkFaceBuilder: the centre VLock at (1, 1) and its
        /// neighbours around it. A neighbour without data gives the error VLock's arrays, whose
        /// voxels are ERROR.
        /// </summary>
        public override void FillVBufferLookups(ref byte[][] vTypes, ref ushort[][] light, ref byte[][] radiation, ref VLockData[] vlocks, VLockData centerVlock)
        {
            if (vlocks == null)
                vlocks = new VLockData[16];

            for (int dz = -1; dz <= 1; dz++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    VLockData vlock = null;
                    if (dx == 0 && dz == 0)
                        vlock = centerVlock;
                    else if (!ContainsVlock(centerVlock.VLockX + dx, centerVlock.VLockZ + dz, ref vlock) || !vlock.HasData)
                        vlock = ErrorVlock;

                    int index = ((dz + 1) << 2) + dx + 1;
                    vlocks[index] = vlock;
                    vTypes[index] = vlock.VoxelData;
                    light[index] = vlock.LightData;
                    radiation[index] = vlock.RadiationData;
                }
            }
        }

        public override void Flush()
        {
            if (ChildDataManager != null)
                ChildDataManager.Flush();
            base.Flush();
        }
        #endregion

        #region Ring placement
        /// <summary>
        /// The VLock coordinate that a ring slot holds: the one in range of the centre that wraps to
        /// the slot.
        /// </summary>
        protected virtual int SlotCoordinate(int slot, int center)
        {
            int low = center - (RING_SIZE >> 1);
            return low + ((slot - low) & _VlckXZMask);
        }

        /// <summary>
        /// True for the VLocks the ring should hold now.
        /// </summary>
        protected virtual bool Wanted(int vlockX, int vlockZ)
        {
            int half = RING_SIZE >> 1;
            return vlockX >= _centerX - half && vlockX < _centerX + half && vlockZ >= _centerZ - half && vlockZ < _centerZ + half;
        }
        #endregion

        public override void QueueTasks(PlayerViewState viewState, bool shuttingDown, List<SetVoxelCommand> activeCommands, List<SetAirPropogationCommand> activeAirCommands, WorldAvatarListSnapShot avatars)
        {
            _centerX = (int)Math.Floor(viewState.Position.X) >> 4;
            _centerZ = (int)Math.Floor(viewState.Position.Z) >> 4;

            FinalizeTasks();
            PlaceVlocks(shuttingDown);
            DistributeCommands(activeCommands, activeAirCommands);

            if (ChildDataManager != null)
            {
                ChildDataManager.QueueTasks(shuttingDown, _childCommands, _childAirCommands, avatars);
                _childCommands.Clear();
                _childAirCommands.Clear();
            }

            for (int i = 0; i < _VlockBuffer.Length; i++)
            {
                VLockData vlock = _VlockBuffer[i];
                if (!vlock.ErrorVlock && !vlock.RemoveRequested && vlock.Action == VLockData.VLOCK_ACTION.NONE)
                    QueueNextTask(vlock);
            }

            UpdateInitialLoad();
            BuildRenderList(viewState);
            UpdateRAMUsage();
        }

        /// <summary>
        /// Marks the VLocks the workers finished as idle. A VLock that has just been generated gets
        /// its vents as air sources and changes the light of its lit neighbours, so they are lit
        /// again.
        /// </summary>
        private void FinalizeTasks()
        {
            VLockData vlock;
            while ((vlock = FinalizeQueue.DeQueueTask()) != null)
            {
                if (vlock.Action == VLockData.VLOCK_ACTION.GENERATING)
                {
                    AddVentSources(vlock);
                    Relight(vlock, false);
                }
                vlock.Action = VLockData.VLOCK_ACTION.NONE;
            }
        }

        /// <summary>
        /// Releases the VLocks the ring no longer wants and fills their slots with the wanted ones.
        /// A VLock is first offered to the child manager (RemoveRequested) and released on a later
        /// pass if no bot took it.
        /// </summary>
        private void PlaceVlocks(bool shuttingDown)
        {
            for (int slotZ = 0; slotZ < _XZSize; slotZ++)
            {
                for (int slotX = 0; slotX < _XZSize; slotX++)
                {
                    int slot = slotX + slotZ * _XZSize;
                    VLockData vlock = _VlockBuffer[slot];
                    int vlockX = SlotCoordinate(slotX, _centerX);
                    int vlockZ = SlotCoordinate(slotZ, _centerZ);

                    if (!vlock.ErrorVlock)
                    {
                        if (vlock.VLockX == vlockX && vlock.VLockZ == vlockZ && Wanted(vlockX, vlockZ))
                        {
                            vlock.RemoveRequested = false;
                            continue;
                        }
                        if (vlock.Action != VLockData.VLOCK_ACTION.NONE)
                            continue;
                        if (ChildDataManager != null && !vlock.RemoveRequested)
                        {
                            vlock.RemoveRequested = true;
                            continue;
                        }
                        if (!ReleaseVLock(vlock))
                            continue;
                        _flushQueue.QueueTask(vlock);
                    }

                    if (shuttingDown || !Wanted(vlockX, vlockZ))
                        continue;

                    VLockData newVlock = null;
                    if (ChildDataManager != null && ChildDataManager.ContainsVLock(vlockX, vlockZ))
                        newVlock = ChildDataManager.GrabVLock(vlockX, vlockZ);
                    if (newVlock == null)
                    {
                        newVlock = _emptyVLockQueue.DeQueueOrAllocate();
                        newVlock.Init(vlockX, vlockZ, false);
                    }
                    _VlockBuffer[slot] = newVlock;
                }
            }
        }

        /// <summary>
        /// Hands each command to the VLock that holds its position; the rest go to the child
        /// manager.
        /// </summary>
        private void DistributeCommands(List<SetVoxelCommand> activeCommands, List<SetAirPropogationCommand> activeAirCommands)
        {
            for (int i = 0; i < activeCommands.Count; i++)
            {
                SetVoxelCommand command = activeCommands[i];
                VLockData vlock = null;
                if (ContainsVlock(command.Position.X >> 4, command.Position.Z >> 4, ref vlock))
                    vlock.PushSetVoxelCommand(command);
                else
                    _childCommands.Add(command);
            }

            for (int i = 0; i < activeAirCommands.Count; i++)
            {
                SetAirPropogationCommand command = activeAirCommands[i];
                VLockData vlock = null;
                if (ContainsVlock(command.Position.X >> 4, command.Position.Z >> 4, ref vlock))
                    vlock.PushSetAirCommand(command);
                else
                    _childAirCommands.Add(command);
            }
        }

        /// <summary>
        /// Gives an idle VLock its next piece of work, in order: generation, its pending edits,
        /// light, buffers, air. Light and buffers wait until every wanted neighbour has data, and
        /// edits wait until the neighbourhood is idle, because these read the neighbours.
        /// </summary>
        private void QueueNextTask(VLockData vlock)
        {
            if (!vlock.HasData)
            {
                vlock.Action = VLockData.VLOCK_ACTION.GENERATING;
                GenQueue.QueueTask(vlock);
                return;
            }

            if (vlock.PendingSetAirCommands > 0)
            {
                vlock.PopSetAirCommands(ref _localAirCommands);
                for (int i = 0; i < _localAirCommands.Count; i++)
                {
                    if (_localAirCommands[i].SAType == SetAirPropogationCommand.saType.REM_VOX)
                        vlock.RemoveAirSource(_localAirCommands[i].Position);
                    else
                        vlock.SetAirSource(_localAirCommands[i]);
                }
                _localAirCommands.Clear();
                Repressurize(vlock);
            }

            if (vlock.PendingSetVoxelCommands > 0 && NeighbourhoodIdle(vlock))
            {
                vlock.PopSetVoxelCommands(ref _localCommands);
                for (int i = 0; i < _localCommands.Count; i++)
                {
                    SetVoxelCommand command = _localCommands[i];
                    ApplyAirSource(vlock, command);
                    VDataChildManager.ProcessSetVoxelCommand(command, vlock);
                    command.FinalizeCommand();
                }
                _localCommands.Clear();
                VertexLightProcessor.SetLightHeights(vlock);
                Relight(vlock, true);
                Repressurize(vlock);
            }

            if (!NeighboursHaveData(vlock))
                return;

            if (!vlock.IsLit)
            {
                vlock.Action = VLockData.VLOCK_ACTION.PROP_LIGHT;
                PropLightQueue.QueueTask(vlock);
            }
            else if (AnyChunkDirty(vlock))
            {
                vlock.Action = VLockData.VLOCK_ACTION.GEN_VBUFFS;
                VBuffQueue.QueueTask(vlock);
            }
            else if (!vlock.IsPressurized)
            {
                vlock.Action = VLockData.VLOCK_ACTION.PROP_AIR;
                PropAirQueue.QueueTask(vlock);
            }
        }

        /// <summary>
        /// A vent placed is an air source; a vent removed stops being one.
        /// </summary>
        private static void ApplyAirSource(VLockData vlock, SetVoxelCommand command)
        {
            if (command.VType == (byte)VoxelType.VENT)
                AddVentSource(vlock, command.Position);
            else if (vlock.GetVoxel(command.Position) == (byte)VoxelType.VENT)
                vlock.RemoveAirSource(command.Position);
        }

        /// <summary>
        /// Vents come back with a generated VLock (from the change log), so they become air sources
        /// again.
        /// </summary>
        private static void AddVentSources(VLockData vlock)
        {
            for (int i = 0; i < vlock.VoxelData.Length; i++)
            {
                if (vlock.VoxelData[i] == (byte)VoxelType.VENT)
                    AddVentSource(vlock, new Vector3i((vlock.VLockX << 4) + (i & 15), i >> 8, (vlock.VLockZ << 4) + ((i >> 4) & 15)));
            }
        }

        /// <summary>
        /// The source blows at the strength VentStructure gives a vent: 15 while its structure is
        /// viable, else none until the structure's SET_VENT_STRENGTH command arrives.
        /// </summary>
        private static void AddVentSource(VLockData vlock, Vector3i position)
        {
            SetAirPropogationCommand source = new SetAirPropogationCommand() { Position = position, SAType = SetAirPropogationCommand.saType.SET_VOX };
            if (World.World.WORLD != null && World.World.WORLD.StructFlowSystem != null)
            {
                Structure vent = World.World.WORLD.StructFlowSystem.FindStructure(position);
                if (vent != null && vent.IsViable && !vent.isMined)
                    source.Strength = 15;
            }
            vlock.SetAirSource(source);
        }

        /// <summary>
        /// Marks the VLock (when self is set) and its lit neighbours to be lit again, since light
        /// crosses the borders between them.
        /// </summary>
        private void Relight(VLockData vlock, bool self)
        {
            for (int dz = -1; dz <= 1; dz++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    VLockData neighbour = null;
                    if (dx == 0 && dz == 0)
                    {
                        if (self)
                            vlock.IsLit = false;
                    }
                    else if (ContainsVlock(vlock.VLockX + dx, vlock.VLockZ + dz, ref neighbour) && neighbour.IsLit)
                    {
                        neighbour.IsLit = false;
                    }
                }
            }
        }

        /// <summary>
        /// Air spreads across the borders too, so the VLock and its neighbours get a new air pass.
        /// </summary>
        private void Repressurize(VLockData vlock)
        {
            for (int dz = -1; dz <= 1; dz++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    VLockData neighbour = null;
                    if (ContainsVlock(vlock.VLockX + dx, vlock.VLockZ + dz, ref neighbour))
                        neighbour.IsPressurized = false;
                }
            }
        }

        private bool NeighboursHaveData(VLockData vlock)
        {
            for (int dz = -1; dz <= 1; dz++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    int vlockX = vlock.VLockX + dx;
                    int vlockZ = vlock.VLockZ + dz;
                    if (!Wanted(vlockX, vlockZ))
                        continue;
                    VLockData neighbour = null;
                    if (!ContainsVlock(vlockX, vlockZ, ref neighbour) || !neighbour.HasData)
                        return false;
                }
            }
            return true;
        }

        private bool NeighbourhoodIdle(VLockData vlock)
        {
            for (int dz = -1; dz <= 1; dz++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    VLockData neighbour = null;
                    if (ContainsVlock(vlock.VLockX + dx, vlock.VLockZ + dz, ref neighbour) && neighbour.Action != VLockData.VLOCK_ACTION.NONE)
                        return false;
                }
            }
            return true;
        }

        private static bool AnyChunkDirty(VLockData vlock)
        {
            for (int i = 0; i < vlock.Chunks.Length; i++)
                if (vlock.Chunks[i].Dirty)
                    return true;
            return false;
        }

        /// <summary>
        /// The share of the VLocks near the player that are lit and built; the load is complete at
        /// the first pass where all of them are.
        /// </summary>
        private void UpdateInitialLoad()
        {
            if (m_initialLoadComplete)
                return;

            int wanted = 0;
            int ready = 0;
            for (int vz = _centerZ - INITIAL_RADIUS; vz <= _centerZ + INITIAL_RADIUS; vz++)
            {
                for (int vx = _centerX - INITIAL_RADIUS; vx <= _centerX + INITIAL_RADIUS; vx++)
                {
                    if (!Wanted(vx, vz))
                        continue;
                    wanted++;
                    VLockData vlock = null;
                    if (ContainsVlock(vx, vz, ref vlock) && vlock.IsLit && vlock.Action == VLockData.VLOCK_ACTION.NONE && !AnyChunkDirty(vlock))
                        ready++;
                }
            }

            InitialLoadProgress = wanted == 0 ? 1f : (float)ready / wanted;
            m_initialLoadComplete = ready == wanted;
        }
    }
}
