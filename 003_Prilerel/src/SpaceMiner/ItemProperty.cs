/*
 * Holds the same four fields as the Prilerel item record: voxel type, description, rectangle and
 * offset.
 */
using Microsoft.Xna.Framework;
using ZalbeTo;

namespace SpaceMiner
{
    public class ItemProperty
    {
        public VoxelType Type { get; set; }

        public string Description { get; set; }

        public Rectangle Bounds { get; set; }

        public Vector2 Offset { get; set; }
    }
}
