/*
 * Wraps a biome type log in a network message. Packing puts the logger's serialized buffer under
 * the biome types request code, and unpacking fills a new logger from that buffer.
 */
using System;
using SpaceMiner.XM_TerrainSystem;
using Prilerel.IO;
using Prilerel.Network;

namespace SpaceMiner.Networking.NetMessages
{
    public class BiomeTypeLogMessage
    {
        public static NetworkMessage PackMessage(BiomeTypeLogger btLogger)
        {
            DynamicCustomBinaryBuffer buff = btLogger.SerializeLog();
            NetworkMessage netWorkMessage = new NetworkMessage(); //write message
            netWorkMessage.Code = NetCode.NetCode_RqBiomeTypes;//set code
            netWorkMessage.Buffer = buff;//set data

            return netWorkMessage;
        }

        public static BiomeTypeLogger UnPack(NetworkMessage msg)
        {
            BiomeTypeLogger btLogger = new BiomeTypeLogger();
            btLogger.DeserializeLog(msg.Buffer);
            return btLogger;
            
        }




    }
}
