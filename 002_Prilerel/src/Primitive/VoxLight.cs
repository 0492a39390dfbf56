/*
 * Light record for one voxel, holding its position, byte color and type, plus an index that packs
 * the position into one number.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Prilerel.TerrainSystem;

namespace Prilerel.Primitive {
	public struct VoxLight {
		public Vector3i Position;

		/// <summary>
		/// =16*Position.Z+Position.X+256*Position.Y, provides a way to
		///  index into the 3D voxel matrix.
		/// </summary>
		public uint VoxelIndex {
			// Packs X into bits 0–3, Z into bits 4–7 and Y from bit 8 up; X=3, Z=2, Y=1 gives 3 +
			// 32 + 256 = 291.
			get {
				return (uint) (
							(Position.X & 15) +
							((uint) (Position.Z & 15))*16 +
							Position.Y*256
				       );
			}
			// Unpacks only the low 16 bits, so Y round-trips only while it is 0 to 255.
			set {
				Position.X = (int) value & 15;
				Position.Z = (int) (value & 0xF0) >> 4;
				Position.Y = (int) (value & 0xFF00) >> 8;
			}
		}

		public Vector3b Color;
		public byte VoxType;

		/// <summary>
		/// Always returns true; the color comes from the codex LightColor entry at the type's byte
		/// value.
		/// </summary>
		public static bool GetVoxLight(ZalbeTo.VoxelType voxelType, out VoxLight voxLight,Vector3i worldPosition) {
			voxLight = default(VoxLight);
			voxLight.Color = new Vector3b(VET_TerrainSystem._voxelCodex.LightColor[(byte)voxelType]);
			voxLight.VoxType = (byte) voxelType;
			voxLight.Position = worldPosition;
			return true;
		}
	}
}
