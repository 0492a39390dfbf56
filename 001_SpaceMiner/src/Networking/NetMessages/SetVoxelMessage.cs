/*
 * Builds and reads the set-voxel request addressed to the host: a voxel type byte, a position with
 * Y sent as a single byte, and a packed BaseItem when the type counts as an item. IsItem is the
 * shared test that the ACK and REWIND messages also use to decide whether an item follows the
 * fixed fields.
 */
using System;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.IO;

using SpaceMiner.GameObjects;


namespace SpaceMiner.Networking.NetMessages
{
	public class SetVoxelMessage
	{
		public const int MSGPackLength = 10; // byte + Vector3i

		public byte VoxelType { get; set; }
		public Vector3i Position { get; set; }
		public BaseItem item { get; set; }




		public static NetworkMessage PackMessage(SetVoxelCommand svc, BaseItem bi)
		{
			DynamicCustomBinaryBuffer bb = new DynamicCustomBinaryBuffer(MSGPackLength); // To server

			bb.Write(svc.VType);
			bb.Write(svc.Position.X);
			bb.Write((byte)svc.Position.Y);
			bb.Write(svc.Position.Z);
			
			// Packing also overwrites the item's Position with the target voxel position.
			if (bi != null && IsItem(svc.VType))
			{
				bi.Position = svc.Position;
				bi.Pack(bb);
			}
			
			return new NetworkMessage
			{
				Buffer = bb,
				Code = NetCode.SetVoxel, // NetCode to be send to server only
				Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host
			};
		}

		public static SetVoxelMessage UnPackMessage(NetworkMessage msg)
		{
			DynamicCustomBinaryBuffer bb = msg.Buffer;

			byte vType = bb.ReadByte();

			Vector3i pos;
			pos.X = bb.ReadInt32();
			pos.Y = bb.ReadByte();
			pos.Z = bb.ReadInt32();

			// The reader takes an item only when IsItem(vType) holds, so the writer's condition
			// must match for the buffer to line up.
			BaseItem item = (IsItem(vType)) ? ItemFactory.Unpack(bb) : null;


			return new SetVoxelMessage { VoxelType = vType, Position = pos, item = item };
		}




		/// <summary>
		/// Any type flagged IsModel in the voxel codex counts as an item; otherwise only the
		/// VoxelTypeVital.Item type does.
		/// </summary>
		public static bool IsItem(byte voxelType)
		{

			if (!Prilerel.TerrainSystem.VET_TerrainSystem._voxelCodex.IsModel[voxelType])
			{
				return voxelType == (byte)VoxelTypeVital.Item;
			}
			return true;
		}

	}
}
