/*
 * Three messages for voxel removal over the network: a request addressed to the host, an
 * acknowledgement that adds a target player id, voxel type and optional item, and a rewind that
 * holds only a position. Each class pairs a static PackMessage, which writes a
 * DynamicCustomBinaryBuffer, with an UnPackMessage that must read the same fields in the same
 * order. Every position is written as int32 X, one byte Y and int32 Z, so Y survives only in the
 * range 0 to 255.
 */
using System;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.IO;
using Prilerel.Network.IO;

using SpaceMiner.GameObjects;


namespace SpaceMiner.Networking.NetMessages
{
	public class RemoveVoxelMessage
	{
		/// <summary>
		/// 4 bytes X, 1 byte Y, 4 bytes Z, then 1 byte for the removal type.
		/// </summary>
		public const int MSGPackLength = 10;

		public Vector3i Position { get; set; }
		public byte RemoveVoxType { get; set; }


		public static NetworkMessage PackMessage(Vector3i Position, byte removeVoxType)
		{
			DynamicCustomBinaryBuffer bb = new DynamicCustomBinaryBuffer(MSGPackLength); // To server

			bb.Write(Position.X);
			// The byte cast keeps the low 8 bits, so a Y of 300 arrives as 44.
			bb.Write((byte)Position.Y);
			bb.Write(Position.Z);

			bb.Write(removeVoxType);

			return new NetworkMessage
			{
				Buffer = bb,
				Code = NetCode.RemoveVoxel, // NetCode to be send to server only
				Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host,
			};
		}


		public static RemoveVoxelMessage UnPackMessage(NetworkMessage msg)
		{
			DynamicCustomBinaryBuffer bb = msg.Buffer;

			Vector3i pos;
			pos.X = bb.ReadInt32();
			pos.Y = bb.ReadByte();
			pos.Z = bb.ReadInt32();

			byte removeVoxType = bb.ReadByte();

			return new RemoveVoxelMessage { Position = pos, RemoveVoxType = removeVoxType };
		}

	}
}

namespace SpaceMiner.Networking.NetMessages
{
	public class RemoveVoxelMessage_ACK
	{
		/// <summary>
		/// Holds the target player's id and the voxel type besides the position.
		/// </summary>
		public const int MSGPackLength = 17;

		public Vector3i Position { get; private set; }
		public BaseItem Item { get; private set; }
		public byte VType { get; private set; }
		public int AckTargetPlayerUniqueId { get; private set; }


		public static NetworkMessage PackMessage(Vector3i position, BaseItem item, byte vType, int ackTargetPlayerUniqueId)
		{
			DynamicCustomBinaryBuffer bb = new DynamicCustomBinaryBuffer(MSGPackLength);

			bb.Write(position.X);
			bb.Write((byte)position.Y);
			bb.Write(position.Z);
			bb.Write(ackTargetPlayerUniqueId);
			// The item check on unpack reads this type byte, so it must come after the position
			// and id, as UnPackMessage expects.
			bb.Write(vType); // Needed so the client knows the type

			// An item is appended only when it is non-null and not a VoxelStackItem; its Position
			// is overwritten with the removed voxel's position first.
			if (item != null && !(item is VoxelStackItem))
			{
				item.Position = position;
				item.Pack(bb);
			}

			return new NetworkMessage
			{
				Buffer = bb,
				Code = NetCode.RemoveVoxel_Ack
			};
		}

		public static RemoveVoxelMessage_ACK UnPackMessage(NetworkMessage msg)
		{
			DynamicCustomBinaryBuffer bb = msg.Buffer;

			Vector3i pos;
			pos.X = bb.ReadInt32();
			pos.Y = bb.ReadByte();
			pos.Z = bb.ReadInt32();

			int ackTargetPlayerUniqueId = bb.ReadInt32();
			byte vType = bb.ReadByte();

			// An item is read from the rest of the buffer whenever SetVoxelMessage.IsItem says the
			// type is an item or model, otherwise Item is null.
			BaseItem item = (SetVoxelMessage.IsItem(vType)) ? ItemFactory.Unpack(bb) : null;

			return new RemoveVoxelMessage_ACK { Position = pos, AckTargetPlayerUniqueId = ackTargetPlayerUniqueId, Item = item, VType = vType };
		}

	}
}

namespace SpaceMiner.Networking.NetMessages
{
	public class RemoveVoxelMessage_REWIND
	{
		/// <summary>
		/// 4 bytes X, 1 byte Y and 4 bytes Z; no other field follows.
		/// </summary>
		public const int MSGPackLength = 9;

		public Vector3i Position { get; private set; }

		public static NetworkMessage PackMessage(Vector3i position)
		{
			DynamicCustomBinaryBuffer bb = new DynamicCustomBinaryBuffer(MSGPackLength);

			bb.Write(position.X);
			bb.Write((byte)position.Y);
			bb.Write(position.Z);

			return new NetworkMessage
			{
				Buffer = bb,
				Code = NetCode.RemoveVoxel_Rewind
			};
		}

		public static RemoveVoxelMessage_REWIND UnPackMessage(NetworkMessage msg)
		{
			DynamicCustomBinaryBuffer bb = msg.Buffer;

			Vector3i pos;
			pos.X = bb.ReadInt32();
			pos.Y = bb.ReadByte();
			pos.Z = bb.ReadInt32();

			return new RemoveVoxelMessage_REWIND { Position = pos };
		}

	}
}
