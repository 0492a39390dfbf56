/*
 * Generates mountain terrain for one block. For each column it mixes several noise octaves into a
 * height and shapes it into valleys and peaks. It then pulls that height toward a blend height,
 * weighted by four corner values interpolated across the block. Each column is filled and given
 * ore, and only after every column is done are three cave passes carved through the block.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using SpaceMiner.GameObjects;
using SpaceMiner.InventoryDisplay;
using SpaceMiner.XM_TerrainSystem;
using SpaceMiner.XM_TerrainSystem.Biome_01;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.World;
using ZalbeTo;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    public class Biome_Mountains : Biome
    {
        public const Single CanyonFloor = 48;
        /// <summary>
        /// Evaluates to 68 + 48 = 116; both constants go to the base constructor along with the
        /// name and maps.
        /// </summary>
        public const Single CanyonTop = 68 + CanyonFloor;

        public Biome_Mountains(OreMap oreMap, RockMap rockMap) :
            base("Mountains", "1.0", oreMap, rockMap, CanyonFloor, CanyonTop)
        {
            // Replaces the voxel types that the Biome base class holds for the two cave passes
            // carved at the end of GenerateBiomeTerrain.
            Cave_light1 = VoxelType.CRYSTAL3;       Cave_light2 = VoxelType.CRYSTAL4;
            CaveDeep_light1 = VoxelType.CRYSTALG4;  CaveDeep_light2 = VoxelType.ICE4;
        }

        public override VoxelType SurfaceType { get { return VoxelType.ROCK3; } }

        public override void GenerateBiomeTerrain(VLockData vlock,
            Single ul, Single ur, Single ll, Single lr,
            Byte blendSurfaceType)
        {
            // The world offset of this block, in bitmap cells, wraps every VLockData.WORLD_WIDE blocks,
            // so the noise repeats at that period.
            var x = (vlock.VLockX % VLockData.WORLD_WIDE) * VLockData.XZ_SIZE;
            var y = (vlock.VLockZ % VLockData.WORLD_WIDE) * VLockData.XZ_SIZE;

            var dh = _maxHeight - _baseHeight;
            for (Single h = 0; h < VLockData.XZ_SIZE; h++)
            {
                // The left and right edge values for row h are interpolated down the block; with
                // ul = 0 and ll = 1, the left edge value is 0.5 halfway down.
                var cul = ul + (ll - ul) * h * (1f / VLockData.XZ_SIZE);
                var cur = ur + (lr - ur) * h * (1f / VLockData.XZ_SIZE);
                for (Single w = 0; w < VLockData.XZ_SIZE; w++)
                {
                    // Interpolating across the row between the two edge values gives a bilinear
                    // blend weight for this column.
                    var uv = cul + (cur - cul) * w * (1f / VLockData.XZ_SIZE);

                    var height = PerlinSimplexNoise.noise((x + w) * 0.1f, (y + h) * 0.1f);
                    var worlNoise = PerlinSimplexNoise.noise((x + w) * 0.02f, (y + h) * 0.02f);
                    var worlNoise2 = PerlinSimplexNoise.noise((x + w) * 0.015f, (y + h) * 0.015f);
                    var worlNoise3 = PerlinSimplexNoise.noise((x + w) * 0.00375f, (y + h) * 0.00375f);
                    var worlNoise4 = PerlinSimplexNoise.noise((x + w) * 0.03f, (y + h) * 0.03f);

                    // The weights 0.67, 0.22 and 0.11 sum to 1, so the mix stays within the range
                    // of the three noises.
                    worlNoise3 = (worlNoise3 * 0.67f + worlNoise2 * 0.22f + worlNoise4 * 0.11f);

                    // Applies an S-curve that meets at 0.5: 0.25 becomes 2·0.25² = 0.125, and 0.75
                    // becomes 1 − 2·0.25² = 0.875, flattening lows and highs and steepening the
                    // middle.
                    if (worlNoise3 < 0.5f)
                    {
                        worlNoise3 *= worlNoise3 * 2F;    // valleys
                    }
                    else
                    {
                        worlNoise3 = 1F - worlNoise3;
                        worlNoise3 = 1F - (worlNoise3 * worlNoise3 * 2F);  // mountains
                    }

                    // A shaped value of 0 gives _baseHeight and 1 gives _maxHeight.
                    Single surfaceHeight = _baseHeight + worlNoise3 * dh;

                    var sulpho = 0;
                    var surfaceType = (Byte)VoxelType.Air;

                    // A weight of exactly 0 leaves the mountain height untouched and skips the
                    // extra noise sample.
                    if (uv != 0)
                    {
                        if (uv > 0.95f)
                        {
                            sulpho = 3;
                            surfaceType = (Byte)SurfaceType;
                        }
                        else if (uv > 0.75f)
                        {
                            if ((height * 0.2F) < (uv - 0.75f))
                            {
                                surfaceType = (Byte)SurfaceType;
                                surfaceType = blendSurfaceType;
                            }
                        }

                        var wNoise = PerlinSimplexNoise.noise((x + w) * 0.03f, (y + h) * 0.03f);
                        var heigth2 = worlNoise2 * 0.22f + wNoise * 0.11f;
                        // The blend offset is 80·h², so a mixed value of 0.5 adds 20.
                        heigth2 = heigth2 * heigth2 * 2f * 40f;
                        // Moves the height toward 64 plus the offset by fraction uv; for example,
                        // height 100, offset 0 and uv 0.5 give 100 + (64 − 100)·0.5 = 82, and uv 1
                        // lands exactly on 64 + offset.
                        surfaceHeight += (64f + heigth2 - surfaceHeight) * uv;
                    }

                    var iHeight = (Int32)surfaceHeight;

                    // Only when uv is above 0.95 does FillColumn get the extra arguments: a start
                    // three below iHeight, iHeight itself and the surface type.
                    if (sulpho != 0)
                    {
                        FillColumn(vlock, (Int32)w, (Int32)h,
                            (iHeight) - sulpho, height, worlNoise, worlNoise2,
                            iHeight, surfaceType);
                    }
                    else
                    {
                        FillColumn(vlock, (Int32)w, (Int32)h,
                            (iHeight), height, worlNoise, worlNoise2);
                    }

                    // Ore uses the wrapped world coordinates of the column, not its local w and h.
                    DistributeOre(vlock, iHeight, (Int32)(x + w), (Int32)(y + h));
                }
            }

            // Carving runs after every column has been filled, so the caves cut through finished
            // terrain.
            CarveCave(vlock, Cave_baseHeight, Cave_maxHeight, Cave_Seed, Cave_Freq, Cave_radius, Cave_height, Cave_light1, Cave_light2, Cave_pinch);
            CarveCave(vlock, CaveDeep_baseHeight, CaveDeep_maxHeight, CaveDeep_Seed, CaveDeep_Freq, CaveDeep_radius, CaveDeep_height, CaveDeep_light1, CaveDeep_light2, CaveDeep_pinch);
            // The third pass takes fixed arguments and also receives the four corner values.
            CarveCave_Blended(vlock, 12, 48-16, 7289, 0.008F, 18, 8F, VoxelType.CRYSTALR4, VoxelType.CRYSTALR3, ul, ur, ll, lr);
        }
    }
}
