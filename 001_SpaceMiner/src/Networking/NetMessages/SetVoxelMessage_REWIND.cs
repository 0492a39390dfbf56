/*
 * Rewind message for a voxel set. It has the same layout as SetVoxelMessage (type byte, X, Y as a
 * byte, Z and an optional item) but carries its own net code. Packing and unpacking use
 * SetVoxelMessage.IsItem to agree on whether an item follows.
 */
using System;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.IO;

using SpaceMiner.GameObjects;


namespace SpaceMiner.Networking.NetMessages
{
	public class SetVoxelMessage_REWIND
	{
		public const int MSGPackLength = 10;

		public byte VoxelType { get; private set; }
		public Vector3i Position { get; private set; }
		public BaseItem item { get; private set; }

		public static NetworkMessage PackMessage(Vector3i position, byte vType, BaseItem bi)
		{
			DynamicCustomBinaryBuffer bb = new DynamicCustomBinaryBuffer(MSGPackLength);

			bb.Write(vType);
			bb.Write(position.X);
			bb.Write((byte)position.Y);
			bb.Write(position.Z);

			// Only non-null items of item or model types are packed, after their Position is set
			// to the voxel position.
			if (bi != null && SetVoxelMessage.IsItem(vType))
			{
				bi.Position = position;
				bi.Pack(bb);
			}

			return new NetworkMessage
			{
				Buffer = bb,
				Code = NetCode.SetVoxel_Rewind,
				Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host
			};
		}

		public static SetVoxelMessage_REWIND UnPackMessage(NetworkMessage msg)
		{
			DynamicCustomBinaryBuffer bb = msg.Buffer;

			byte vType = bb.ReadByte();

			Vector3i pos;
			pos.X = bb.ReadInt32();
			pos.Y = bb.ReadByte();
			pos.Z = bb.ReadInt32();

			// A type that IsItem accepts makes the reader expect an item in the buffer; otherwise
			// item is null.
			BaseItem item = (SetVoxelMessage.IsItem(vType)) ? ItemFactory.Unpack(bb) : null;


			return new SetVoxelMessage_REWIND { VoxelType = vType, Position = pos, item = item };
		}
	}
}
