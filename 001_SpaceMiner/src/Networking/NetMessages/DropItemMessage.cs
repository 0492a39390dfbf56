using System;
using Prilerel.Network;
using Prilerel.IO;
using Prilerel;
using CustomIoBinaryBuffer = Prilerel.IO.CustomBinaryBuffer;
using SpaceMiner.GameObjects;


/// <summary>
/// This is the User requesting a drop of an item.
//  This message is sent to all clients by the Server.
/// </summary>
namespace SpaceMiner.Networking.NetMessages
{
    public class DropItemMessage_PickUp
    {
        public int NetworkId;

        public static NetworkMessage PackMessage(BaseItem baseItem)
        {
            // Capacity is one int, the four bytes of the network id. Keep it in step with what is
            // written below.
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(sizeof(int));

            buffer.Write(baseItem.NetworkId);

            NetworkMessage netMessage = new NetworkMessage();
            netMessage.Buffer = buffer;
            // The code is what tells receivers which UnPackMessage to use. Pick-up and delete
            // carry the same bytes and differ only here.
            netMessage.Code = NetCode.DropItem_PickUp;

            return netMessage;
        }
        public static DropItemMessage_PickUp UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;

            // Reads must mirror PackMessage exactly: one int, the network id, nothing more.
            int networkId = buffer.ReadInt32();

            DropItemMessage_PickUp ret = new DropItemMessage_PickUp();
            ret.NetworkId = networkId;

            return ret;
        }
    }

    //This message is sent to the Server by the client that owns the BaseItem.
    //From the Server to tell the Client has the ownership.
    //From the Client to tell the Server to delete.
    public class DropItemMessage_ACK
    {
        public int NetworkId;
        public int AckToThisPlayerUniqueId;

        public static NetworkMessage PackMessage(BaseItem baseItem, int ackPlayerUniqueID)
        {
            // Two ints, eight bytes: the network id first, then the player's unique id.
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(sizeof(int) * 2);

            buffer.Write(baseItem.NetworkId);
            // The player id goes second. UnPackMessage reads in this same order, so changing the
            // order on one side only swaps the two fields.
            buffer.Write(ackPlayerUniqueID);

            NetworkMessage netMessage = new NetworkMessage();
            netMessage.Buffer = buffer;
            netMessage.Code = NetCode.DropItem_Ack;

            return netMessage;
        }
        public static DropItemMessage_ACK UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;

            int networkId = buffer.ReadInt32();

            int ackPlayerUniqueID = buffer.ReadInt32();

            DropItemMessage_ACK ret = new DropItemMessage_ACK();
            ret.NetworkId = networkId;
            ret.AckToThisPlayerUniqueId = ackPlayerUniqueID;
            return ret;
        }
    }

    //This message is sent to the Server by the client that owns the BaseItem.
    //So the Server can tell the client.
    public class DropItemMessage_Rewind
    {
        public int NetworkId;

        /// <summary>
        /// Takes a bare id rather than a BaseItem, so it can be packed when only the id is at hand.
        /// </summary>
        public static NetworkMessage PackMessage(int rewindItemNetworkId)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(sizeof(int));

            buffer.Write(rewindItemNetworkId);

            NetworkMessage netMessage = new NetworkMessage();
            netMessage.Buffer = buffer;
            netMessage.Code = NetCode.DropItem_Rewind;

            return netMessage;
        }
        public static DropItemMessage_Rewind UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;

            int networkId= buffer.ReadInt32();

            DropItemMessage_Rewind ret = new DropItemMessage_Rewind();
            ret.NetworkId = networkId;
            return ret;
        }
    }
    
    //This message is sent to the Client by the Server.
    public class DropItemMessage_Delete
    {
        public int NetworkId;

        public static NetworkMessage PackMessage(BaseItem baseItem)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(sizeof(int));

            buffer.Write(baseItem.NetworkId);

            NetworkMessage netMessage = new NetworkMessage();
            netMessage.Buffer = buffer;
            netMessage.Code = NetCode.DropItem_Delete;

            return netMessage;
        }

        public static DropItemMessage_Delete UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;

            int networkId = buffer.ReadInt32();

            DropItemMessage_Delete ret = new DropItemMessage_Delete();
            ret.NetworkId = networkId;

            return ret;
        }
    }
}
