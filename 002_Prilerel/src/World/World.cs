/*
 * Runs the voxel world on a background manager loop. Game code posts the player's view state,
 * voxel edits and air-propagation commands from its own thread. Each DoWork pass swaps those
 * commands into worker lists and hands them, with the view state and an avatar snapshot, to the
 * data manager's task queue. When work is pending, the pass then wakes the two block managers. The
 * constructor publishes the instance through WORLD and Stop sets it back to null. Queries for
 * voxels, light, radiation and air pressure, and the render list fetch and swap, pass straight to
 * the data manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.GameObjects;
using Prilerel.IO;
using Prilerel.Messaging;
using Prilerel.Primitive;
using Prilerel.Structures;
using Prilerel.TerrainSystem;
using Prilerel.RenderProcessors;

namespace Prilerel.World
{
    public class World : ManagerBase
    {

        /// <summary>
        /// Set by the constructor and cleared by Stop, so it refers to the most recently built
        /// world until that world is stopped.
        /// </summary>
        public static World WORLD = null;
        static public float TIMEFACTOR = 60;
        public static float MORNINGTWILIGHTSTART = 6; //Phase Two
        public static float DAWNSTART = 7; //Phase Three
        public static float DUSKSTART = 17; //Phase Three
        public static float DARKSTART = 18; //Phase Four
        public static float MOONINTENSITY = 0.5f; //Turns Off From here to Morning Twilight

        /// <summary>
        /// Two block managers, one per terrain generator, that share the same data manager and are
        /// started, woken and stopped together.
        /// </summary>
        VlockManager[] _vlockManager;
        VDataManager _vDataManager;

        public bool InitalLoadFinished { get { return _vDataManager.InitialLoadComplete; } }
        public float InitialLoadPercent { get { return _vDataManager.InitialLoadProgress; } }
        public void ResetInitialLoad() { _vDataManager.ResetInitialLoad(); }

        PlayerViewState _playerViewState;
        object _stateLock = new object();

        /// <summary>
        /// Reused on every pass. The shared avatar list is copied into it so the data manager works
        /// on a fixed set of avatars.
        /// </summary>
        WorldAvatarListSnapShot _currentAvatarSnapShot = new WorldAvatarListSnapShot();

        object _voxelLock = new object();
        /// <summary>
        /// Double buffer. Game code appends to _voxelCmdList under _voxelLock while the worker
        /// passes _voxelCmdListWorkerQueue on. The air-duct lists below follow the same scheme with
        /// their own lock.
        /// </summary>
        List<SetVoxelCommand> _voxelCmdList = new List<SetVoxelCommand>();
        List<SetVoxelCommand> _voxelCmdListWorkerQueue = new List<SetVoxelCommand>();
        
        object _airDuctLock = new object();
        List<SetAirPropogationCommand> _airDuctCmdList = new List<SetAirPropogationCommand>();
        List<SetAirPropogationCommand> _airDuctCmdListWorkerQueue = new List<SetAirPropogationCommand>();

        public StructuresAndSystemsManager StructFlowSystem;

        bool _hardSaveRequest;
        int _saveMaxQueue;

        public World(GraphicsDevice graphics, bool threaded, VET_TerrainSystem terrainSystem, bool arenaStyle, StructureSystem structures) : base("World", threaded, 3)
        {
            WORLD = this;

            // The data manager is initialized before the structure system and block managers that
            // are built on top of it.
            if (arenaStyle) _vDataManager = new VDataManager_Arena();
            else _vDataManager = new VDataManager_Infinite();

            _vDataManager.Initialize();

            StructFlowSystem = new StructuresAndSystemsManager();
            StructFlowSystem.InitializeSystems(structures);

            _vlockManager = new VlockManager[2] {
                new VlockManager(graphics, true, _vDataManager, 4, terrainSystem._terrainGeneratorA , terrainSystem),
                new VlockManager(graphics, true, _vDataManager, 5, terrainSystem._terrainGeneratorB , terrainSystem), };
        }

        public void LoadContent()
        {
        }

        public void Start()
        {
            // The block managers start before this manager's own loop, so they exist and can be
            // woken from the first Update pass.
            _vlockManager[0].StartManager(false);
            _vlockManager[1].StartManager(false);

            StartManager(true);
        }

        public void Stop()
        {
            // This manager's loop stops first, so no tasks are queued and no wake calls are made
            // while the block managers shut down. The data manager is flushed only after both
            // block managers have stopped.
            StopManager();
            VibrationController.ClearAllVibration();

            _vlockManager[0].StopManager();
            _vlockManager[1].StopManager();
            _vDataManager.Flush();
            _vDataManager = null;

            WORLD = null;
            WorldAvatarList.Flush();
        }

        public void Update(PlayerViewState viewState)
        {
            // Stored under the same lock the worker thread takes when it reads the state in
            // Update.
            lock (_stateLock) _playerViewState = viewState;
        }

        protected override bool DoWork()
        {
            if (StructFlowSystem != null)
            {
                StructFlowSystem.Update();
            }
            Update();
            // The 10 ms pause after each pass limits how often tasks are queued.
            Thread.Sleep(10);
			return true;
        }

        private void Update()
        {
            PlayerViewState viewState;

            lock (_stateLock) viewState = _playerViewState;

            WorldAvatarList.WorldAvatars.CopyList(_currentAvatarSnapShot);
            // All Vector3Local objects should have been updated

            if (viewState.Position.X == 0 && viewState.Position.Y == 0 && viewState.Position.Z == 0) return; // Failsafe for an uninitialized player view via network

            // Until the initial load completes, the lists are not swapped. Edits pile up in the
            // input lists, and QueueTasks receives the empty worker lists. The earlier return for
            // a view at the origin also leaves edits waiting for a later pass.
            if (_vDataManager.InitialLoadComplete)
            {
                lock (_voxelLock)
                {
                    // Only the reference swap is done under the lock, so callers of SetVoxel wait
                    // only briefly. The list processed last pass, already cleared, becomes the new
                    // input list.
                    List<SetVoxelCommand> tempList = _voxelCmdListWorkerQueue;
                    _voxelCmdListWorkerQueue = _voxelCmdList;
                    _voxelCmdList = tempList;
                }
                lock (_airDuctLock)
                {
                    List<SetAirPropogationCommand> tempList = _airDuctCmdListWorkerQueue;
                    _airDuctCmdListWorkerQueue = _airDuctCmdList;
                    _airDuctCmdList = tempList;
                }
            }

            // Update the List of Tasks!
            _vDataManager.QueueTasks(viewState, _hardSaveRequest, _voxelCmdListWorkerQueue, _airDuctCmdListWorkerQueue, _currentAvatarSnapShot);

            // Cleared after QueueTasks so that each list is empty when it is swapped back in as an
            // input list.
            _voxelCmdListWorkerQueue.Clear();
            _airDuctCmdListWorkerQueue.Clear();

            // The block managers are woken only when the data manager reports queued work.
            if (_vDataManager.WorkerQueuesLength != 0)
            {
                _vlockManager[0].WakeUp();
                _vlockManager[1].WakeUp();
            }

        }

        /// <summary>
        /// Calculates a new set of vlocks and returns the updated list
        /// </summary>
        public void GetRenderList(ref RenderList renderList)
        {
            _vDataManager.GetRenderList(ref renderList);
        }

        public void PostRenderSwap(ref RenderList renderList)
        {
            _vDataManager.PostRenderSwap(ref renderList);
        }

        public void SaveWorld(bool shutDown)
        {
            lock(_stateLock)
            {
                // The OR keeps a shutdown request set even if a later call passes false. Resetting
                // _saveMaxQueue restarts the progress measurement in SavePercent.
                _hardSaveRequest |= shutDown;
                _saveMaxQueue = 0;
            }
        }

        public float SavePercent()
        {
            int now = _vDataManager.WorkerQueuesLength;
            // Progress is measured against the peak queue length seen since SaveWorld. For
            // example, a peak of 40 with 10 left gives 1 − 10/40 = 0.75. Empty queues give a peak
            // of 1 and a result of 1.0, and the Max with 1 keeps the divisor from being zero.
            _saveMaxQueue = Math.Max(1, Math.Max(_saveMaxQueue, now));
            return 1.0f - (float)now / _saveMaxQueue;
        }

        public bool ValidWorldPosition(Vector3 position)
        {
            // The int casts truncate toward zero, so −0.5 and 0.5 both map to coordinate 0; the
            // other Vector3 overloads below do the same.
            return _vDataManager.ValidWorldPosition((int) position.X, (int) position.Y, (int) position.Z);
        }

        public int LightLevelAt(Vector3 position)
        {
            return LightLevelAt((int)position.X, (int)position.Y, (int)position.Z);
        }

        public int LightLevelAt(int x, int y, int z)
        {
            return _vDataManager.GetLight(x, y, z);
        }

        public int RadiationAt(Vector3 position)
        {
            return RadiationAt((int)position.X, (int)position.Y, (int)position.Z);
        }

        public int RadiationAt(int x, int y, int z)
        {
            return _vDataManager.GetRadiation(x, y, z);
        }

        public int AirPressureAt(Vector3 position)
        {
            return AirPressureAt((int)position.X, (int)position.Y, (int)position.Z);
        }

        public int AirPressureAt(int x, int y, int z)
        {
            return _vDataManager.AirPressureAt(x, y, z);
        }


        public byte VoxelAt(Vector3 position)
        {
            return VoxelAt((int)position.X, (int)position.Y, (int)position.Z);
        }

        public byte VoxelAt(Vector3i sVector3i)
        {
            return VoxelAt(sVector3i.X, sVector3i.Y, sVector3i.Z);
        }

        public byte VoxelAt(int x, int y, int z)
        {
            byte iValue = _vDataManager.GetVoxel(x, y, z);
            return (iValue);
        }

        public void SetVoxel(SetVoxelCommand cmd)
        {
            lock(_voxelLock) _voxelCmdList.Add(cmd);
        }

        public void QueueAirDuctCommand(long key, int strength, SetAirPropogationCommand.saType saType)
        {
            // The key is unpacked outside the lock; only building the command and appending it are
            // done under _airDuctLock.
            Vector3i position = VoxelLock.UnpackLockKey(key);
            lock(_airDuctLock)
            {
                SetAirPropogationCommand cmd = new SetAirPropogationCommand() { Position = position, Strength = strength, SAType = saType };
                _airDuctCmdList.Add(cmd);
            }
        }
    }
}
