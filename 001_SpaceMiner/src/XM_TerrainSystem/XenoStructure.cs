/*
 * Base for generated terrain structures. It holds a world location and two virtual hooks,
 * TestLocationInVlock and BuildStructure, which by default match nothing and build nothing. It
 * also gives subclasses helpers for writing into a vlock. SetVoxel writes one voxel and keeps the
 * vlock's light sources in step with what it writes. BuildCircularWall draws a ring out of
 * SetVoxel calls. CreateWorldItem places an item's voxel and then registers the item with the game
 * world, or records the change when no game world exists.
 */
using System;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;

namespace SpaceMiner.XM_TerrainSystem;

public class XenoStructure
{
	private Vector3i structureLocation;

	public Vector3i StructureLocation
	{
		get
		{
			return structureLocation;
		}
		set
		{
			structureLocation = value;
		}
	}

	public XenoStructure(Vector3i location)
	{
		StructureLocation = location;
	}

	public virtual bool TestLocationInVlock(VLockData vlock)
	{
		return false;
	}

	public virtual void BuildStructure(VLockData vlock, XenominerBiome_TerrainSystem terrainSystem)
	{
	}

	/// <summary>
	/// i is local x and j local z. The truncated distance equals radius for distances from radius
	/// up to just under radius+1, giving a ring one voxel thick; radius 5 covers 5.0 to &lt;6.0.
	/// </summary>
	protected void BuildCircularWall(VLockData vlock, int centerX, int centerZ, int y, int radius, byte type)
	{
		for (int i = 0; i < 16; i++)
		{
			for (int j = 0; j < 16; j++)
			{
				int dx = centerX - i;
				int dz = centerZ - j;
				if ((int)Math.Sqrt(dx * dx + dz * dz) == radius)
				{
					SetVoxel(vlock, i, y, j, type);
				}
			}
		}
	}

	/// <summary>
	/// Masking wraps coordinates into one vlock (x and z 0..15, y 0..255), so world x=37 becomes
	/// local 5. The old light is removed first, then a light type is registered as a
	/// local-coordinate light source and any other type is written directly.
	/// </summary>
	public static void SetVoxel(VLockData vlock, int x, int y, int z, byte type)
	{
		x &= 0xF;
		y &= 0xFF;
		z &= 0xF;
		byte previousType = vlock.GetVoxel_Forced(x, y, z);
		if (VET_TerrainSystem._voxelCodex.IsLight[previousType])
		{
			vlock.RemoveLightSource(new Vector3i(vlock.VLockX * 16 + x, y, vlock.VLockZ * 16 + z));
		}
		if (VET_TerrainSystem._voxelCodex.IsLight[type])
		{
			VoxLight lightSrc = new VoxLight
			{
				Color = new Vector3b(VET_TerrainSystem._voxelCodex.LightColor[type]),
				Position = new Vector3i(x, y, z),
				VoxType = type
			};
			vlock.SetLightSource_PreWorldCoord(lightSrc);
		}
		else
		{
			vlock.SetVoxel(x, y, z, type);
		}
	}

	/// <summary>
	/// Returns silently when the name does not resolve to a VoxelTypeItem. The voxel is always
	/// written; when inLog is true nothing more happens. Otherwise the item is registered with the
	/// game world, with any light at its world position, or, with no game world, the voxel is
	/// rewritten by world position and logged.
	/// </summary>
	public void CreateWorldItem(string itemName, Vector3 position, Vector3 faceNormal, VLockData vlock, bool inLog)
	{
		VoxelTypeItem voxelTypeItem = SpaceMiner.GameObjects.ItemFactory.GetItem(itemName) as VoxelTypeItem;
		if (voxelTypeItem == null)
		{
			return;
		}
		SetVoxel(vlock, (int)position.X, (int)position.Y, (int)position.Z, (byte)voxelTypeItem.VoxType);
		if (inLog)
		{
			return;
		}
		voxelTypeItem.FaceNormal = faceNormal;
		voxelTypeItem.RenderPosition = position;
		if (GameWorld.GAMEWORLD != null)
		{
			GameWorld.GAMEWORLD.WorldItems.TerrainGenItem(voxelTypeItem);
			if (VET_TerrainSystem._voxelCodex.IsLight[(byte)voxelTypeItem.VoxType])
			{
				VoxLight lightSrc = new VoxLight
				{
					Position = new Vector3i(voxelTypeItem.RenderPosition),
					VoxType = (byte)voxelTypeItem.VoxType,
					Color = ((ILightItem)voxelTypeItem).Color
				};
				vlock.SetLightSource(lightSrc);
			}
		}
		else
		{
			Vector3i vector3i = new Vector3i(position);
			vlock.SetVoxel(vector3i, (byte)voxelTypeItem.VoxType);
			VLockChangeLog.LogChange(vector3i.X, vector3i.Y, vector3i.Z, (byte)voxelTypeItem.VoxType);
		}
	}
}
