/*
 * Acknowledgement of a set-voxel request. It repeats the voxel type and position, adds the unique
 * id of the gamer it targets, and appends a packed item when SetVoxelMessage.IsItem accepts the
 * type. UnPackMessage reads these fields back in the order they were written.
 */
using System;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.IO;

using SpaceMiner.GameObjects;


namespace SpaceMiner.Networking.NetMessages
{
	public class SetVoxelMessage_ACK
	{
		/// <summary>
		/// 1 type byte, 4 + 1 + 4 position bytes and 4 bytes of gamer id.
		/// </summary>
		public const int MSGPackLength = 14;

		public byte VoxelType { get; private set; }
		public Vector3i Position { get; private set; }
		public BaseItem item { get; private set; }
		public int AckTargetPlayerUniqueId { get; private set; }


		public static NetworkMessage PackMessage(SetVoxelCommand svc, BaseItem bi, PrilerelNetworkGamer gamer)
		{
			DynamicCustomBinaryBuffer bb = new DynamicCustomBinaryBuffer(MSGPackLength);

			bb.Write(svc.VType);
			bb.Write(svc.Position.X);
			bb.Write((byte)svc.Position.Y);
			bb.Write(svc.Position.Z);
			// The gamer must be non-null; its UniqueID comes back as AckTargetPlayerUniqueId.
			bb.Write(gamer.UniqueID);

			if (bi != null && SetVoxelMessage.IsItem(svc.VType))
			{
				bi.Position = svc.Position;
				bi.Pack(bb);
			}

			return new NetworkMessage
			{
				Buffer = bb,
				Code = NetCode.SetVoxel_Ack,
				Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host
			};
		}

		public static SetVoxelMessage_ACK UnPackMessage(NetworkMessage msg)
		{
			DynamicCustomBinaryBuffer bb = msg.Buffer;

			byte vType = bb.ReadByte();

			Vector3i pos;
			pos.X = bb.ReadInt32();
			pos.Y = bb.ReadByte();
			pos.Z = bb.ReadInt32();

			int ackTargetPlayerUniqueId = bb.ReadInt32();

			// The item is read only after the gamer id, mirroring the write order above.
			BaseItem item = (SetVoxelMessage.IsItem(vType)) ? ItemFactory.Unpack(bb) : null;


			return new SetVoxelMessage_ACK { VoxelType = vType, Position = pos, item = item, AckTargetPlayerUniqueId = ackTargetPlayerUniqueId };
		}
	}
}
