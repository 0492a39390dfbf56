/*
 * Data record for an item: a ZalbeTo voxel type, a text description, a rectangle and a 2D offset,
 * with XNA types written out in full.
 */
using System;

using Prilerel.Items;
using SpaceMiner.GameObjects;

namespace Prilerel
{
    public class ItemProperty
    {
        public ZalbeTo.VoxelType Type { get; set; }

        public string Description { get; set; }

        public Microsoft.Xna.Framework.Rectangle Bounds { get; set; }

        public Microsoft.Xna.Framework.Vector2 Offset { get; set; }
    }
}
