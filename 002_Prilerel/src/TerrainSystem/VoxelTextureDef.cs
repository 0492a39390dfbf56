/*
 * Plain data holder for one voxel type's texture source: its name, index, transparency, wrap flags
 * and string arrays for colour, normal, specular and shaded images.
 */
namespace Prilerel.TerrainSystem
{
    public class VoxelTextureDef
    {
        private string _voxelTypeName;
        private int _voxelIndex;
        /// <summary>
        /// Wrapping defaults to on in both directions, Transparent defaults to false, and the four
        /// arrays are null until set.
        /// </summary>
        private bool _wrapNorthSouth = true;
        private bool _wrapEastWest = true;
        private bool _transparent;
        private string[] _color;
        private string[] _normal;
        private string[] _specular;
        private string[] _shaded;

        public string VoxelTypeName { get { return _voxelTypeName; } set { _voxelTypeName = value; } }
        public int VoxelIndex { get { return _voxelIndex; } set { _voxelIndex = value; } }
        public bool Transparent { get { return _transparent; } set { _transparent = value; } }
        public bool WrapNorthSouth { get { return _wrapNorthSouth; } set { _wrapNorthSouth = value; } }
        public bool WrapEastWest { get { return _wrapEastWest; } set { _wrapEastWest = value; } }

        public string[] color { get { return _color; } set { _color = value; } }
        public string[] normal { get { return _normal; } set { _normal = value; } }
        public string[] specular { get { return _specular; } set { _specular = value; } }
        public string[] shaded { get { return _shaded; } set { _shaded = value; } }    

    }
}
