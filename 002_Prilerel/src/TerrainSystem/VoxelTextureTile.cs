/*
 * Record of one voxel type's tile index for each of the six cube faces, plus its name, index and
 * transparency. Instances sort by VoxelIndex.
 */
using System;

namespace Prilerel.TerrainSystem
{
    public class VoxelTextureTile : IComparable<VoxelTextureTile>
    {
        private string _voxelTypeName;
        private int _voxelIndex;
        private bool _transparent;
        /// <summary>
        /// Face indices default to 0 until set.
        /// </summary>
        private int _topIndex;
        private int _frontIndex;
        private int _rightIndex;
        private int _bottomIndex;
        private int _backIndex;
        private int _leftIndex;

        public string VoxelTypeName { get { return _voxelTypeName; } set { _voxelTypeName = value; } }
        public int VoxelIndex { get { return _voxelIndex; } set { _voxelIndex = value; } }
        public bool Transparent { get { return _transparent; } set { _transparent = value; } }
        public int TopIndex { get { return _topIndex; } set { _topIndex = value; } }
        public int FrontIndex { get { return _frontIndex; } set { _frontIndex = value; } }
        public int RightIndex { get { return _rightIndex; } set { _rightIndex = value; } }
        public int BottomIndex { get { return _bottomIndex; } set { _bottomIndex = value; } }
        public int BackIndex { get { return _backIndex; } set { _backIndex = value; } }
        public int LeftIndex { get { return _leftIndex; } set { _leftIndex = value; } }

        /// <summary>
        /// Orders ascending by VoxelIndex, so List.Sort puts tiles in voxel index order; equal
        /// indices compare as 0, and a null argument throws NullReferenceException.
        /// </summary>
        public int CompareTo(VoxelTextureTile b) {
            return _voxelIndex.CompareTo(b.VoxelIndex);
        }

    }
}
