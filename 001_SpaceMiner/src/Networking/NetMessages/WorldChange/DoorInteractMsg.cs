/*
 * Door interaction request addressed to the host. It packs a door size byte and the door's
 * position, with Y as a single byte, and unpacks them in the same order.
 */
using System;
using Prilerel;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.IO;
using Prilerel.Network.IO;


namespace SpaceMiner.Networking.NetMessages.WorldChange
{
	public class DoorInteractMsg
	{
		/// <summary>
		/// 1 size byte, 4 bytes X, 1 byte Y and 4 bytes Z.
		/// </summary>
		public const int MSGPackLength = 10; // byte + vector3i

		public Vector3i Position { get; private set; }
		public int DoorSize { get; private set; }

		public static NetworkMessage PackMessage(byte size, Vector3i position)
		{
			DynamicCustomBinaryBuffer bb = new DynamicCustomBinaryBuffer(MSGPackLength); // To server
			// Size goes first and is read back as a byte, so DoorSize only ever holds 0 to 255
			// despite being an int.
			bb.Write(size);
			bb.Write(position.X);
			bb.Write((byte)position.Y);
			bb.Write(position.Z);

			return new NetworkMessage
			{
				Code = NetCode.DoorInteract, // NetCode to be send to server only
				Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host,
				Buffer = bb
			};
		}

		public static DoorInteractMsg UnPackMessage(NetworkMessage msg)
		{
			DynamicCustomBinaryBuffer bb = msg.Buffer;

			byte size = bb.ReadByte();
			Vector3i pos;
			pos.X = bb.ReadInt32();
			// Y comes back as 0 to 255, since only its low byte was sent.
			pos.Y = bb.ReadByte();
			pos.Z = bb.ReadInt32();


			return new DoorInteractMsg { DoorSize = size, Position = pos };
		}

	}
}
