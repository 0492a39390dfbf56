/*
 * Maps packed biome-cell coordinates to short biome IDs and stores that map per world as
 * BiomeID.log. Terrain code reads the map with ReturnExistingID and writes it with SetID, both
 * under one lock. SyncWithClassicChangeLog marks the cells around every position that
 * VLockChangeLog lists with CLASSIC_LOG_ID. Save writes the map as a count followed by key and
 * value pairs, and Load reads that file back through DeserializeLog, which replaces the whole map.
 */
using System;
using System.Collections.Generic;
using SpaceMiner;
using Prilerel;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using ZalbeTo;

namespace SpaceMiner.XM_TerrainSystem
{
    public class BiomeTypeLogger
    {
        /// <summary>
        /// Stored instead of a biome ID for cells that SyncWithClassicChangeLog marks; reading this
        /// value from a file sets ContainsClassic.
        /// </summary>
        public const short CLASSIC_LOG_ID = -1;

        public bool ContainsClassic
        {
            get
            {
                return this.containsClassic;
            }
            protected set
            {
                this.containsClassic = value;
            }
        }
        private object syncRoot = new object();
        private Dictionary<long, short> biomeLog = new Dictionary<long, short>();
        private bool containsClassic;

        /// <summary>
        /// Puts biomeZ in the upper 32 bits and adds biomeX. For X = 3 and Z = 2 the key is 2 *
        /// 2^32 + 3 = 8589934595. Any negative biomeZ gives a negative key, which SetID and
        /// DeserializeLog both refuse.
        /// </summary>
        public static long GenBiomeHashKey(int biomeX_100, int biomeZ_100)
        {
            long retval = (((long)biomeZ_100 << 32) + biomeX_100);

            return retval;
        }

        /// <summary>
        /// An arithmetic shift recovers Z, and the low 32 bits cast to int give X, so 8589934595
        /// unpacks to X = 3, Z = 2.
        /// </summary>
        public static Vector3i UnpackBiomeHashKey(long key)
        {
            Vector3i retval = new Vector3i()
            {
                Z = (int)(key >> 32),
            };
            retval.X = (int)(key & 0xFFFFFFFF);


            return retval;
        }

        public BiomeTypeLogger()
        {
        }

        public BiomeTypeLogger(Dictionary<long, short> btLog)
        {
            this.biomeLog = btLog;
        }

        public void SyncWithClassicChangeLog(XenominerBiome_TerrainSystem terrainSystem)
        {
            List<long> list = VLockChangeLog.GatherVLockKeys();

            // Cleared first, so it ends true only when the change log has entries now.
            ContainsClassic = false;
            if (list.Count != 0)
            {
                ContainsClassic = true;

                for (int i = 0; i < list.Count; i++)
                {
                    long packedVerterKey = list[i];
                    Vector3i vlockPos = VLockChangeLog.UnpackVLockKeyToWorldPosition_v3i(packedVerterKey);

                    // An arithmetic shift divides by 16 rounding toward negative infinity: X = 37
                    // gives cell 2 and X = -1 gives cell -1.
                    int biomeX_100 = vlockPos.X >> 4;
                    int biomeZ_100 = vlockPos.Z >> 4;

                    // Covers 17 by 17 cells, eight on each side. The X and Z returned by
                    // GetBiomeID form each key, so different offsets can overwrite the same key.
                    for (int offsetZ = -8; offsetZ <= 8; offsetZ++)
                    {
                        for (int offsetX = -8; offsetX <= 8; offsetX++)
                        {
                            Vector3i actual = terrainSystem.GetBiomeID(biomeX_100 + offsetX, biomeZ_100 + offsetZ);

                            long key = BiomeTypeLogger.GenBiomeHashKey(actual.X, actual.Z);

                            this.biomeLog[key] = CLASSIC_LOG_ID;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the key is absent the method returns false and id is 0.
        /// </summary>
        public bool ReturnExistingID(int biomeX, int biomeZ, out short id)
        {
            short container;
            long hashKey = GenBiomeHashKey(biomeX, biomeZ);
            bool retval;
            lock (this.syncRoot)
            {
                retval = this.biomeLog.TryGetValue(hashKey, out container);
                id = container;
            }
            return retval;
        }

        public void SetID(int biomeX, int biomeZ, short id)
        {
            long hashKey = GenBiomeHashKey(biomeX, biomeZ);

            if (hashKey < 0)
            {
                // A negative key breaks into the debugger and the ID is not stored.
                System.Diagnostics.Debugger.Break();
                return;
            }

            lock (this.syncRoot)
            {
                this.biomeLog[hashKey] = id;
            }
        }

        public DynamicCustomBinaryBuffer SerializeLog()
        {
            DynamicCustomBinaryBuffer retval = null;
            lock (this.syncRoot)
            {
                int cnt = this.biomeLog.Values.Count;
                // 4 bytes for the count plus 10 per entry (8-byte long key, 2-byte short value);
                // 100 entries need 1004 bytes.
                int size = 4 + (cnt * 10);
                retval = new DynamicCustomBinaryBuffer(size);
                retval.Write(cnt);
                foreach (var kvp in this.biomeLog)
                {
                    retval.Write(kvp.Key);
                    retval.Write(kvp.Value);
                }
            }
            return retval;
        }

        public void DeserializeLog(DynamicCustomBinaryBuffer buffer)
        {
            int length = buffer.ReadInt32();
            // The new dictionary replaces the map only after the whole buffer is read, and
            // negative keys are dropped. ContainsClassic is only raised here, never cleared.
            Dictionary<long, short> container = new Dictionary<long, short>();
            for (int cnt = 0; cnt < length; cnt++)
            {
                long key = buffer.ReadLong();
                short value = buffer.ReadShort();
                if (key < 0)
                    continue;
                ContainsClassic |= (value == CLASSIC_LOG_ID);
                container[key] = value;
            }
            this.biomeLog = container;
        }

        public bool Load(string worldName)
        {
            bool retval = StorageContainerIO.UseStorageContainer((StorageContainerCallBack)this.LoadCallback, worldName);

            return retval;
        }

        private bool LoadCallback(StorageContainerIO storage, object state)
        {
            string worldName = (string)state;

            string path = string.Format("{0}\\BiomeID.log", worldName);
            System.IO.FileStream fileStream = null;

            // Makes up to ten attempts, 100 ms apart, when reading throws. A missing file returns
            // false at once, and when a debugger is attached the exception is rethrown.
            int tryLimit = 10;
            while (tryLimit != 0)
            {
                try
                {
                    if (storage.CheckFileExists(path))
                    {
                        fileStream = (System.IO.FileStream)storage.SC.OpenFile(path, System.IO.FileMode.Open);

                        DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(new byte[(int)fileStream.Length]);
                        buffer.ReadFromStream(fileStream, (int)fileStream.Length);
                        this.DeserializeLog(buffer);

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception exc)
                {
                    Logger.Log(exc);
                    if (System.Diagnostics.Debugger.IsAttached)
                        throw;

                    System.Threading.Thread.Sleep(100);
                    tryLimit--;
                }
                finally
                {
                    // Runs after every attempt, including the successful return.
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }
            }
            return false;
        }

        public bool Save(string worldName)
        {
            bool retval = StorageContainerIO.UseStorageContainer((StorageContainerCallBack)this.SaveCallback, worldName);

            return retval;
        }

        private bool SaveCallback(StorageContainerIO storage, object state)
        {
            string worldName = state as string;

            // Serializing first means the map's lock is held only while the buffer is built, not
            // during file I/O.
            DynamicCustomBinaryBuffer buffer = this.SerializeLog();

            System.IO.FileStream fileStream = null;
            try
            {
                string path = string.Format("{0}\\BiomeID.log", worldName);
                string dirPath = System.IO.Path.GetDirectoryName(path);

                // A missing folder is created and registered with the storage object, and the new
                // file is registered as well.
                if (!storage.DirectoryExists(dirPath))
                {
                    storage.SC.CreateDirectory(dirPath);
                    storage.AddDirectory(dirPath);
                }

                fileStream = (System.IO.FileStream)storage.SC.CreateFile(path);
                storage.AddFile(path);

                buffer.WriteToStream(fileStream, 0);

                return true;
            }
            catch (Exception exc)
            {
                // Saving makes one attempt; a failure is logged and returns false, or is rethrown
                // when a debugger is attached.
                Logger.Log(exc);
                if (System.Diagnostics.Debugger.IsAttached)
                    throw;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Flush();
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }

            return false;
        }
    }
}
