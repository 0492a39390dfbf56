/*
 * Builds and reads the network message for dropping an item: position, velocity, then the item's
 * own packed data, addressed to the host. UnPackMessage has to read the fields in the same order
 * PackMessage writes them.
 */
using System;
using SpaceMiner.GameObjects;
using Prilerel.Network;
using Prilerel.IO;
using Microsoft.Xna.Framework;

namespace SpaceMiner.Networking.NetMessages
{
    public class DropItemMessage_Drop
    {
        /// <summary>
        /// Holds the drop location that PackMessage receives as position.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 fPosition;
        public Microsoft.Xna.Framework.Vector3 velocity;
        public SpaceMiner.GameObjects.BaseItem item;

        public static Prilerel.Network.NetworkMessage PackMessage(BaseItem baseItem, Vector3 position, Vector3 velocity)
        {
            var buffer = new DynamicCustomBinaryBuffer(150);

            // Writing message
            buffer.Write(position);
            buffer.Write(velocity);
            baseItem.Pack(buffer);

            return new NetworkMessage
            {
                Buffer = buffer,
                Code = NetCode.ItemDrop_Drop,
                Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host
            };
        }

        public static DropItemMessage_Drop UnPackMessage(NetworkMessage msg)
        {
            var buffer = msg.Buffer;

            var fPosition = buffer.ReadVector3();
            var velocity = buffer.ReadVector3();
            // ItemFactory rebuilds the item from what BaseItem.Pack wrote, so sender and receiver
            // must agree on that layout.
            var item = SpaceMiner.GameObjects.ItemFactory.Unpack(buffer);

            return new DropItemMessage_Drop
            {
                fPosition = fPosition,
                velocity = velocity,
                item = item,
            };
        }
    }
}
