using System;

namespace Prilerel.IO
{
    /// <summary>
    /// A CustomBinaryBuffer that grows when a write goes past the end of its array, so its size is
    /// only a first capacity. Saves, world files and network messages are written into it.
    /// </summary>
    public class DynamicCustomBinaryBuffer : CustomBinaryBuffer
    {
        public DynamicCustomBinaryBuffer(byte[] data)
            : base(data)
        {
        }

        public DynamicCustomBinaryBuffer(int size)
            : base(size)
        {
        }

        /// <summary>
        /// Doubles the array, or more when one write needs more, keeping the bytes written so far.
        /// </summary>
        protected override void Reserve(int count)
        {
            int needed = _position + count;
            if (needed > _data.Length)
                Array.Resize(ref _data, Math.Max(needed, _data.Length * 2));
        }
    }
}
