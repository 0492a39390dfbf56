/*
 * Sends a single item over the network as a terrain update. The two classes differ only in net
 * code: the client notice uses the client update code and the host notice uses the host update
 * code. Packing writes the item with BaseItem.Pack into a buffer created with size 64. Unpacking
 * rebuilds the item through ItemFactory.Unpack and wraps it in a new message object.
 */
using System;
using Prilerel;
using SpaceMiner.GameObjects;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.TerrainSystem;

namespace SpaceMiner.Networking.NetMessages
{
    public class TerraingGenMessage_NotifyClient
    {
        

        public BaseItem item;

        public static NetworkMessage PackMessage(BaseItem baseItem)
        {
            DynamicCustomBinaryBuffer buff = new DynamicCustomBinaryBuffer(64);
            baseItem.Pack(buff);
            
            NetworkMessage netWorkMessage = new NetworkMessage(); //write message
            netWorkMessage.Buffer = buff;//set data
            netWorkMessage.Code = NetCode.NetCode_RqClientUpdateTerrain;//set code
            netWorkMessage.Gamer_To = null;

            return netWorkMessage;

        }

        public static TerraingGenMessage_NotifyClient UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buff = msg.Buffer;
            // The buffer must hold exactly what PackMessage wrote, since ItemFactory.Unpack reads
            // back the layout BaseItem.Pack produced.
            BaseItem value = ItemFactory.Unpack(buff);

            TerraingGenMessage_NotifyClient tgm = new TerraingGenMessage_NotifyClient();
            tgm.item = value;
            
            
            return tgm;
        }

    }

    public class TerraingGenMessage_NotifyHost
    {
        public BaseItem item;

        public static NetworkMessage PackMessage(BaseItem baseItem)
        {
            DynamicCustomBinaryBuffer buff = new DynamicCustomBinaryBuffer(64);
            baseItem.Pack(buff);

            NetworkMessage netWorkMessage = new NetworkMessage(); //write message
            netWorkMessage.Buffer = buff;//set data
            netWorkMessage.Code = NetCode.NetCode_RqHostUpdateTerrain;//set code
            netWorkMessage.Gamer_To = null;

            return netWorkMessage;
        }

        public static TerraingGenMessage_NotifyHost UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buff = msg.Buffer;

            // The same layout rule as for the client notice applies: this reads only what
            // PackMessage wrote.
            BaseItem value = ItemFactory.Unpack(buff);

            TerraingGenMessage_NotifyHost tgm = new TerraingGenMessage_NotifyHost();
            tgm.item = value;

            return tgm;
            
            
        }
    }
}
