/*
 * Serializes two item lists, world items and dropped items, into one SyncItems message addressed
 * to the host, and rebuilds them on receipt. Each list is written as an Int32 count followed by
 * each item's own Pack output. UnPackMessage reads in exactly that order and relies on
 * ItemFactory.Unpack consuming precisely what Pack wrote, so the two lists stay aligned in the
 * buffer.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Prilerel.GameObjects;
using Prilerel.Network;
using Prilerel.IO;

using SpaceMiner.GameObjects;

namespace SpaceMiner.Networking.NetMessages
{
    /// <summary>
    /// Represents a network message that is used to sync up world items.
    /// </summary>
    public class SyncWorldItemsMessage
    {
        public List<BaseItem> WorldItemsList;
        public List<BaseItem> DroppedItemsList;

        /// <summary>
        /// Packs the message.
        /// </summary>
        public static NetworkMessage PackMessage(List<BaseItem> worldItems, List<BaseItem> droppedItems)
        {
            DynamicCustomBinaryBuffer msg = new DynamicCustomBinaryBuffer(128);

            // The count comes first so the reader knows how many items to decode; an empty list
            // writes just a zero.
            msg.Write(worldItems.Count);
            foreach (var item in worldItems)
            {
                item.Pack(msg);
            }


            // The dropped count sits directly after the last packed world item, so any item whose
            // Pack and ItemFactory.Unpack disagree shifts this read.
            msg.Write(droppedItems.Count);
            foreach (var item in droppedItems)
            {
                item.Pack(msg);
            }

            return new NetworkMessage
            {
                Code = NetCode.SyncItems,
                Buffer = msg,
                Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host
            };
        }


        /// <summary>
        /// Unpacks the message.
        /// </summary>
        public static SyncWorldItemsMessage UnPackMessage(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;

            int worldCount = buffer.ReadInt32();
            var worldItemsList = new List<BaseItem>();
            for (int i = 0; i < worldCount; i++)
            {
                worldItemsList.Add(ItemFactory.Unpack(buffer));
            }

            // Read only after every world item has been unpacked, matching the write order.
            int droppedCount = buffer.ReadInt32();
            var droppedItemsList = new List<BaseItem>();
            for (int i = 0; i < droppedCount; i++)
            {
                droppedItemsList.Add(ItemFactory.Unpack(buffer));
            }

            // Both lists are always created, so they are empty rather than null when their counts
            // are zero.
            var mesg = new SyncWorldItemsMessage();
            mesg.WorldItemsList = worldItemsList;
            mesg.DroppedItemsList = droppedItemsList;

            return mesg;
        }
    }
}
