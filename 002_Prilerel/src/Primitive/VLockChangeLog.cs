/*
 * Records voxel changes per vlock, a 16 by 16 area of world X and Z, and replays them into that
 * vlock's data on request. LogChange finds or creates the vlock's log in the static LOGS table and
 * stores the new type under a packed 16-bit local key. ApplyLog writes those types into a
 * VLockData, fixing up lights, mob spawns, items and structures, and drops entries the data
 * already matched. Save and Load move the whole table through a storage container as one binary
 * blob built by SerializeLog and read by DeserializeLog, and every access to LOGS or any
 * instance's log goes through the static logSync lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.Structures;
using Prilerel.TerrainSystem;
using Prilerel.World;

namespace Prilerel.Primitive
{
    /// <summary>
    /// One instance holds the changes of a single vlock; the static members manage the table of all
    /// of them.
    /// </summary>
    public class VLockChangeLog
    {
        /// <summary>
        /// Maps the packed local key from GenVLockInternalKey to the last type logged at that
        /// voxel; logging the same voxel again overwrites the entry, so each voxel appears at most
        /// once.
        /// </summary>
        private Dictionary<UInt16, Byte> log = new Dictionary<UInt16, byte>();
        /// <summary>
        /// Multiplier for the vlock Z index in the table key, with X added unscaled; unpacking by
        /// division recovers both indices only while vlock X stays in 0 to 15999 and vlock Z is not
        /// negative.
        /// </summary>
        private const Int32 hashFactor = 16000;
        /// <summary>
        /// Serialized size of this log's entries, four bytes each for x, y, z and type;
        /// DeserializeLog counts this length down in steps of four.
        /// </summary>
        protected Int32 byteLength() { return log.Count * 4; }

        /// <summary>
        /// Guards LOGS and every instance's log; each static member below takes it before touching
        /// either.
        /// </summary>
        private static object logSync = new object();
        /// <summary>
        /// All vlock logs keyed by GenerateVLockHashKey; a vlock gets an entry on its first logged
        /// change and keeps it, even once ApplyLog has emptied it, until DeserializeLog or FlushLog
        /// replace the table.
        /// </summary>
        private static Dictionary<Int64, VLockChangeLog> LOGS = new Dictionary<Int64, VLockChangeLog>();

        // 0x7BCD0003 logs (older saves) hold each vlock's byte length in 16 bits, this one in 32.
        private const Int32 magicNumber = 0x7BCD0004;
        /// <summary>
        /// Type GatherTypeAt reports for voxels with no logged change.
        /// </summary>
        private const byte AIR = 254;
        

        /// <summary>
        /// Vlock indices, world X and Z shifted right by 4, used to turn local keys back into world
        /// positions and written into the save.
        /// </summary>
        private int vlockX, vlockZ;
        public VLockChangeLog(Int32 vlockX, Int32 vlockZ)
        {
            this.vlockX = vlockX;
            this.vlockZ = vlockZ;
        }
        /// <summary>
        /// World or local coordinates both work here because GenVLockInternalKey keeps only the low
        /// bits; the caller must pick the right vlock, as LogChange does.
        /// </summary>
        private void LogIt(Int32 x, Int32 y, Int32 z, Byte type)
        {
            UInt16 key = GenVLockInternalKey(x, y, z);
            log[key] = type;
        }

        /// <summary>
        /// Shifting by 4 gives the index of the 16-wide vlock holding the position; the arithmetic
        /// shift rounds down, so world X of -1 lands in vlock -1, not 0.
        /// </summary>
        public static Int64 GenerateVLockHashKey(Vector3i worldPosition) 
        { 
            return GenerateVLockHashKey(worldPosition.X >> 4, worldPosition.Z >> 4); 
        }
        /// <summary>
        /// Example: vlock X 3 and Z 2 give 2 * 16000 + 3 = 32003.
        /// </summary>
        public static Int64 GenerateVLockHashKey(Int32 vlckX, Int32 vlckZ) 
        { 
            Int64 hash = ((Int64)vlckZ * hashFactor + vlckX);
            return hash;
        }
        /// <summary>
        /// Same key as the index overload, read from the vlock's own indices so ApplyLog and
        /// VLockInLog find what LogChange stored.
        /// </summary>
        public static Int64 GenerateVLockHashKey(VLockData vlock)
        {
            Int64 hash = ((Int64)vlock.VLockZ * hashFactor + vlock.VLockX);
            return hash;
        }

        /// <summary>
        /// Reverses the table key into the world position of the vlock's corner at Y 0: 32003 /
        /// 16000 gives Z 2, the remainder 3 is X, and shifting by 4 yields (48, 0, 32).
        /// </summary>
        public static Vector3 UnpackVLockKeyToWorldPosition(Int64 key)
        {
            //WORKS
            int VLockZ = (int)(key / hashFactor);
            int VLockX = (int)(key - (VLockZ * hashFactor));
            return new Vector3(VLockX << 4, 0, VLockZ << 4);
        }
        /// <summary>
        /// Same decoding as UnpackVLockKeyToWorldPosition, returned as integer coordinates.
        /// </summary>
        public static Vector3i UnpackVLockKeyToWorldPosition_v3i(Int64 key)
        {
            //WORKS
            int VLockZ = (int)(key / hashFactor);
            int VLockX = (int)(key - (VLockZ * hashFactor));
            return new Vector3i(VLockX << 4, 0, VLockZ << 4);
        }
        /// <summary>
        /// Packs local X into bits 12 to 15, local Z into bits 8 to 11 and Y into bits 0 to 7, so Y
        /// must be 0 to 255 and X and Z are taken modulo 16; (3, 70, 5) gives 12288 + 1280 + 70 =
        /// 13638.
        /// </summary>
        public static UInt16 GenVLockInternalKey(Vector3i pos) 
        {
            UInt16 key = (UInt16)(( (pos.X & 15) << 12) + ((pos.Z & 15) << 8) + (pos.Y & 255));
            return key;
        }
        /// <summary>
        /// Same packing as the Vector3i overload; the two must stay identical or keys from
        /// different callers stop matching.
        /// </summary>
        public static UInt16 GenVLockInternalKey(Int32 x, Int32 y, Int32 z) 
        {
            UInt16 key = (UInt16)(((x & 15) << 12) + ((z & 15) << 8) + (y & 255));
            return key;
        }
        /// <summary>
        /// Inverse of GenVLockInternalKey, giving local coordinates: 13638 yields X 3, Z (13638
        /// &amp; 3840) &gt;&gt; 8 = 5 and Y 70.
        /// </summary>
        public static Vector3i UnpackVLockInternalKey(UInt16 key)
        {
            Vector3i pos;
            pos.X = key >> 12;
            pos.Z = (key & 3840) >> 8;
            pos.Y = key & 255;
            return pos;
        }

        /// <summary>
        /// Records a change at a world position, creating the vlock's log on first use; a later
        /// change to the same voxel replaces the earlier one.
        /// </summary>
        public static void LogChange(Int32 worldX, Int32 worldY, Int32 worldZ, Byte type)
        {
            lock(logSync)
            {
                int vlockX = worldX >> 4;
                int vlockZ = worldZ >> 4;

                Int64 key = GenerateVLockHashKey(vlockX, vlockZ);

                VLockChangeLog hashedLog;
                if (!LOGS.TryGetValue(key, out hashedLog))
                {
                    hashedLog = new VLockChangeLog(vlockX, vlockZ);
                    LOGS[key] = hashedLog;
                }
                hashedLog.LogIt(worldX, worldY, worldZ, type);                                    
            }
            // The structure flow system is told outside the lock, and only when a world exists and
            // its duct and air system is set.
            if (World.World.WORLD != null && World.World.WORLD.StructFlowSystem.DuctAndAirSystem != null)
                World.World.WORLD.StructFlowSystem.LogChange(worldX, worldY, worldZ, type);
        }

        /// <summary>
        /// Writes the magic number, the vlock count, then per vlock its X, Z, byte length and four
        /// bytes per change. The buffer is sized exactly first: two changes in one vlock and one in
        /// another give 8 + 2 * 12 + 12 = 44 bytes.
        /// </summary>
        public static DynamicCustomBinaryBuffer SerializeLog()
        {
            DynamicCustomBinaryBuffer buffer = null;
            lock (logSync)
            {
                // Taken under the same lock as the writes below, so the count matches the vlocks
                // written.
                int length = LOGS.Count;
                Int32 bufferSize = 4; //uhm header 
                bufferSize += 4; //the count of vlocks
                foreach (VLockChangeLog logger in LOGS.Values)
                {
                    bufferSize += 4; //for vlockX
                    bufferSize += 4; //for vlockZ
                    bufferSize += 4; //byte length
                    bufferSize += logger.byteLength(); //each vlock
                }
                buffer = new DynamicCustomBinaryBuffer(new byte[bufferSize]);
                buffer.Write(magicNumber);

                buffer.Write(length);
                //WRITING
                foreach (VLockChangeLog logger in LOGS.Values)
                {
                    buffer.Write(logger.vlockX); //4
                    buffer.Write(logger.vlockZ); //8
                    buffer.Write(logger.byteLength());
                    foreach (var pair in logger.log)
                    {
                        UInt16 key = pair.Key;
                        // Unpacks the local key; the bytes go out in x, y, z order, the order
                        // DeserializeLog reads them back.
                        byte x = (byte)(key >> 12);
                        byte z = (byte)((key >> 8) & 15);
                        byte y = (byte)(key & 255);
                        
                        byte type = pair.Value;
                        
                        buffer.Write(x);
                        buffer.Write(y);
                        buffer.Write(z);

                        buffer.Write(type);
                    }
                }
            }
            return buffer;
        }
        /// <summary>
        /// Replaces the table with the buffer's contents; LOGS is cleared first, so a buffer
        /// holding zero vlocks leaves it empty.
        /// </summary>
        public static void DeserializeLog(DynamicCustomBinaryBuffer buffer)
        {
            lock (logSync)
            {
                LOGS.Clear();
                int magic = buffer.ReadInt32();
                int length = buffer.ReadInt32();
                for(int i = 0; i < length; i++)
                {
                    int vlckX = buffer.ReadInt32(); //4
                    int vlckZ = buffer.ReadInt32(); //8
                    Int64 hashKey = GenerateVLockHashKey(vlckX, vlckZ);
                    // Any header other than magicNumber is read as the older format with a 16-bit
                    // length.
                    int changes = magic == magicNumber ? buffer.ReadInt32() : buffer.ReadUshort();
                    VLockChangeLog hashedLog = new VLockChangeLog(vlckX, vlckZ);
                    // The length counts bytes, so each step of four reads one x, y, z, type
                    // record, which LogIt repacks into a local key.
                    for (int c = 0; c < changes; c+=4)
                    {
                        byte x = buffer.ReadByte();
                        byte y = buffer.ReadByte();
                        byte z = buffer.ReadByte();
                        byte type = buffer.ReadByte();
                        hashedLog.LogIt(x, y, z, type);
                    }             
                    LOGS[hashKey] = hashedLog;
                }
            }
        }

        /// <summary>
        /// Applies a vlock's logged changes to its data and fills mobSpawnPoints and itemVects from
        /// the types written; a vlock with no log is left untouched, and the lists are changed
        /// while logSync is held.
        /// </summary>
        public static void ApplyLog(VLockData vlock, List<Vector3i> mobSpawnPoints, List<Vector3i> itemVects)
        {
            Int64 hashKey = GenerateVLockHashKey(vlock);
            VLockChangeLog logger;
            lock (logSync)
            {
                if (LOGS.TryGetValue(hashKey, out logger))
                    logger.ApplyLogInternal(vlock,mobSpawnPoints,itemVects);
            }
        }

        /// <summary>
        /// Serializes under logSync before the storage container is opened, so later changes are
        /// not included; the buffer reaches the callback through its state argument.
        /// </summary>
        public static Boolean Save()
        {
            DynamicCustomBinaryBuffer buffer = SerializeLog();
            StorageContainerCallBack mySCCB = delegate(StorageContainerIO storageContainerIO, object worldName)
            {
                DynamicCustomBinaryBuffer _buffer = (DynamicCustomBinaryBuffer)worldName;
                FileStream fileStream = null;
                try
                {
                    // The path comes from GlobalHelpers.worldName, not from any argument.
                    String _fileName = string.Format("{0}\\VLockChangeLog.log", GlobalHelpers.worldName);
                    String _directoryName = Path.GetDirectoryName(_fileName);
                    // A missing directory is created and also registered with the container
                    // wrapper before the file is created in it.
                    if (!storageContainerIO.DirectoryExists(_directoryName))
                    {
                        storageContainerIO.SC.CreateDirectory(_directoryName);
                        storageContainerIO.AddDirectory(_directoryName);
                    }
                    fileStream = (FileStream)storageContainerIO.SC.CreateFile(_fileName);
                    storageContainerIO.AddFile(_fileName);
                    _buffer.WriteToStream(fileStream, 0);
                    return true;
                }
                catch (Exception ex) //FALL THROUGH BUCKOS
                {
                    // Failures are logged and rethrown only when a debugger is attached; otherwise
                    // the callback falls through to return false.
                    Logger.Log(ex);
                    if (Debugger.IsAttached)
                        throw;
                }
                finally
                {
                    // Also runs after the successful return, so the written data is flushed and
                    // the stream closed either way.
                    if (fileStream != null)
                    {
                        fileStream.Flush();
                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }
                return false;
            };
            return StorageContainerIO.UseStorageContainer(mySCCB, buffer);
        }

        /// <summary>
        /// Reads the world's log file and replaces LOGS with it; returns false when the file does
        /// not exist or every attempt fails.
        /// </summary>
        public static Boolean Load(String worldName)
        {
            StorageContainerCallBack mySCCB = delegate(StorageContainerIO storageContainerIO, object _worldName)
            {
                String worldName_ = (string)_worldName;
                String _fileName = string.Format("{0}\\VLockChangeLog.log", worldName_);
                FileStream fileStream = null;
                // Up to 10 tries, each failure logged and followed by a 100 ms pause, so a read
                // that keeps failing gives up after about one second.
                Int32 attempts = 10;
                while (attempts > 0)
                {
                    try
                    {
                        if (storageContainerIO.CheckFileExists(_fileName))
                        {
                            fileStream = (FileStream)storageContainerIO.SC.OpenFile(_fileName, FileMode.Open);
                            // The whole file is read into a buffer of its exact length before
                            // DeserializeLog parses it.
                            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(new byte[fileStream.Length]);
                            buffer.ReadFromStream(fileStream, (int)fileStream.Length);
                            DeserializeLog(buffer);
                            return true;
                        }
                        // A missing file ends the loop at once without retrying.
                        return false;
                    }
                    catch (Exception err) //FALL THROUGH BUCKOS
                    {
                        Logger.Log(err);
                        if (Debugger.IsAttached)
                            throw;
                        Thread.Sleep(100);
                        attempts--;
                    }
                    finally
                    {
                        // Closes the stream after each attempt, including the successful return.
                        if (fileStream != null)
                        {
                            fileStream.Close();
                            fileStream.Dispose();
                        }
                    }
                }
                return false;
            };
            return StorageContainerIO.UseStorageContainer(mySCCB, worldName);
        }


        /// <summary>
        /// True once the vlock has a log, even if ApplyLog has since removed all of its entries.
        /// </summary>
        public static Boolean VLockInLog(VLockData vd)
        {
            Boolean it;
            lock(logSync)
            {
                Int64 hashKey = GenerateVLockHashKey(vd);
                VLockChangeLog hashedLog;
                it = LOGS.TryGetValue(hashKey, out hashedLog);
            }
            return it;
        }
        /// <summary>
        /// Returns AIR when the vlock or the voxel has no entry; returning inside the lock still
        /// releases it.
        /// </summary>
        public static Byte GatherTypeAt(Int32 worldX, int worldY, Int32 worldZ)
        {
            Byte t;
            lock (logSync)
            {
                int vlockX = worldX >> 4;
                int vlockZ = worldZ >> 4;

                Int64 key = GenerateVLockHashKey(vlockX, vlockZ);
                VLockChangeLog hashedLog;
                if (!LOGS.TryGetValue(key, out hashedLog))
                    return AIR;
                t = hashedLog.GetTypeAt(worldX, worldY, worldZ);
            }
            return t;
        }

        /// <summary>
        /// Drops every logged change by swapping in a new empty table under the lock.
        /// </summary>
        public static void FlushLog()
        {
            lock(logSync)
            {
                LOGS = new Dictionary<long, VLockChangeLog>();
            }
        }
        /// <summary>
        /// Returns a copy of the table's keys, so callers can iterate it without holding logSync.
        /// </summary>
        public static List<Int64> GatherVLockKeys()
        {
            List<Int64> keys;
            lock (logSync)
            {
                keys = new List<Int64>();
                foreach (var key in LOGS.Keys)
                    keys.Add(key);
            }
            return keys;
        }

        /// <summary>
        /// Sets initialValue for every logged voxel of the given type, keyed by
        /// VoxelLock.GetLockKey of its world position; existing entries for those keys are
        /// overwritten.
        /// </summary>
        public static void ScanAndAppendLocationsForType(Byte type, Dictionary<long, UInt16> hashedVoxels, UInt16 initialValue)
        {
            lock (logSync)
            {
                foreach (VLockChangeLog log in LOGS.Values)
                    log.ScanAndAppendLocationsForTypeInternal(type, hashedVoxels, initialValue);
            }
        }

        /// <summary>
        /// Same as the UInt16 overload, with Int32 values.
        /// </summary>
        public static void ScanAndAppendLocationsForType(Byte type, Dictionary<long, Int32> hashedVoxels, Int32 initialValue)
        {
            lock (logSync)
            {
                foreach (VLockChangeLog log in LOGS.Values)
                    log.ScanAndAppendLocationsForTypeInternal(type, hashedVoxels, initialValue);
            }
        }
        /// <summary>
        /// Counts logged voxels whose last recorded type equals the given type, across all vlocks.
        /// </summary>
        public static Int32 ScanAndReturnCountOfType(Byte type)
        {
            Int32 count = 0;
            lock (logSync)
            {
                foreach (VLockChangeLog log in LOGS.Values)
                    count += log.ScanAndReturnCountOfTypeInternal(type);
            }
            return count;
        }
        /// <summary>
        /// Adds logged voxels having the given attribute, storing each voxel's type as the value;
        /// ScanAndAppendLocationsForAttributeInternal decides which attributes add anything.
        /// </summary>
        public static void ScanAndAppendLocationsForAttribute(Dictionary<long, int> hashedVoxels, VoxelTypeCodex.VoxelAttributeType voxAttrib)
        {
            lock (logSync)
            {
                foreach (VLockChangeLog log in LOGS.Values)
                    log.ScanAndAppendLocationsForAttributeInternal(hashedVoxels, voxAttrib);
            }
        }

        /// <summary>
        /// Receives a world position and the logged type there.
        /// </summary>
        public delegate void VLockChangeLog_CallBack(Vector3i location, Byte type);

        /// <summary>
        /// The callback runs while logSync is held and LOGS and each log are being enumerated, so
        /// it must not call LogChange or otherwise add to them, or the enumeration throws.
        /// </summary>
        public static void ScanAndCallBackForLocation(VLockChangeLog_CallBack del)
        {
            lock ( logSync )
            {
                foreach ( VLockChangeLog log in LOGS.Values )
                    log.Scan( del );
            }
        }

        /// <summary>
        /// Replays this log into vlockData: for each entry it decodes local X, Y and Z, compares
        /// the logged type with the current voxel, then writes the logged type. Entries the data
        /// already matched are collected and removed after the loop, since the dictionary cannot
        /// change while it is enumerated.
        /// </summary>
        private void ApplyLogInternal(VLockData vlockData, List<Vector3i> mobSpawnPoints, List<Vector3i> itemVects)
        {
            List<UInt16> locations = null;

            foreach (KeyValuePair<UInt16, Byte> pair in log)
            {
                UInt16 key = pair.Key;
                int x = key >> 12;
                int z = (key >> 8) & 15;
                int y = key & 255;

                Byte type = pair.Value;
                Byte current = vlockData.GetVoxel_Forced(x, y, z);

                // A match means the data already holds this change, so the entry is no longer
                // needed; the voxel is still rewritten and its light, spawn and item handling
                // rerun below.
                if (type == current)
                {                     
                    if (locations == null)
                        locations = new List<ushort>();
                    locations.Add(key);
                }
                else if (VET_TerrainSystem._voxelCodex.IsLight[current])
                    vlockData.RemoveLightSource(new Vector3i(x + (vlockData.VLockX << 4), y, z + (vlockData.VLockZ << 4)));
                
                // A differing current voxel that is a light loses its light source just above; a
                // current mob spawn has every matching world position removed, and c steps back so
                // the element shifted into the freed slot is checked too.
                if (VET_TerrainSystem._voxelCodex.IsMobSpawn[current])
                {
                    Vector3i worldPos = new Vector3i(x + (vlockData.VLockX << 4), y, z + (vlockData.VLockZ << 4));
                    for (int c = 0; c < mobSpawnPoints.Count; c++)
                    {
                        if (mobSpawnPoints[c] == worldPos)
                        {
                            mobSpawnPoints.RemoveAt(c);
                            c--;
                        }
                    }
                }

                // Written in local coordinates; the light, structure, spawn and item handling
                // below all depend on the new type.
                vlockData.SetVoxel(x, y, z, type);

                // Model types are skipped; other light types get a light source at the local voxel
                // position, as the PreWorldCoord call takes it, colored from the codex.
                if (VET_TerrainSystem._voxelCodex.IsLight[type] && !VET_TerrainSystem._voxelCodex.IsModel[type])
                {
                    VoxLight vLight = default(VoxLight);
                    Vector3b vb = new Vector3b(VET_TerrainSystem._voxelCodex.LightColor[type]);
                    vLight.Position.X = x;
                    vLight.Position.Y = y;
                    vLight.Position.Z = z;
                    vLight.Color.X = vb.X;
                    vLight.Color.Y = vb.Y;
                    vLight.Color.Z = vb.Z;
                    vLight.VoxType = type;
                    vlockData.SetLightSource_PreWorldCoord(vLight);
                }
                if(VET_TerrainSystem._voxelCodex.IsStructure[type])
                {
                    int worldX = x + (vlockData.VLockX << 4);
                    int worldY = y;
                    int worldZ = z + (vlockData.VLockZ << 4);

                    Vector3i worldPos = new Vector3i(worldX, worldY, worldZ);
                    Structure testStruct = World.World.WORLD.StructFlowSystem.FindStructure(worldPos);
                    // A structure placed while its vlock generates is queued for the world thread and
                    // may not be registered yet; it starts not viable anyway.
                    if (testStruct != null)
                        testStruct.ResetViability();
                }


                // New mob spawns and type 139 append a world position, using vlockData.Position as
                // the vlock origin.
                if (VET_TerrainSystem._voxelCodex.IsMobSpawn[type])
                    mobSpawnPoints.Add(new Vector3i((int)vlockData.Position.X + x, y, (int)vlockData.Position.Z + z));
                if (type == 139)
                    itemVects.Add(new Vector3i((int)vlockData.Position.X + x, y, (int)vlockData.Position.Z + z));
            }

            // Dropping matched entries leaves only changes the data still lacked.
            if (locations != null)                
            foreach(UInt16 location in locations)
                this.log.Remove(location);  
        }

        /// <summary>
        /// Key packing keeps only the low bits, so world coordinates can be passed directly.
        /// </summary>
        private Byte GetTypeAt(Int32 worldX, Int32 worldY, Int32 worldZ)
        {
            UInt16 key = GenVLockInternalKey(worldX, worldY, worldZ);
            Byte t;
            if (!log.TryGetValue(key, out t))
                return AIR;
            return t;
        }
        /// <summary>
        /// Each matching key is unpacked and the vlock origin, its indices shifted by 4, added to
        /// get the world position.
        /// </summary>
        private void ScanAndAppendLocationsForTypeInternal(Byte type, Dictionary<long, UInt16> hashedVoxels, UInt16 initialValue)
        {
            foreach (KeyValuePair<UInt16, Byte> pair in log)
            {
                if (pair.Value == type)
                {
                    UInt16 key = pair.Key;
                    Vector3i position = UnpackVLockInternalKey(key);
                    position.X = position.X + (vlockX << 4);
                    position.Z = position.Z + (vlockZ << 4);
                    Int64 hashKey = VoxelLock.GetLockKey(position);
                    hashedVoxels[hashKey] = initialValue;
                }
            }
        }

        private void ScanAndAppendLocationsForTypeInternal(Byte type, Dictionary<long, Int32> hashedVoxels, Int32 initialValue)
        {
            foreach (KeyValuePair<UInt16, Byte> pair in log)
            {
                if (pair.Value == type)
                {
                    UInt16 key = pair.Key;
                    Vector3i position = UnpackVLockInternalKey(key);
                    position.X = position.X + (vlockX << 4);
                    position.Z = position.Z + (vlockZ << 4);
                    Int64 hashKey = VoxelLock.GetLockKey(position);
                    hashedVoxels[hashKey] = initialValue;
                }
            }
        }
        /// <summary>
        /// Only IsDuctSystem and IsStructure add entries; IsPowerSystem and every other attribute
        /// leave hashedVoxels unchanged.
        /// </summary>
        private void ScanAndAppendLocationsForAttributeInternal(Dictionary<long, Int32> hashedVoxels, VoxelTypeCodex.VoxelAttributeType voxelAttributeType)
        {
            switch (voxelAttributeType)
            {
                case VoxelTypeCodex.VoxelAttributeType.IsDuctSystem:
                    foreach (KeyValuePair<UInt16, Byte> pair in log)
                    {
                        if (VET_TerrainSystem._voxelCodex.IsDuctSystem[pair.Value])
                        {
                            UInt16 key = pair.Key;
                            Vector3i position = UnpackVLockInternalKey(key);
                            position.X = position.X + (vlockX << 4);
                            position.Z = position.Z + (vlockZ << 4);
                            Int64 hashKey = VoxelLock.GetLockKey(position);
                            hashedVoxels[hashKey] = pair.Value;
                        }
                    }
                    break;
                case VoxelTypeCodex.VoxelAttributeType.IsStructure:
                    foreach (KeyValuePair<UInt16, Byte> pair in log)
                    {
                        if (VET_TerrainSystem._voxelCodex.IsStructure[pair.Value])
                        {
                            UInt16 key = pair.Key;
                            Vector3i position = UnpackVLockInternalKey(key);
                            position.X = position.X + (vlockX << 4);
                            position.Z = position.Z + (vlockZ << 4);
                            Int64 hashKey = VoxelLock.GetLockKey(position);
                            hashedVoxels[hashKey] = pair.Value;
                        }
                    }
                    break;
                case VoxelTypeCodex.VoxelAttributeType.IsPowerSystem:
                    break;
                default:
                    break;
            }
        }

        private Int32 ScanAndReturnCountOfTypeInternal(Byte type)
        {
            Int32 count = 0;
            foreach (KeyValuePair<UInt16, Byte> pair in log)
                if (pair.Value == type)
                    count++;
            return count;
        }
        /// <summary>
        /// Hands every entry's world position and type to the callback, in dictionary order.
        /// </summary>
        private void Scan(VLockChangeLog_CallBack callback)
        {
            foreach (KeyValuePair<UInt16, Byte> pair in log)
            {
                UInt16 key = pair.Key;
                Vector3i position = UnpackVLockInternalKey(key);
                position.X = position.X + (vlockX << 4);
                position.Z = position.Z + (vlockZ << 4);
                callback(position, pair.Value);
            }
        }
        
    }
}
