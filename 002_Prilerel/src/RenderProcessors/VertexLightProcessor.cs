using System;
using System.Collections.Generic;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using ZalbeTo;

namespace Prilerel.RenderProcessors
{
    /// <summary>
    /// Computes the per-voxel light, radiation and air pressure of a VLock, from which the chunk
    /// builder takes the light of each vertex.
    /// Light is four 4-bit channels in a ushort: sunlight in bits 0-3, then the three colour
    /// channels of the light sources (VoxLight.Color X, Y, Z in bits 4-7, 8-11, 12-15).
    /// Radiation is the low nibble of RadiationData and air pressure the high nibble.
    /// Every value spreads from its sources to the six neighbours, losing one level per step, and
    /// only through voxels that let it pass. A VLock is worked on together with the 15 voxels of
    /// its neighbours next to it, so values cross VLock borders.
    /// </summary>
    public class VertexLightProcessor
    {
        // Lookups by voxel type, filled from the voxel codex by SetLookups.
        public static bool[] _translucentTypes = new bool[256];
        public static bool[] _isLight = new bool[256];
        public static bool[] _isModel = new bool[256];
        public static ushort[] _lightColors = new ushort[256];
        private static bool[] _radiationTranslucent = new bool[256];
        private static bool[] _airConducting = new bool[256];
        private static byte[] _radioActivity = new byte[256];

        /// <summary>
        /// Radiation level under the open sky, in the range that follows daylight.
        /// </summary>
        private const int SKY_RADIATION = 3;

        private const byte UNLOADED = (byte)VoxelType.ERROR;
        private const int PAD = 15;
        private const int SIDE = VLockData.XZ_SIZE + 2 * PAD;
        private const int LAYER = SIDE * SIDE;
        private const int REGION = LAYER * VLockData.Y_SIZE;

        // Work buffers of one worker: the voxels of the VLock and its borders, and one value.
        private byte[] _voxels = new byte[REGION];
        private byte[] _levels = new byte[REGION];
        private List<int>[] _buckets = new List<int>[16];
        private VLockData[] _near = new VLockData[9];
        private ushort[] _light = new ushort[VLockData.XZ_SIZE * VLockData.XZ_SIZE * VLockData.Y_SIZE];

        public VertexLightProcessor()
        {
            for (int i = 0; i < _buckets.Length; i++)
                _buckets[i] = new List<int>();
        }

        public static void SetLookups(VoxelTypeCodex codex)
        {
            _translucentTypes = codex.Translucent;
            _isLight = codex.IsLight;
            _isModel = codex.IsModel;
            _lightColors = codex.LightColor;
            _radiationTranslucent = codex.RadiationTranslucent;
            _airConducting = codex.IsAirConducting;
            _radioActivity = codex.RadioActivity;
        }

        /// <summary>
        /// Sets the height of each column above which sunlight (HeightMap) and sky radiation
        /// (RadiationHeightMap) fall freely: one above the highest voxel that stops them.
        /// </summary>
        public static void SetLightHeights(VLockData data)
        {
            for (int z = 0; z < VLockData.XZ_SIZE; z++)
            {
                for (int x = 0; x < VLockData.XZ_SIZE; x++)
                {
                    int lightHeight = 0;
                    int radiationHeight = 0;
                    for (int y = VLockData.Y_SIZE - 1; y >= 0; y--)
                    {
                        byte voxel = data.VoxelData[x + (z << 4) + (y << 8)];
                        if (lightHeight == 0 && !_translucentTypes[voxel])
                            lightHeight = y + 1;
                        if (radiationHeight == 0 && !_radiationTranslucent[voxel])
                            radiationHeight = y + 1;
                        if (lightHeight != 0 && radiationHeight != 0)
                            break;
                    }
                    data.SetTerrainHeight(x, z, lightHeight);
                    data.SetRadiationHeight(x, z, radiationHeight);
                }
            }
        }

        /// <summary>
        /// Lights the VLock: sunlight, the colours of the light sources near it, and radiation.
        /// The VLock is then lit and all its chunks need new buffers.
        /// </summary>
        public void PropInternal(VDataManager dataManager, VLockData data)
        {
            FillRegion(dataManager, data);
            Array.Clear(_light, 0, _light.Length);

            // Sunlight falls straight down to the first voxel that stops it, then spreads sideways.
            ClearLevels();
            for (int r = 0; r < LAYER; r++)
            {
                for (int y = VLockData.Y_SIZE - 1; y >= 0; y--)
                {
                    int cell = r + y * LAYER;
                    if (!Passes(_translucentTypes, _voxels[cell]))
                        break;
                    Seed(cell, (int)Lighting.DEFAULT_SUNLIGHT);
                }
            }
            Spread(_translucentTypes);
            StoreLight(0);

            for (int channel = 0; channel < 3; channel++)
            {
                ClearLevels();
                bool seeded = false;
                for (int n = 0; n < _near.Length; n++)
                {
                    if (_near[n] == null)
                        continue;
                    for (int b = 0; b < VLockData.CHUNKS; b++)
                    {
                        List<VoxLight> sources = _near[n].LightSources[b];
                        for (int i = 0; i < sources.Count; i++)
                        {
                            VoxLight light = sources[i];
                            byte color = channel == 0 ? light.Color.X : channel == 1 ? light.Color.Y : light.Color.Z;
                            int cell = RegionCell(data, light.Position.X, light.Position.Y, light.Position.Z);
                            if (cell >= 0 && (color >> 4) > 0)
                            {
                                Seed(cell, color >> 4);
                                seeded = true;
                            }
                        }
                    }
                }
                if (!seeded)
                    continue;
                Spread(_translucentTypes);
                StoreLight(4 + channel * 4);
            }
            Array.Copy(_light, data.LightData, _light.Length);

            // Radiation: a low level under the open sky, and whatever radioactive voxels give off.
            ClearLevels();
            for (int r = 0; r < LAYER; r++)
            {
                for (int y = VLockData.Y_SIZE - 1; y >= 0; y--)
                {
                    int cell = r + y * LAYER;
                    if (!Passes(_radiationTranslucent, _voxels[cell]))
                        break;
                    Seed(cell, SKY_RADIATION);
                }
            }
            for (int cell = 0; cell < REGION; cell++)
            {
                byte activity = _radioActivity[_voxels[cell]];
                if (activity > 0 && _voxels[cell] != UNLOADED)
                    Seed(cell, Math.Min(15, (int)activity));
            }
            Spread(_radiationTranslucent);
            StoreNibble(data.RadiationData, 0x0F, 0);

            data.IsLit = true;
            for (int i = 0; i < data.Chunks.Length; i++)
                data.Chunks[i].Dirty = true;
        }

        /// <summary>
        /// Spreads the air of the VLock's air sources (vents, at their strength) through the voxels
        /// that conduct air, into the high nibble of RadiationData.
        /// </summary>
        public void ProcessAir(VDataManager dataManager, VLockData data)
        {
            FillRegion(dataManager, data);
            ClearLevels();
            for (int n = 0; n < _near.Length; n++)
            {
                if (_near[n] == null)
                    continue;
                for (int b = 0; b < VLockData.CHUNKS; b++)
                {
                    List<SetAirPropogationCommand> sources = _near[n].AirSources[b];
                    for (int i = 0; i < sources.Count; i++)
                    {
                        SetAirPropogationCommand source = sources[i];
                        int cell = RegionCell(data, source.Position.X, source.Position.Y, source.Position.Z);
                        if (cell >= 0 && source.Strength > 0)
                            Seed(cell, Math.Min(15, source.Strength));
                    }
                }
            }
            Spread(_airConducting);
            StoreNibble(data.RadiationData, 0xF0, 4);

            data.IsPressurized = true;
        }

        /// <summary>
        /// Copies the voxels of the VLock and of the 15 columns of its neighbours next to it into
        /// the work region. Neighbours that are not loaded read as UNLOADED, which nothing passes.
        /// </summary>
        private void FillRegion(VDataManager dataManager, VLockData data)
        {
            for (int dz = -1; dz <= 1; dz++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    VLockData vlock = null;
                    if (dx == 0 && dz == 0)
                        vlock = data;
                    else if (!dataManager.ContainsVlock(data.VLockX + dx, data.VLockZ + dz, ref vlock) || !vlock.HasData)
                        vlock = null;
                    _near[(dz + 1) * 3 + dx + 1] = vlock;
                }
            }

            for (int rz = 0; rz < SIDE; rz++)
            {
                int lz = rz - PAD + VLockData.XZ_SIZE;
                for (int rx = 0; rx < SIDE; rx++)
                {
                    int lx = rx - PAD + VLockData.XZ_SIZE;
                    VLockData vlock = _near[(lz >> 4) * 3 + (lx >> 4)];
                    int column = (lx & 15) + ((lz & 15) << 4);
                    for (int y = 0; y < VLockData.Y_SIZE; y++)
                        _voxels[rx + rz * SIDE + y * LAYER] = vlock == null ? UNLOADED : vlock.VoxelData[column + (y << 8)];
                }
            }
        }

        /// <summary>
        /// The work-region cell of a world position, or -1 when it lies outside the region.
        /// </summary>
        private static int RegionCell(VLockData data, int worldX, int worldY, int worldZ)
        {
            int rx = worldX - (data.VLockX << 4) + PAD;
            int rz = worldZ - (data.VLockZ << 4) + PAD;
            if (rx < 0 || rx >= SIDE || rz < 0 || rz >= SIDE || worldY < 0 || worldY >= VLockData.Y_SIZE)
                return -1;
            return rx + rz * SIDE + worldY * LAYER;
        }

        private static bool Passes(bool[] passable, byte voxel)
        {
            return voxel != UNLOADED && passable[voxel];
        }

        private void ClearLevels()
        {
            Array.Clear(_levels, 0, _levels.Length);
            for (int i = 0; i < _buckets.Length; i++)
                _buckets[i].Clear();
        }

        private void Seed(int cell, int level)
        {
            if (_levels[cell] >= level)
                return;
            _levels[cell] = (byte)level;
            _buckets[level].Add(cell);
        }

        /// <summary>
        /// Works from the highest level down, so each cell is final when its turn comes.
        /// </summary>
        private void Spread(bool[] passable)
        {
            for (int level = 15; level > 1; level--)
            {
                List<int> bucket = _buckets[level];
                for (int i = 0; i < bucket.Count; i++)
                {
                    int cell = bucket[i];
                    if (_levels[cell] != level)
                        continue;

                    int y = cell / LAYER;
                    int r = cell - y * LAYER;
                    int rz = r / SIDE;
                    int rx = r - rz * SIDE;

                    if (rx > 0) SpreadTo(cell - 1, level - 1, passable);
                    if (rx < SIDE - 1) SpreadTo(cell + 1, level - 1, passable);
                    if (rz > 0) SpreadTo(cell - SIDE, level - 1, passable);
                    if (rz < SIDE - 1) SpreadTo(cell + SIDE, level - 1, passable);
                    if (y > 0) SpreadTo(cell - LAYER, level - 1, passable);
                    if (y < VLockData.Y_SIZE - 1) SpreadTo(cell + LAYER, level - 1, passable);
                }
            }
        }

        private void SpreadTo(int cell, int level, bool[] passable)
        {
            if (_levels[cell] < level && Passes(passable, _voxels[cell]))
                Seed(cell, level);
        }

        private void StoreLight(int shift)
        {
            for (int y = 0; y < VLockData.Y_SIZE; y++)
                for (int z = 0; z < VLockData.XZ_SIZE; z++)
                    for (int x = 0; x < VLockData.XZ_SIZE; x++)
                        _light[x + (z << 4) + (y << 8)] |= (ushort)(_levels[x + PAD + (z + PAD) * SIDE + y * LAYER] << shift);
        }

        private void StoreNibble(byte[] target, int mask, int shift)
        {
            for (int y = 0; y < VLockData.Y_SIZE; y++)
                for (int z = 0; z < VLockData.XZ_SIZE; z++)
                    for (int x = 0; x < VLockData.XZ_SIZE; x++)
                    {
                        int index = x + (z << 4) + (y << 8);
                        target[index] = (byte)((target[index] & ~mask) | (_levels[x + PAD + (z + PAD) * SIDE + y * LAYER] << shift));
                    }
        }
    }
}
