/*
 * Carries a world's setup data between network peers: seed, world id, time, spawn height, spawn
 * value and terrain system type. PackMessage writes these values into a binary buffer in a fixed
 * order and wraps it in a non-broadcast NetworkMessage with the WorldInfo code. UnPack reads them
 * back in that same order, so the two methods must change together. Time travels as float minutes
 * since GlobalHelpers.StartTime, so both sides need the same start time.
 */
using System;
using Prilerel;
using Prilerel.IO;
using Prilerel.Network;

namespace SpaceMiner.Networking.NetMessages
{
    public class WorldInfo
    {
        /// <summary>
        /// Initial capacity given to the buffer created in PackMessage.
        /// </summary>
        public const int MSGPackLength = 21;

        public uint WorldSeed, WorldId;
        public byte SpawnHeight;
        public ushort Spawn;
        public DateTime Time;
        public byte TerrainSystemType;

        public WorldInfo(uint seed, uint worldId, DateTime time, byte height, ushort spawn, byte terrainSystemType)
        {
            WorldSeed = seed;
            WorldId = worldId;
            Time = time;
            SpawnHeight = height;
            Spawn = spawn;
            TerrainSystemType = terrainSystemType;
        }

        /// <summary>
        /// WorldSeed, WorldId, Time
        /// </summary>
        public static NetworkMessage PackMessage(uint seed, uint id, DateTime time, byte height, ushort spawn, byte terrainSystemType)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(MSGPackLength);
            buffer.Write(seed);
            buffer.Write(id);
            // Time is sent as float minutes relative to GlobalHelpers.StartTime, so 90 seconds
            // after start is written as 1.5.
            buffer.Write((float)(time - GlobalHelpers.StartTime).TotalMinutes);
            buffer.Write(height);
            buffer.Write(spawn);
            buffer.Write(terrainSystemType);

            NetworkMessage worldInfo = new NetworkMessage();
            worldInfo.Code = NetCode.WorldInfo;
            worldInfo.Buffer = buffer;
            worldInfo.Broadcast = false;
            return worldInfo;
        }

        public static WorldInfo UnPack(NetworkMessage msg)
        {
            UInt32 seed, worldId;
            DynamicCustomBinaryBuffer buff = msg.Buffer;
            seed = buff.ReadUInt32();
            worldId = buff.ReadUInt32();
            float minutes = buff.ReadFloat();
            byte spawnHeight = buff.ReadByte();
            ushort spawn = buff.ReadUshort();
            byte terrainSystemType = buff.ReadByte();

            // Rebuilds the time by adding the received minutes back onto the same StartTime.
            DateTime t = GlobalHelpers.StartTime;
            t = t.AddMinutes(minutes);
            return new WorldInfo(seed, worldId, t, spawnHeight, spawn, terrainSystemType);
        }
    }
}
