/*
 * Carves a crater into voxel terrain and builds a fixed wreck layout at its centre. A "vlock" here
 * is a 16×16 column block, and structure coordinates are turned into vlock indices with >>4. The
 * structure affects the vlock holding StructureLocation and its eight neighbours. In each of them,
 * BuildStructure lowers the ground along a radial falloff toward height 39 and removes light
 * sources in the cleared voxels. Only in the centre vlock does it find the surface height, set the
 * player's spawn height from it, and place the voxel pattern and world items through the
 * XenoStructure helpers.
 */
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.ParticleSystems;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;

namespace SpaceMiner.XM_TerrainSystem;

/// <summary>
/// StructureLocation is in world voxel coordinates; the crater reaches into neighbouring vlocks.
/// </summary>
public class CrashSite : XenoStructure
{
	public CrashSite(Vector3i location)
		: base(location)
	{
	}

	public override bool TestLocationInVlock(VLockData vlock)
	{
		// >>4 turns a world column into a vlock index, flooring for negatives: X=37 gives 2 and
		// X=-1 gives -1.
		int offsetX = (StructureLocation.X >> 4) - vlock.VLockX;
		int offsetZ = (StructureLocation.Z >> 4) - vlock.VLockZ;
		// True only when both offsets are within -1..1, i.e. the 3×3 vlocks around the structure.
		if (offsetX >= -1 && offsetX <= 1 && offsetZ >= -1)
		{
			return offsetZ <= 1;
		}
		return false;
	}

	public override void BuildStructure(VLockData vlock, XenominerBiome_TerrainSystem terrainSystem)
	{
		// Same 3×3 test as TestLocationInVlock with the sign flipped; a zero offset on both axes
		// later marks the centre vlock.
		float lockOffsetZ = vlock.VLockZ - (StructureLocation.Z >> 4);
		float lockOffsetX = vlock.VLockX - (StructureLocation.X >> 4);
		if (!(lockOffsetZ >= -1f) || !(lockOffsetZ <= 1f) || !(lockOffsetX >= -1f) || !(lockOffsetX <= 1f))
		{
			return;
		}
		float centerZ = StructureLocation.Z;
		float centerX = StructureLocation.X;
		// HeightMap is walked with x (j) inner and z (i) outer, so columnIndex equals i*16+j.
		int columnIndex = 0;
		for (int i = 0; i < 16; i++)
		{
			for (int j = 0; j < 16; j++)
			{
				// Distance components from the structure centre, in world columns.
				float dx = vlock.VLockX * 16 + j - centerX;
				float dz = vlock.VLockZ * 16 + i - centerZ;
				float distanceSq = dx * dx + dz * dz;
				float blend = 0f;
				// Full blend within radius 8 (squared 64), linear falloff out to radius 24
				// (squared 576), none beyond that; distanceSq 320 gives 1 - 256/514 ≈ 0.502.
				if (distanceSq < 64f)
				{
					blend = 1f;
				}
				else if (distanceSq < 576f)
				{
					blend = 1f - (distanceSq - 64f) / 514f;
				}
				int groundHeight = vlock.HeightMap[columnIndex];
				// Interpolates from ground height toward 39; ground 60 with blend 0.5 gives 49.
				// Columns whose target is not below the ground are left as they are, so the
				// terrain is never raised.
				int targetHeight = (int)((1f - blend) * (float)groundHeight + blend * 39.0);
				if (targetHeight < groundHeight)
				{
					// Starting one level above the target keeps the target voxel; ground 60 and
					// target 49 clear levels 50 through 60 inclusive.
					targetHeight++;
					// A voxel index is y*256 + z*16 + x, so adding 256 moves one level up in the
					// same column.
					for (int k = columnIndex + targetHeight * 256; targetHeight <= groundHeight; targetHeight++)
					{
						// Light voxels are unregistered by world position before being zeroed, so
						// no orphaned light remains.
						if (VET_TerrainSystem._voxelCodex.IsLight[vlock.VoxelData[k]])
						{
							vlock.RemoveLightSource(new Vector3i(vlock.VLockX * 16 + j, targetHeight, vlock.VLockZ * 16 + i));
						}
						vlock.VoxelData[k] = 0;
						k += 256;
					}
				}
				columnIndex++;
			}
		}
		// Only the centre vlock, where both offsets are zero, gets the spawn point and the wreck.
		if (!(lockOffsetX > 0f) && !(lockOffsetX < 0f) && !(lockOffsetZ > 0f) && !(lockOffsetZ < 0f))
		{
			// 32648 = 127*256 + 8*16 + 8, the voxel at local column (8,8) and y=127; the loop
			// walks down to the first non-empty level.
			int scanIndex = 32648;
			int height = 127;
			while (vlock.VoxelData[scanIndex] == 0)
			{
				scanIndex -= 256;
				height--;
			}
			// The spawn height must be set before the wreck is built on the same surface level.
			SetPlayerSpawnHeight(height);
			BuildCrashSite(vlock, height, terrainSystem);
		}
	}

	/// <summary>
	/// Writes a fixed pattern in local coordinates (x and z in 0..15), from structHeight up to
	/// structHeight+4. SetVoxel handles any light types. The change-log check runs before any
	/// writes; when it is true, CreateWorldItem only writes the item voxels and registers nothing.
	/// </summary>
	protected void BuildCrashSite(VLockData vlock, int structHeight, XenominerBiome_TerrainSystem terrainSystem)
	{
		bool inLog = VLockChangeLog.VLockInLog(vlock);
		// 8×8 floor covering local x and z 4..11 on the base level.
		for (int i = 4; i < 12; i++)
		{
			for (int j = 4; j < 12; j++)
			{
				SetVoxel(vlock, i, structHeight, j, 33);
			}
		}
		SetVoxel(vlock, 2, structHeight, 5, 12);
		SetVoxel(vlock, 3, structHeight, 4, 12);
		SetVoxel(vlock, 5, structHeight, 4, 13);
		SetVoxel(vlock, 5, structHeight, 5, 12);
		SetVoxel(vlock, 6, structHeight, 4, 13);
		SetVoxel(vlock, 6, structHeight, 5, 38);
		SetVoxel(vlock, 7, structHeight, 4, 12);
		SetVoxel(vlock, 7, structHeight, 5, 12);
		SetVoxel(vlock, 2, structHeight + 1, 2, 33);
		SetVoxel(vlock, 3, structHeight + 1, 2, 33);
		SetVoxel(vlock, 5, structHeight + 1, 2, 33);
		SetVoxel(vlock, 2, structHeight + 1, 8, 33);
		SetVoxel(vlock, 3, structHeight + 1, 8, 33);
		SetVoxel(vlock, 4, structHeight + 1, 8, 33);
		// 5×2 block at x 8..12, z 4..5; the same footprint is repeated four levels up at the loop
		// below.
		for (int k = 8; k < 13; k++)
		{
			for (int l = 4; l < 6; l++)
			{
				SetVoxel(vlock, k, structHeight, l, 35);
			}
		}
		SetVoxel(vlock, 8, structHeight, 6, 35);
		SetVoxel(vlock, 8, structHeight, 3, 6);
		SetVoxel(vlock, 10, structHeight, 3, 6);
		SetVoxel(vlock, 11, structHeight, 5, 6);
		SetVoxel(vlock, 13, structHeight, 4, 6);
		SetVoxel(vlock, 12, structHeight, 6, 6);
		SetVoxel(vlock, 13, structHeight, 6, 6);
		SetVoxel(vlock, 9, structHeight, 3, 38);
		SetVoxel(vlock, 11, structHeight, 3, 38);
		SetVoxel(vlock, 12, structHeight, 3, 38);
		SetVoxel(vlock, 9, structHeight, 6, 38);
		SetVoxel(vlock, 10, structHeight, 6, 38);
		SetVoxel(vlock, 11, structHeight, 6, 38);
		SetVoxel(vlock, 8, structHeight + 1, 2, 36);
		SetVoxel(vlock, 9, structHeight + 1, 2, 36);
		SetVoxel(vlock, 10, structHeight + 1, 2, 36);
		SetVoxel(vlock, 11, structHeight + 1, 2, 36);
		SetVoxel(vlock, 12, structHeight + 1, 2, 36);
		SetVoxel(vlock, 12, structHeight + 2, 2, 31);
		SetVoxel(vlock, 13, structHeight + 2, 3, 31);
		SetVoxel(vlock, 12, structHeight + 3, 3, 31);
		SetVoxel(vlock, 13, structHeight + 3, 4, 31);
		SetVoxel(vlock, 8, structHeight + 2, 2, 37);
		SetVoxel(vlock, 9, structHeight + 2, 2, 37);
		SetVoxel(vlock, 10, structHeight + 2, 2, 37);
		SetVoxel(vlock, 11, structHeight + 2, 2, 37);
		SetVoxel(vlock, 8, structHeight + 3, 3, 36);
		SetVoxel(vlock, 9, structHeight + 3, 3, 36);
		SetVoxel(vlock, 10, structHeight + 3, 3, 36);
		SetVoxel(vlock, 11, structHeight + 3, 3, 36);
		SetVoxel(vlock, 12, structHeight + 3, 4, 36);
		SetVoxel(vlock, 12, structHeight + 3, 5, 36);
		SetVoxel(vlock, 8, structHeight + 3, 6, 36);
		SetVoxel(vlock, 9, structHeight + 3, 6, 36);
		SetVoxel(vlock, 10, structHeight + 3, 6, 36);
		SetVoxel(vlock, 11, structHeight + 3, 6, 36);
		SetVoxel(vlock, 13, structHeight + 2, 5, 36);
		SetVoxel(vlock, 12, structHeight + 2, 6, 36);
		SetVoxel(vlock, 11, structHeight + 2, 7, 36);
		SetVoxel(vlock, 8, structHeight + 2, 7, 37);
		SetVoxel(vlock, 9, structHeight + 2, 7, 37);
		SetVoxel(vlock, 10, structHeight + 2, 7, 37);
		for (int m = 8; m < 13; m++)
		{
			for (int n = 4; n < 6; n++)
			{
				SetVoxel(vlock, m, structHeight + 4, n, 37);
			}
		}
		SetVoxel(vlock, 7, structHeight + 3, 5, 37);
		SetVoxel(vlock, 7, structHeight + 2, 6, 37);
		SetVoxel(vlock, 7, structHeight + 1, 6, 37);
		SetVoxel(vlock, 8, structHeight + 1, 7, 37);
		SetVoxel(vlock, 9, structHeight + 1, 7, 37);
		SetVoxel(vlock, 10, structHeight + 1, 7, 36);
		SetVoxel(vlock, 12, structHeight + 1, 8, 36);
		SetVoxel(vlock, 14, structHeight + 1, 10, 36);
		SetVoxel(vlock, 15, structHeight + 2, 5, 37);
		SetVoxel(vlock, 15, structHeight + 1, 5, 6);
		SetVoxel(vlock, 15, structHeight + 1, 6, 6);
		SetVoxel(vlock, 15, structHeight + 1, 7, 6);
		SetVoxel(vlock, 14, structHeight + 1, 7, 6);
		SetVoxel(vlock, 14, structHeight + 1, 6, 6);
		SetVoxel(vlock, 14, structHeight + 2, 7, 6);
		SetVoxel(vlock, 13, structHeight + 1, 7, 6);
		SetVoxel(vlock, 15, structHeight + 1, 4, 33);
		SetVoxel(vlock, 14, structHeight + 1, 4, 33);
		SetVoxel(vlock, 14, structHeight + 1, 5, 33);
		SetVoxel(vlock, 14, structHeight + 2, 4, 33);
		SetVoxel(vlock, 14, structHeight + 2, 6, 38);
		SetVoxel(vlock, 14, structHeight + 2, 5, 33);
		SetVoxel(vlock, 13, structHeight + 1, 3, 33);
		SetVoxel(vlock, 13, structHeight + 3, 5, 33);
		SetVoxel(vlock, 13, structHeight + 2, 6, 33);
		SetVoxel(vlock, 13, structHeight + 2, 7, 38);
		SetVoxel(vlock, 12, structHeight + 1, 7, 33);
		SetVoxel(vlock, 11, structHeight + 1, 7, 33);
		// Item positions are world coordinates, one level above the base; CreateWorldItem masks
		// them back to local for the voxel write.
		Vector3 position = new Vector3(vlock.VLockX * 16 + 13, structHeight + 1, vlock.VLockZ * 16 + 10);
		CreateWorldItem("Class A Solar Array", position, Vector3.Up, vlock, inLog);
		position = new Vector3(vlock.VLockX * 16 + 2, structHeight + 1, vlock.VLockZ * 16 + 5);
		CreateWorldItem("Class A Solar Array", position, Vector3.Up, vlock, inLog);
		position = new Vector3(vlock.VLockX * 16 + 12, structHeight + 1, vlock.VLockZ * 16 + 5);
		CreateWorldItem("Singlex Processing Core", position, Vector3.Up, vlock, inLog);
	}

	/// <summary>
	/// Acts only on the first call while SpawnHeightSet is false; it places spawn 3 above the
	/// surface (64 gives 67). An unloaded player is reset and placed at its Position, and the
	/// particle origin then follows the player.
	/// </summary>
	public void SetPlayerSpawnHeight(int height)
	{
		if (!GlobalHelpers.SpawnHeightSet)
		{
			GlobalHelpers.SpawnHeight = height + 3;
			GlobalHelpers.SpawnPoint.Y = height + 3;
			GlobalHelpers.SpawnHeightSet = true;
			if (!Player.PlayerOne.IsLoaded)
			{
				Player.PlayerOne.PlayerController.ResetForRespawn(0f);
				Player.PlayerOne.PlayerController.SetPositionOnInit(Player.PlayerOne.Position);
			}
			ParticleSystemManager.Manager.ParticleSystemOrigin = Player.PlayerOne.Position;
		}
	}
}
