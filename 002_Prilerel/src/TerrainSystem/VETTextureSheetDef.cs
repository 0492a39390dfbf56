/*
 * Plain data holder for one texture sheet. It records the sheet style, the colour sheet's pixel
 * size, tile grid, tile size and gutter, and a separate set of sizes for the normal/specular
 * sheet. It also holds the list of voxel texture definitions and the list of resolved per-voxel
 * tiles. Every property is a direct get/set with no validation, so nothing here ties SheetWidth to
 * TilesWide, TileSize or GutterWidth.
 */
using System.Collections.Generic;

namespace Prilerel.TerrainSystem
{
    public class VETTextureSheetDef
    {
        /// <summary>
        /// The style tells how tiles are arranged on the sheet. The Packed names pair each
        /// style with the effect EffectVoxMap picks for it: the aligned effect for NORMAL_ALIGNED,
        /// the plain normal effect for NORMAL_UNALIGNED, none for COLOR126.
        /// </summary>
        public enum SheetStyle { NORMAL_ALIGNED , COLOR62, COLOR126, NORMAL_UNALIGNED,
            /// <summary>
            /// The aliases share the values 0 to 3 and compare equal to their originals, so a
            /// switch cannot list both an alias and its original as case labels.
            /// </summary>
            PackedBasic = NORMAL_UNALIGNED, Color_6x2 = COLOR62, PackedNormal = COLOR126, PackedNormal_Aligned = NORMAL_ALIGNED }
        private string _textureSetName;
        private SheetStyle _sheetStyle;

        private int _sheetWidth;
        private int _sheetHeight;
        private int _tilesWide;
        private int _tilesHigh;
        private int _tileSize;
        private int _gutterWidth;

        /// <summary>
        /// Second set of sizes, kept separately from the colour sheet's.
        /// </summary>
        private int _norm_spec_sheetWidth;
        private int _norm_spec_sheetHeight;
        private int _norm_spec_tileSize;
        private int _norm_spec_gutterWidth;

        /// <summary>
        /// Both lists are null until assigned.
        /// </summary>
        private List<VoxelTextureDef> _voxTextureDefs;        
        private List<VoxelTextureTile> _voxelTextureTiles;

        public string TextureSetName { get { return _textureSetName; } set { _textureSetName = value; } }
        public SheetStyle Style { get { return _sheetStyle; } set { _sheetStyle = value; } }
        public int SheetWidth { get { return _sheetWidth; } set { _sheetWidth = value; } }
        public int SheetHeight { get { return _sheetHeight; } set { _sheetHeight = value; } }
        public int TilesWide { get { return _tilesWide; } set { _tilesWide = value; } }
        public int TilesHigh { get { return _tilesHigh; } set { _tilesHigh = value; } }
        public int TileSize { get { return _tileSize; } set { _tileSize = value; } }
        public int GutterWidth { get { return _gutterWidth; } set { _gutterWidth = value; } }

        public int NormSpec_SheetWidth { get { return _norm_spec_sheetWidth; } set { _norm_spec_sheetWidth = value; } }
        public int NormSpec_SheetHeight { get { return _norm_spec_sheetHeight; } set { _norm_spec_sheetHeight = value; } }
        public int NormSpec_TileSize { get { return _norm_spec_tileSize; } set { _norm_spec_tileSize = value; } }
        public int NormSpec_GutterWidth { get { return _norm_spec_gutterWidth; } set { _norm_spec_gutterWidth = value; } }

        public List<VoxelTextureDef> VoxTextureDefs { get { return _voxTextureDefs; } set { _voxTextureDefs = value; } }
        public List<VoxelTextureTile> VoxelTextureTiles { get { return _voxelTextureTiles; } set { _voxelTextureTiles = value; } }

        
    }
}
