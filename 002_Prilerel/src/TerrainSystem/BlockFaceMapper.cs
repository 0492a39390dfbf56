/*
 * Builds tables of texture coordinates for the six faces of each voxel type on a texture sheet. A
 * static factory picks a mapper from the sheet definition's style, and each mapper fills the
 * shared FaceUVs array with 24 entries per voxel: four corners for each of six faces. The
 * unaligned mapper places each face on a tile named by index, while the aligned mapper lays each
 * block out as a row of six face strips in a fixed grid. Coordinates are inset from cell edges and
 * snapped to a 1/32768 grid before being packed into NormalizedShort2.
 */
using System;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Prilerel.TerrainSystem {
	public class BlockFaceMapper {
		/// <summary>
		/// Flat table indexed as voxel*24 + face*4 + corner; any slot a mapper never writes keeps
		/// zero for both coordinates.
		/// </summary>
		public NormalizedShort2[] FaceUVs;

		/// <summary>
		/// NORMAL_UNALIGNED and COLOR62 both get the tile-index mapper, and any other style
		/// unmatched below yields null, so callers must check the result.
		/// </summary>
		public static BlockFaceMapper AllocateBlockFaceMapper(VETTextureSheetDef def) {
			switch ( def.Style ) {
				case VETTextureSheetDef.SheetStyle.NORMAL_UNALIGNED:
					return new BlockFaceMapper_Unaligned(def);
				case VETTextureSheetDef.SheetStyle.NORMAL_ALIGNED:
					// The aligned layout ignores def and always uses a grid three blocks wide and
					// eighteen high, 54 blocks in all.
					return new BlockFaceMapper_AlignedOutwards(3, 18);
				case VETTextureSheetDef.SheetStyle.COLOR62:
					return new BlockFaceMapper_Unaligned(def);
			}
			return null;
		}
	}

	/// <summary>
	/// Fills face coordinates from per-voxel tile indices, one tile per face, wherever those tiles
	/// sit on the sheet.
	/// </summary>
	class BlockFaceMapper_Unaligned : BlockFaceMapper {
		public BlockFaceMapper_Unaligned(VETTextureSheetDef def) {
			// Sorts the definition's own list in place and then takes the last tile's VoxelIndex
			// plus one as the voxel count, so the sort must put the highest VoxelIndex last; an
			// empty list has no last element to read.
			def.VoxelTextureTiles.Sort();
			int numVoxels = def.VoxelTextureTiles[def.VoxelTextureTiles.Count-1].VoxelIndex + 1;
			// Example: a highest VoxelIndex of 9 gives 10 voxels and 240 entries, and voxel
			// indices with no tile stay zero.
			FaceUVs = new NormalizedShort2[numVoxels * 6 * 4];
			int x, y;
			float u1,u2,v1,v2;
			foreach ( VoxelTextureTile tile in def.VoxelTextureTiles ) {
				// Splits the tile index into row x and column y; with TilesWide 8, TopIndex 19
				// gives row 2, column 3. The row feeds u, measured against SheetHeight, and the
				// column feeds v, measured against SheetWidth.
				x = tile.TopIndex / def.TilesWide;
				y = tile.TopIndex % def.TilesWide;
				// Each edge is pulled inward by one pixel plus the gutter; with TileSize 32,
				// gutter 2 and SheetHeight 256, row 2 gives u1 = 67/256 and u2 = 93/256.
				u1 = ((float) (x*def.TileSize + 1 + def.GutterWidth)) / def.SheetHeight;
				u2 = ((float)((x + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetHeight;
				v1 = ((float) (y*def.TileSize + 1 + def.GutterWidth)) / def.SheetWidth;
				v2 = ((float)((y + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetWidth;
				// Snaps each value to the nearest multiple of 1/32768, rounding halves up for
				// values that are not negative. For example, 1/3 becomes 10923/32768, while 67/256
				// is already on the grid and stays 8576/32768.
				u1 = (float) ((int) (u1*32768d + 0.5d)/32768d);
				u2 = (float) ((int) (u2*32768d + 0.5d)/32768d);
				v1 = (float) ((int) (v1*32768d + 0.5d)/32768d);
				v2 = (float) ((int) (v2*32768d + 0.5d)/32768d);
				// The corner order is (v1,u2), (v1,u1), (v2,u1), (v2,u2), with the column
				// coordinate first; the top face fills slots 0 to 3.
				FaceUVs[tile.VoxelIndex*24] = new NormalizedShort2(v1,u2);
				FaceUVs[tile.VoxelIndex*24 + 1] = new NormalizedShort2(v1,u1);
				FaceUVs[tile.VoxelIndex*24 + 2] = new NormalizedShort2(v2,u1);
				FaceUVs[tile.VoxelIndex*24 + 3] = new NormalizedShort2(v2,u2);
				// The same steps repeat for the front face in slots 4 to 7, then right in 8 to 11,
				// bottom in 12 to 15, back in 16 to 19 and left in 20 to 23.
				x = tile.FrontIndex / def.TilesWide;
				y = tile.FrontIndex % def.TilesWide;
				u1 = ((float) (x*def.TileSize + 1 + def.GutterWidth)) / def.SheetHeight;
				u2 = ((float)((x + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetHeight;
				v1 = ((float) (y*def.TileSize + 1 + def.GutterWidth)) / def.SheetWidth;
				v2 = ((float)((y + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetWidth;
				u1 = (float) ((int) (u1*32768d + 0.5d)/32768d);
				u2 = (float) ((int) (u2*32768d + 0.5d)/32768d);
				v1 = (float) ((int) (v1*32768d + 0.5d)/32768d);
				v2 = (float) ((int) (v2*32768d + 0.5d)/32768d);
				FaceUVs[tile.VoxelIndex*24+4] = new NormalizedShort2(v1,u2);
				FaceUVs[tile.VoxelIndex*24+5] = new NormalizedShort2(v1,u1);
				FaceUVs[tile.VoxelIndex*24+6] = new NormalizedShort2(v2,u1);
				FaceUVs[tile.VoxelIndex*24+7] = new NormalizedShort2(v2,u2);
				x = tile.RightIndex / def.TilesWide;
				y = tile.RightIndex % def.TilesWide;
				u1 = ((float) (x*def.TileSize + 1 + def.GutterWidth)) / def.SheetHeight;
				u2 = ((float)((x + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetHeight;
				v1 = ((float) (y*def.TileSize + 1 + def.GutterWidth)) / def.SheetWidth;
				v2 = ((float)((y + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetWidth;
				u1 = (float) ((int) (u1*32768d + 0.5d)/32768d);
				u2 = (float) ((int) (u2*32768d + 0.5d)/32768d);
				v1 = (float) ((int) (v1*32768d + 0.5d)/32768d);
				v2 = (float) ((int) (v2*32768d + 0.5d)/32768d);
				FaceUVs[tile.VoxelIndex*24+8] = new NormalizedShort2(v1,u2);
				FaceUVs[tile.VoxelIndex*24+9] = new NormalizedShort2(v1,u1);
				FaceUVs[tile.VoxelIndex*24+10] = new NormalizedShort2(v2,u1);
				FaceUVs[tile.VoxelIndex*24+11] = new NormalizedShort2(v2,u2);
				x = tile.BottomIndex / def.TilesWide;
				y = tile.BottomIndex % def.TilesWide;
				u1 = ((float) (x*def.TileSize + 1 + def.GutterWidth)) / def.SheetHeight;
				u2 = ((float)((x + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetHeight;
				v1 = ((float) (y*def.TileSize + 1 + def.GutterWidth)) / def.SheetWidth;
				v2 = ((float)((y + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetWidth;
				u1 = (float) ((int) (u1*32768d + 0.5d)/32768d);
				u2 = (float) ((int) (u2*32768d + 0.5d)/32768d);
				v1 = (float) ((int) (v1*32768d + 0.5d)/32768d);
				v2 = (float) ((int) (v2*32768d + 0.5d)/32768d);
				FaceUVs[tile.VoxelIndex*24+12] = new NormalizedShort2(v1,u2);
				FaceUVs[tile.VoxelIndex*24+13] = new NormalizedShort2(v1,u1);
				FaceUVs[tile.VoxelIndex*24+14] = new NormalizedShort2(v2,u1);
				FaceUVs[tile.VoxelIndex*24+15] = new NormalizedShort2(v2,u2);
				x = tile.BackIndex / def.TilesWide;
				y = tile.BackIndex % def.TilesWide;
				u1 = ((float) (x*def.TileSize + 1 + def.GutterWidth)) / def.SheetHeight;
				u2 = ((float)((x + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetHeight;
				v1 = ((float) (y*def.TileSize + 1 + def.GutterWidth)) / def.SheetWidth;
				v2 = ((float)((y + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetWidth;
				u1 = (float) ((int) (u1*32768d + 0.5d)/32768d);
				u2 = (float) ((int) (u2*32768d + 0.5d)/32768d);
				v1 = (float) ((int) (v1*32768d + 0.5d)/32768d);
				v2 = (float) ((int) (v2*32768d + 0.5d)/32768d);
				FaceUVs[tile.VoxelIndex*24+16] = new NormalizedShort2(v1,u2);
				FaceUVs[tile.VoxelIndex*24+17] = new NormalizedShort2(v1,u1);
				FaceUVs[tile.VoxelIndex*24+18] = new NormalizedShort2(v2,u1);
				FaceUVs[tile.VoxelIndex*24+19] = new NormalizedShort2(v2,u2);
				x = tile.LeftIndex / def.TilesWide;
				y = tile.LeftIndex % def.TilesWide;
				u1 = ((float) (x*def.TileSize + 1 + def.GutterWidth)) / def.SheetHeight;
				u2 = ((float)((x + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetHeight;
				v1 = ((float) (y*def.TileSize + 1 + def.GutterWidth)) / def.SheetWidth;
				v2 = ((float)((y + 1)*def.TileSize - 1 - def.GutterWidth)) / def.SheetWidth;
				u1 = (float) ((int) (u1*32768d + 0.5d)/32768d);
				u2 = (float) ((int) (u2*32768d + 0.5d)/32768d);
				v1 = (float) ((int) (v1*32768d + 0.5d)/32768d);
				v2 = (float) ((int) (v2*32768d + 0.5d)/32768d);
				FaceUVs[tile.VoxelIndex*24+20] = new NormalizedShort2(v1,u2);
				FaceUVs[tile.VoxelIndex*24+21] = new NormalizedShort2(v1,u1);
				FaceUVs[tile.VoxelIndex*24+22] = new NormalizedShort2(v2,u1);
				FaceUVs[tile.VoxelIndex*24+23] = new NormalizedShort2(v2,u2);
			}
		}
	}

	/// <summary>
	/// Maps a fixed grid of blocks in which each block's cell is cut horizontally into six equal
	/// face strips.
	/// </summary>
	class BlockFaceMapper_AlignedOutwards : BlockFaceMapper {

		public BlockFaceMapper_AlignedOutwards(int sheetBlocksWide, int sheetBlocksHigh) {
			// With the 3×18 grid from the factory, this is 54 blocks and 1296 entries.
			int numMapBlocks = sheetBlocksHigh*sheetBlocksWide;
			int numMapFaces = numMapBlocks*6*4;
			FaceUVs = new NormalizedShort2[numMapFaces];

			// The two terms added together give each inset from a cell edge. For 3×18, both axes
			// work out to 1/1440 + 8/1440 = 9/1440 of the sheet, which is 9/80 of a row's height
			// and of a strip's width, since both of those equal 80/1440.
			float heightPerMemberOnSheetVertically = (1.0f/(sheetBlocksHigh*80.0f));
			float heightPerMemberOnSheetHorizontally = (1.0f/(sheetBlocksWide*80.0f*6.0f));
			float horizontalOffset = 8.0f / (sheetBlocksWide*6.0f*80.0f);
			float verticalOffset = 8.0f / (sheetBlocksHigh * 80.0f);

			// Rows run in the outer loop and columns in the inner one, so the block at row k and
			// column i lands at mapIndex k*sheetBlocksWide + i.
			int mapIndex = 0;
			for ( int k = 0; k < sheetBlocksHigh; k++ ) {
				// Row bounds are inset from both edges; for k = 0 in the 3×18 grid, v_1 = 0.00625
				// and v_2 = 1/18 − 0.00625 ≈ 0.04931.
				float v_1 = ((float) k / sheetBlocksHigh) + heightPerMemberOnSheetVertically + verticalOffset;
				float v_2 = ((float) (k + 1.0f) / sheetBlocksHigh) - heightPerMemberOnSheetVertically - verticalOffset;
				for ( int i = 0; i < sheetBlocksWide; i++ ) {
					// Odd-numbered values open the six strips and even-numbered values close them.
					// Strip f runs from i/sheetBlocksWide + f/(6*sheetBlocksWide) plus the inset
					// to the next strip boundary minus the inset, so u_1 and u_2 bound strip 0 and
					// u_11 and u_12 bound strip 5.
					double u_1 = ((float) i / sheetBlocksWide) + heightPerMemberOnSheetHorizontally+horizontalOffset; ;
					double u_2 =  ((float) i / sheetBlocksWide) + 1.0f/(6*sheetBlocksWide)-heightPerMemberOnSheetHorizontally-horizontalOffset;
					double u_3 = ((float) i / sheetBlocksWide) + 1.0f/(6*sheetBlocksWide)+heightPerMemberOnSheetHorizontally+horizontalOffset;
					double u_4 = ((float) i / sheetBlocksWide) + 2.0f/(6*sheetBlocksWide)-heightPerMemberOnSheetHorizontally-horizontalOffset;
					double u_5 = ((float) i / sheetBlocksWide) + 2.0f/(6*sheetBlocksWide)+heightPerMemberOnSheetHorizontally+horizontalOffset;
					double u_6 = ((float) i / sheetBlocksWide) + 3.0f/(6*sheetBlocksWide)-heightPerMemberOnSheetHorizontally-horizontalOffset;
					double u_7 = ((float) i / sheetBlocksWide) + 3.0f/(6*sheetBlocksWide)+heightPerMemberOnSheetHorizontally+horizontalOffset;
					double u_8 = ((float) i / sheetBlocksWide) + 4.0f/(6*sheetBlocksWide)-heightPerMemberOnSheetHorizontally-horizontalOffset;
					double u_9 = ((float) i / sheetBlocksWide) + 4.0f/(6*sheetBlocksWide)+heightPerMemberOnSheetHorizontally+horizontalOffset;
					double u_10 = ((float) i / sheetBlocksWide) + 5.0f/(6*sheetBlocksWide)-heightPerMemberOnSheetHorizontally-horizontalOffset;
					double u_11 = ((float) i / sheetBlocksWide) + 5.0f/(6*sheetBlocksWide)+heightPerMemberOnSheetHorizontally+horizontalOffset;
					double u_12 = ((float) i / sheetBlocksWide) + 1.0f/(sheetBlocksWide)-heightPerMemberOnSheetHorizontally-horizontalOffset;

					// v_1 and v_2 are snapped again on every column pass, but this changes nothing
					// after the first pass, because a value already on the 1/32768 grid rounds to
					// itself.
					v_1 = (float) ((int) ( v_1*32768d + 0.5d)/32768d);
					v_2 = (float) ((int) ( v_2*32768d + 0.5d)/32768d);
					u_1 = (float) ((int) (u_1*32768d + 0.5d)/32768d);
					u_2 = (float) ((int) (u_2*32768d + 0.5d)/32768d);
					u_3 = (float) ((int) (u_3*32768d + 0.5d)/32768d);
					u_4 = (float) ((int) (u_4*32768d + 0.5d)/32768d);
					u_5 = (float) ((int) (u_5*32768d + 0.5d)/32768d);
					u_6 = (float) ((int) (u_6*32768d + 0.5d)/32768d);
					u_7 = (float) ((int) (u_7*32768d + 0.5d)/32768d);
					u_8 = (float) ((int) (u_8*32768d + 0.5d)/32768d);
					u_9 = (float) ((int) (u_9*32768d + 0.5d)/32768d);
					u_10 = (float) ((int) (u_10*32768d + 0.5d)/32768d);
					u_11 = (float) ((int) (u_11*32768d + 0.5d)/32768d);
					u_12 = (float) ((int) (u_12*32768d + 0.5d)/32768d);

					// Strip f fills slots f*4 to f*4+3 with the same corner order as the unaligned
					// mapper, horizontal coordinate first, so strip 0 lands where that mapper
					// stores the top face.
					FaceUVs[mapIndex*24] = new NormalizedShort2(
						(float) u_1,v_2);
					FaceUVs[mapIndex*24+1] = new NormalizedShort2(
						(float) u_1,v_1);
					FaceUVs[mapIndex*24+2] = new NormalizedShort2(
						(float) u_2,v_1);
					FaceUVs[mapIndex*24+3] = new NormalizedShort2(
						(float) u_2,v_2);
					FaceUVs[mapIndex*24 + 4] = new NormalizedShort2(
						(float) u_3,v_2);
					FaceUVs[mapIndex*24 + 5] = new NormalizedShort2(
						(float) u_3,v_1);
					FaceUVs[mapIndex*24 + 6] = new NormalizedShort2(
						(float) u_4,v_1);
					FaceUVs[mapIndex*24 + 7] = new NormalizedShort2(
						(float) u_4,v_2);
					FaceUVs[mapIndex*24 + 8] = new NormalizedShort2(
						(float) u_5,v_2);
					FaceUVs[mapIndex*24 + 9] = new NormalizedShort2(
						(float) u_5,v_1);
					FaceUVs[mapIndex*24 + 10] = new NormalizedShort2(
						(float) u_6,v_1);
					FaceUVs[mapIndex*24 + 11] = new NormalizedShort2(
						(float) u_6,v_2);
					FaceUVs[mapIndex*24 + 12] = new NormalizedShort2(
						(float) u_7,v_2);
					FaceUVs[mapIndex*24 + 13] = new NormalizedShort2(
						(float) u_7,v_1);
					FaceUVs[mapIndex*24 + 14] = new NormalizedShort2(
						(float) u_8,v_1);
					FaceUVs[mapIndex*24 + 15] = new NormalizedShort2(
						(float) u_8,v_2);
					FaceUVs[mapIndex*24 + 16] = new NormalizedShort2(
						(float) u_9,v_2);
					FaceUVs[mapIndex*24 + 17] = new NormalizedShort2(
						(float) u_9,v_1);
					FaceUVs[mapIndex*24 + 18] = new NormalizedShort2(
						(float) u_10,v_1);
					FaceUVs[mapIndex*24 + 19] = new NormalizedShort2(
						(float) u_10,v_2);
					FaceUVs[mapIndex*24 + 20] = new NormalizedShort2(
						(float) u_11,v_2);
					FaceUVs[mapIndex*24 + 21] = new NormalizedShort2(
						(float) u_11,v_1);
					FaceUVs[mapIndex*24 + 22] = new NormalizedShort2(
						(float) u_12,v_1);
					FaceUVs[mapIndex*24 + 23] = new NormalizedShort2(
						(float) u_12,v_2);
					// The last block takes mapIndex sheetBlocksWide*sheetBlocksHigh − 1, so the 24
					// slots written per block fill the array exactly.
					mapIndex++;
				}
			}
		}
	}
}
