using System;

namespace Prilerel.Primitive
{
    /// <summary>
    /// The chunks to draw in one frame. Only the first _position entries of _renderList are live;
    /// the array grows as chunks are added and is kept between frames to avoid garbage.
    /// </summary>
    public class RenderList
    {
        public VChunk[] _renderList = new VChunk[256];
        public int _position;

        public void Add(VChunk chunk)
        {
            if (_position == _renderList.Length)
                Array.Resize(ref _renderList, _renderList.Length * 2);

            _renderList[_position++] = chunk;
        }

        /// <summary>
        /// Drops the references as well as the count, so a released chunk is not kept alive.
        /// </summary>
        public void Clear()
        {
            Array.Clear(_renderList, 0, _position);
            _position = 0;
        }

        /// <summary>
        /// Trades contents with the other list; no chunk is copied.
        /// </summary>
        public void Swap(RenderList other)
        {
            VChunk[] list = _renderList;
            int position = _position;

            _renderList = other._renderList;
            _position = other._position;

            other._renderList = list;
            other._position = position;
        }

        /// <summary>
        /// Nearest chunk first, by VChunk.RenderDistance2.
        /// </summary>
        public void Sort()
        {
            Array.Sort(_renderList, 0, _position);
        }

        /// <summary>
        /// The map looks straight down, so lower chunks come first and higher ones are drawn over
        /// them.
        /// </summary>
        public void MiniMapSort()
        {
            Array.Sort(_renderList, 0, _position, MiniMapOrder.Instance);
        }

        private class MiniMapOrder : System.Collections.Generic.IComparer<VChunk>
        {
            public static readonly MiniMapOrder Instance = new MiniMapOrder();

            public int Compare(VChunk a, VChunk b)
            {
                return a.Position.Y.CompareTo(b.Position.Y);
            }
        }
    }
}
