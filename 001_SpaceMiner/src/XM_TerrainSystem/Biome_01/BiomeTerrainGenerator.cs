/*
 * Generates terrain for one vlock using the biome the terrain system selects, blended with weights
 * it supplies. The surface type comes from a separate default biome. When the selection is
 * negative and classic terrain is present, the classic generator handles the vlock and returns
 * without calling VLockGenerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel;
using Prilerel.Primitive;
using ZalbeTo;
using Microsoft.Xna.Framework;
using Prilerel.TerrainSystem;

namespace SpaceMiner.XM_TerrainSystem.Biome_01 {
	public class BiomeTerrainGenerator : TerrainGenerator {

		private XenominerBiome_TerrainSystem terrainSystem;

		private Biome[] biomes;
		private RockLavaTerrainGenerator classicGen;

		/// <summary>
		/// This is the last index of the biomes array. Plus one, it is the count of seven passed to
		/// GetBiomeWeight.
		/// </summary>
		private static readonly int BIOME_DEFAULT = 6;

		public BiomeTerrainGenerator(XenominerBiome_TerrainSystem terrainSystem) {
			this.terrainSystem = terrainSystem;

			// The classic generator is created only under the same condition that guards its use
			// in Generate.
			if(terrainSystem.BiomeTypeLog.ContainsClassic)classicGen = new RockLavaTerrainGenerator();
			this.biomes = new Biome[] {
				new BadLandsBiome(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap),
				new Biome_Crater(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap),
				new PlateauBiome(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap),
				new Biome_SkyIsland(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap),
				new Biome_Mountains(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap),
				new Biome_IceSpires(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap),
				new Biome_Magma(terrainSystem.OreDistributionMap, terrainSystem.RockDistributionMap),
			};
		}

		public override void Generate(VLockData vlock, List<Vector3i> mobSpawnPoints) {
			int biome = terrainSystem.SelectBiome(vlock.VLockX, vlock.VLockZ);
			
			float weight1 = 0, weight2 = 0, weight3 = 0;
			float uniquray = 0;
			int defaultBiome = BIOME_DEFAULT;
			terrainSystem.GetBiomeWeight(vlock.VLockX, vlock.VLockZ, BIOME_DEFAULT + 1, ref weight1, ref weight2, ref weight3, ref uniquray, ref defaultBiome);

			if(biome < 0) {
				if(terrainSystem.BiomeTypeLog.ContainsClassic) {
					classicGen.Gen_RockLaya(vlock, mobSpawnPoints, weight1, weight2, weight3, uniquray);
					return;
				}
				// With no classic terrain, a negative selection falls back to biome 1.
				biome = 1;
			}

			if(terrainSystem.BiomeTypeLog.ContainsClassic && defaultBiome == -1) {
				defaultBiome = 1;
			}
			
			// Clamped to 0..6 so the surface lookup stays inside the array; for example, -1
			// without classic terrain becomes 0. The chosen biome is not clamped, so SelectBiome
			// must return below 7.
			defaultBiome = Math.Max(0, Math.Min(BIOME_DEFAULT, defaultBiome));

			biomes[biome].GenerateBiomeTerrain(vlock, weight1, weight2, weight3, uniquray, (byte)biomes[defaultBiome].SurfaceType);
			biomes[biome].GenerateCaveMobSpawn(vlock, mobSpawnPoints);
			terrainSystem.VLockGenerated(vlock);
		}

	}



}
