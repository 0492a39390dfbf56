/*
 * Stores one 16 by 16 by 128 column of the voxel world: voxel types, 16-bit light, a byte packing
 * radiation and air pressure, two per-column height maps, and per-chunk lists of light and air
 * sources, split into eight 16-high VChunks. Every per-voxel array uses the index x + z*16 +
 * y*256, and coordinates are masked, so world coordinates can be passed directly. Init places the
 * column and resets its flags, Clear zeroes it for reuse, and Strip frees the large arrays. Voxel
 * and air commands are queued and drained under locks through the Push and Pop pairs.
 */
namespace Prilerel.Primitive
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Prilerel;
    using Prilerel.Primitive;
    using Microsoft.Xna.Framework;

    public class VLockData
    {
        /// <summary>
        /// Column sizes and masks: x and z span 0..15 and y spans 0..127. y &gt;&gt; CHUNK_SHIFT
        /// picks one of the CHUNKS vertical chunks, so y = 37 falls in chunk 2.
        /// </summary>
        public const int XZ_MASK = 15;
        public const int XZ_SIZE = 16;
        public const int Y_MASK = 127;
        public const int Y_SIZE = 128;
        public const int CHUNK_SHIFT = 4;
        public const int CHUNKS = 8;
        public const int WORLD_WIDE = 16000;

        public VLockData()
        {
            // Each per-voxel array holds 16*16*128 = 32768 entries, one per cell.
            this.VoxelData = new byte[XZ_SIZE * XZ_SIZE * Y_SIZE];
            this.LightData = new ushort[XZ_SIZE * XZ_SIZE * Y_SIZE];
            this.RadiationData = new byte[XZ_SIZE * XZ_SIZE * Y_SIZE];

            this.HeightMap = new byte[XZ_SIZE * XZ_SIZE];
            this.RadiationHeightMap = new byte[XZ_SIZE * XZ_SIZE];

            // One light-source list and one air-source list per vertical chunk, looked up by y >>
            // 4.
            this.LightSources = new List<VoxLight>[CHUNKS];
            for (int i = 0; i < CHUNKS; i++)
                this.LightSources[i] = new List<VoxLight>();

            this.AirSources = new List<SetAirPropogationCommand>[CHUNKS];
            for (int i = 0; i < CHUNKS; i++)
                this.AirSources[i] = new List<SetAirPropogationCommand>();

            this.Chunks = new VChunk[CHUNKS];
            for (int i = 0; i < CHUNKS; i++)
                this.Chunks[i] = new VChunk();
        }

        //POST: All members for this instance are cleared, memory deallocated, and the chunks below the lowest terrain height flushed.
        public void Strip()
        {
            for (int i = 0; i < CHUNKS; i++)
                this.LightSources[i].Clear();

            // Once these are null, GetVoxel still returns ERROR through its HasData check.
            // GetVoxel_Forced, the light, radiation and air getters and all voxel and light
            // setters index these arrays and throw. Neither Clear nor Init reallocates them.
            this.VoxelData = null;
            this.RadiationData = null;
            this.LightData = null;

            // Finds the lowest terrain height in the column, and only chunks below it are flushed.
            // A minimum of 37 gives cyMax 2 and flushes chunks 0 and 1; an all-zero height map
            // gives cyMax 0 and flushes none.
            int lowestChunk = int.MaxValue;
            for (int i = 0; i < this.HeightMap.Length; i++)
                lowestChunk = Math.Min((int)this.HeightMap[i], lowestChunk);

            int cyMax = lowestChunk >> VLockData.CHUNK_SHIFT;

            for (int i = 0; i < VLockData.CHUNKS; i++)
            {
                if (i >= cyMax)
                    break;

                if (this.Chunks[i] != null)
                    this.Chunks[i].Flush();
            }

            // The height maps are zeroed rather than freed, so they stay usable after stripping.
            Array.Clear(this.HeightMap, 0, this.HeightMap.Length);
            Array.Clear(this.RadiationHeightMap, 0, this.RadiationHeightMap.Length);

            this.Stripped = true;
            this.HasData = false;
        }

        /// <summary>
        /// Adds a fixed amount for each array still allocated, so a stripped instance reports less.
        /// Each chunk then adds its own share through the ref total, and LightSources.Length * 16,
        /// which is 128, is added last.
        /// </summary>
        public long GetRAMUsage()
        {
            long usage = 0L;

            if (this.HeightMap != null)
                usage += 256L;

            if (this.RadiationHeightMap != null)
                usage += 256L;

            if (this.LightData != null)
                usage += 8192L;

            if (this.VoxelData != null)
                usage += 4096L;

            if (this.RadiationData != null)
                usage += 4096L;

            for (int i = 0; i < this.Chunks.Length; i++)
                this.Chunks[i].UpdateRAMUsage(ref usage);

            usage += this.LightSources.Length * XZ_SIZE;

            return usage;
        }

        //POST: All members for this instance are cleared, and the chunks flushed. Memory NOT deallocated.
        public void Clear()
        {
            // Resets the column for reuse without reallocating. Arrays are zeroed in place where
            // present, and those nulled by Strip stay null. Every chunk is flushed, not only those
            // below the terrain, and queued voxel commands are dropped. Position, VLockX, VLockZ,
            // ErrorVlock, the air sources and the queued air commands are left unchanged.
            for (int i = 0; i < CHUNKS; i++)
                this.LightSources[i].Clear();

            if (this.VoxelData != null)
                Array.Clear(this.VoxelData, 0, this.VoxelData.Length);

            Array.Clear(this.HeightMap, 0, this.HeightMap.Length);
            Array.Clear(this.RadiationHeightMap, 0, this.RadiationHeightMap.Length);

            if (this.RadiationData != null)
                Array.Clear(this.RadiationData, 0, this.RadiationData.Length);

            if (this.LightData != null)
                Array.Clear(this.LightData, 0, this.LightData.Length);

            for (int i = 0; i < this.Chunks.Length; i++)
            {
                if (this.Chunks[i] != null)
                    this.Chunks[i].Flush();
            }

            this.griorder_list.Clear();

            this.HasData = false;
            this.IsLit = false;
            this.IsPressurized = false;
            this.LockLightData = false;
            this.LockVoxelData = false;
            this.RemoveRequested = false;
            this.Stripped = false;
            this.Action = VLockData.VLOCK_ACTION.NONE;
        }

        /// <summary>
        /// Voxel commands waiting to be processed. Push and Pop both lock on this list itself.
        /// </summary>
        private List<SetVoxelCommand> griorder_list = new List<SetVoxelCommand>();
        public void PushSetVoxelCommand(SetVoxelCommand command)
        {
            lock (griorder_list)
            {
                this.griorder_list.Add(command);
                // The count is copied to a plain field so PendingSetVoxelCommands can be read
                // without taking the lock.
                this.gmpvcgriorder_count = this.griorder_list.Count;
            }
        }

        /// <summary>
        /// Appends every queued command to the caller's list without clearing that list first, then
        /// empties the queue and resets the count. All of this happens under one lock, so a command
        /// pushed meanwhile is neither copied twice nor lost.
        /// </summary>
        public void PopSetVoxelCommands(ref List<SetVoxelCommand> workList)
        {
            lock (griorder_list)
            {
                workList.AddRange(this.griorder_list);
                this.griorder_list.Clear();
                this.gmpvcgriorder_count = 0;
            }
        }

        private int gmpvcgriorder_count;

        public int PendingSetVoxelCommands
        {
            get { return this.gmpvcgriorder_count; }
        }

        /// <summary>
        /// Air commands are queued like voxel commands, with their own lock and their own cached
        /// count.
        /// </summary>
        private List<SetAirPropogationCommand> sairorder_list = new List<SetAirPropogationCommand>();
        public void PushSetAirCommand(SetAirPropogationCommand command)
        {
            lock (sairorder_list)
            {
                this.sairorder_list.Add(command);
                this.gmpairgriorder_count = this.sairorder_list.Count;
            }
        }

        public void PopSetAirCommands(ref List<SetAirPropogationCommand> workList)
        {
            lock (sairorder_list)
            {
                workList.AddRange(this.sairorder_list);
                this.sairorder_list.Clear();
                this.gmpairgriorder_count = 0;
            }
        }

        private int gmpairgriorder_count;

        public int PendingSetAirCommands
        {
            get { return this.gmpairgriorder_count; }
        }

        /// <summary>
        /// Initializes the Voxel Lock.
        /// POST: chunk x/y/z is set and chunks are initialized.
        /// </summary>
        /// <param name="vlockX">the VLock's local x position.</param>
        /// <param name="vlockZ">the VLocks's local z position.</param>
        public void Init(int vlockX, int vlockZ, bool errorVlock)
        {
            this.VLockX = vlockX;
            this.VLockZ = vlockZ;
            this.ErrorVlock = errorVlock;

            // Resets the same flags as Clear, so a reused instance starts idle and without data.
            this.HasData = false;
            this.IsLit = false;
            this.IsPressurized = false;
            this.LockLightData = false;
            this.LockVoxelData = false;
            this.RemoveRequested = false;
            this.Stripped = false;
            this.Action = VLockData.VLOCK_ACTION.NONE;

            // Shifting by 4 multiplies by 16 to give the world origin: vlockX 3 gives x 48, and
            // vlockX -2 gives -32.
            float lowerX = vlockX << 4;
            float lowerZ = vlockZ << 4;

            this.Position.X = lowerX;
            this.Position.Z = lowerZ;
            this.Position.Y = 0;

            // Chunk i starts at world y = i * 16, so the eight chunks cover y 0 through 127.
            for (int i = 0; i < VLockData.CHUNKS; i++)
                this.Chunks[i].Init(this, new Vector3(lowerX, (i << VLockData.CHUNK_SHIFT), lowerZ));

            // HasData stays false, so GetVoxel already returns ERROR (254) from its check.
            // The fill is what GetVoxel_Forced and direct readers of VoxelData see.
            if (this.ErrorVlock)
            {
                for (int i = 0; i < XZ_SIZE * XZ_SIZE * Y_SIZE; i++)
                {
                    this.VoxelData[i] = (byte)global::ZalbeTo.VoxelType.ERROR;
                }
            }
        }

        /// <summary>
        /// Access the voxel data stored in this VLock, this only works if VLockData.HasData is true.
        /// </summary>
        /// <param name="voxPos">position of the voxel</param>
        /// <returns>voxel value</returns>
        public byte GetVoxel(Vector3i voxPos)
        {
            if (this.HasData == false)
                return (byte)global::ZalbeTo.VoxelType.ERROR;

            // Masking keeps only the low bits, so world x 37 reads local x 5 and x -1 reads 15.
            // For example (x 3, y 10, z 5) maps to 3 + 5*16 + 10*256 = 2643.
            return this.VoxelData[(voxPos.X & XZ_MASK) + ((voxPos.Z & XZ_MASK) << 4) + ((voxPos.Y & Y_MASK) << 8)];
        }

        public byte GetVoxel(int x, int y, int z)
        {
            if (this.HasData == false)
                return (byte)global::ZalbeTo.VoxelType.ERROR;

            return this.VoxelData[(x & XZ_MASK) + ((z & XZ_MASK) << 4) + ((y & Y_MASK) << 8)];
        }

        /// <summary>
        /// Skips the HasData check and returns whatever the array holds, including the ERROR fill
        /// of an error vlock.
        /// </summary>
        public byte GetVoxel_Forced(int x, int y, int z)
        {
            return this.VoxelData[(x & XZ_MASK) + ((z & XZ_MASK) << 4) + ((y & Y_MASK) << 8)];
        }

        /// <summary>
        /// The light accessors have no HasData check and read the array directly.
        /// </summary>
        public ushort GetLight(Vector3i voxPos)
        {
            return this.LightData[(voxPos.X & XZ_MASK) + ((voxPos.Z & XZ_MASK) << 4) + ((voxPos.Y & Y_MASK) << 8)];
        }

        public ushort GetLight(int x, int y, int z)
        {
            return this.LightData[(x & XZ_MASK) + ((z & XZ_MASK) << 4) + ((y & Y_MASK) << 8)];
        }

        public byte GetRadiation(int x, int y, int z)
        {
            // Radiation is the low nibble of the shared byte, masked with 15; a stored 0x5A gives
            // radiation 10.
            return (byte)(this.RadiationData[(x & XZ_MASK) + ((z & XZ_MASK) << 4) + ((y & Y_MASK) << 8)] & XZ_MASK);
        }

        public byte GetAirPressure(int x, int y, int z)
        {
            // Air pressure is the high nibble, shifted down by 4; the same 0x5A gives 5.
            return (byte)((this.RadiationData[(x & XZ_MASK) + ((z & XZ_MASK) << 4) + ((y & Y_MASK) << 8)] & 0xF0) >> 4);
        }

        public byte GetVoxelLight(int x, int y, int z, ref ushort light)
        {
            // Writes the light value into the ref argument and returns the voxel type, both from
            // the same index, without checking HasData.
            light = this.LightData[(x & XZ_MASK) + ((z & XZ_MASK) << 4) + ((y & Y_MASK) << 8)];
            return this.VoxelData[(x & XZ_MASK) + ((z & XZ_MASK) << 4) + ((y & Y_MASK) << 8)];
        }

        public int GetTerrainHeight(int x, int z)
        {
            // The height maps use x + z*16, which gives 256 entries per map.
            return this.HeightMap[(x & XZ_MASK) + ((z & XZ_MASK) << 4)];
        }

        public void SetTerrainHeight(int x, int z, int height)
        {
            // The cast keeps only the low 8 bits, so a height of 300 would be stored as 44.
            this.HeightMap[(x & XZ_MASK) + ((z & XZ_MASK) << 4)] = (byte)height;
        }

        public int GetRadiationHeight(int x, int z)
        {
            return this.RadiationHeightMap[(x & XZ_MASK) + ((z & XZ_MASK) << 4)];
        }

        public void SetRadiationHeight(int x, int z, int height)
        {
            this.RadiationHeightMap[(x & XZ_MASK) + ((z & XZ_MASK) << 4)] = (byte)height;
        }

        public void SetVoxel(Vector3i voxPos, byte vtype)
        {
            this.VoxelData[(voxPos.X & XZ_MASK) + ((voxPos.Z & XZ_MASK) << 4) + ((voxPos.Y & Y_MASK) << 8)] = vtype;
        }

        public void SetVoxel(int x, int y, int z, byte vtype)
        {
            this.VoxelData[(x & XZ_MASK) + ((z & XZ_MASK) << 4) + ((y & Y_MASK) << 8)] = vtype;
        }

        public void SetVoxelItem(int x, int y, int z, IVoxelItem item)
        {
            this.VoxelData[(x & XZ_MASK) + ((z & XZ_MASK) << 4) + ((y & Y_MASK) << 8)] = (byte)item.VoxType;
        }

        public void SetLight(Vector3i voxPos, ushort light)
        {
            this.LightData[(voxPos.X & XZ_MASK) + ((voxPos.Z & XZ_MASK) << 4) + ((voxPos.Y & Y_MASK) << 8)] = light;
        }

        public void SetLight(int x, int y, int z, ushort light)
        {
            this.LightData[(x & XZ_MASK) + ((z & XZ_MASK) << 4) + ((y & Y_MASK) << 8)] = light;
        }

        public void SetLightSource_PreWorldCoord(VoxLight light)
        {
            // Treats the light's X and Z as local to this column and adds the column's world
            // origin before storing; Y is used as given.
            light.Position.X += (int)this.Position.X;
            light.Position.Z += (int)this.Position.Z;
            this.SetVoxel(light.Position, light.VoxType);
            // Y >> 4 must land in 0..7, so Y has to be within 0..127 or the bucket lookup throws.
            this.LightSources[light.Position.Y >> CHUNK_SHIFT].Add(light);
        }

        public void SetLightSource(VoxLight light)
        {
            // Expects a position already in world coordinates; SetVoxel masks it either way.
            this.SetVoxel(light.Position, light.VoxType);
            this.LightSources[light.Position.Y >> CHUNK_SHIFT].Add(light);
        }

        public List<VoxLight> GetLightSources(int worldY)
        {
            // Returns the stored list itself, not a copy, so any change the caller makes alters
            // this column's light sources.
            return this.LightSources[worldY >> CHUNK_SHIFT];
        }

        public void RemoveLightSource(Vector3i lsPosition)
        {
            List<VoxLight> lightSources = this.LightSources[lsPosition.Y >> CHUNK_SHIFT];

            // Removes only the first source found at the given position; with no match the list is
            // left unchanged.
            for (int i = 0; i < lightSources.Count; i++)
            {
                if (lightSources[i].Position == lsPosition)
                {
                    lightSources.RemoveAt(i);
                    return;
                }
            }
        }

        public void SetAirSource(SetAirPropogationCommand sac)
        {
            List<SetAirPropogationCommand> sources = this.AirSources[sac.Position.Y >> CHUNK_SHIFT];

            // A command at a position already stored replaces the old one, whatever its type. A
            // command at a new position is kept only when it is SET_VOX and is otherwise dropped.
            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i].Position == sac.Position)
                {
                    sources[i] = sac;
                    return;
                }
            }

            if (sac.SAType == SetAirPropogationCommand.saType.SET_VOX)
                sources.Add(sac);
        }

        public void RemoveAirSource(Vector3i position)
        {
            List<SetAirPropogationCommand> sources = this.AirSources[position.Y >> CHUNK_SHIFT];

            // Removes only the first air source at that position.
            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i].Position == position)
                {
                    sources.RemoveAt(i);
                    return;
                }
            }
        }

        public int GetLightCount()
        {
            int count = 0;
            for (int i = 0; i < this.LightSources.Length; i++)
                count += this.LightSources[i].Count;

            return count;
        }

        /// <summary>
        /// Actions this VLock can be taking outside of being rendered.
        /// </summary>
        public enum VLOCK_ACTION
        {
            /// <summary>
            /// Doing nothing.
            /// </summary>
            NONE,
            /// <summary>
            /// Generating terrain.
            /// </summary>
            GENERATING,
            /// <summary>
            /// Calculating light given a state of the map at world data load.
            /// </summary>
            PROP_LIGHT,
            /// <summary>
            /// Generating Vertex Buffers.
            /// </summary>
            GEN_VBUFFS,
            /// <summary>
            /// Propogating air pressure.
            /// </summary>
            PROP_AIR
        }

        /// <summary>
        /// True if the VLock has a voxel filled. False indicates the VLock is still empty.
        /// </summary>
        public bool HasData;

        /// <summary>
        /// True if the VLock has been entirely pre-lit, needed for seamless lighting.
        /// </summary>
        public bool IsLit;

        public bool IsPressurized;

        /// <summary>
        /// True to lock changes to the voxel data of this vlock until its unlocked.
        /// </summary>
        public bool LockVoxelData;

        /// <summary>
        /// True to lock the light data of this vlock.
        /// </summary>
        public bool LockLightData;

        /// <summary>
        /// If a VLock is removed from the queue through VLockManager.RemVLock() this gets set to true.
        /// </summary>
        public bool RemoveRequested;

        /// <summary>
        /// Set by Init; when it is true, Init fills VoxelData with the ERROR type.
        /// </summary>
        public bool ErrorVlock;

        /// <summary>
        /// Set by Strip after it frees the per-voxel arrays; Clear and Init set it back to false
        /// without reallocating them.
        /// </summary>
        public bool Stripped;

        public VLockData.VLOCK_ACTION Action;

        /// <summary>
        /// Eight VChunks created once in the constructor; Init positions them and Flush empties
        /// them.
        /// </summary>
        public VChunk[] Chunks;

        /// <summary>
        /// Voxel type per cell, indexed x + z*16 + y*256.
        /// </summary>
        public byte[] VoxelData;

        /// <summary>
        /// 16-bit light per cell, in the same layout as VoxelData.
        /// </summary>
        public ushort[] LightData;

        public byte[] RadiationData;
        //[PACK]
        //Air pressure, 16 levels.
        //Radiation, 16 levels.

        public byte[] HeightMap;
        public byte[] RadiationHeightMap;

        /// <summary>
        /// World-space origin of the column; Init sets X and Z to 16 times the column coordinates
        /// and Y to 0.
        /// </summary>
        public Vector3 Position;

        public int VLockX;
        public int VLockZ; //World Coordinate = Chunk Coordinate * 16

        /// <summary>
        /// Light sources grouped by chunk, indexed by y &gt;&gt; 4.
        /// </summary>
        public List<VoxLight>[] LightSources;

        /// <summary>
        /// Air sources grouped the same way; neither Clear nor Strip empties these lists.
        /// </summary>
        public List<SetAirPropogationCommand>[] AirSources;
    }
}
