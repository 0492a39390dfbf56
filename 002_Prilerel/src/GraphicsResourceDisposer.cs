using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Prilerel
{
    /// <summary>
    /// This is a Auto Cleanup Class primarily for GraphicResources that need to be
    /// disposed of once they are complete within the update thread.
    /// </summary>
    public class GraphicsResourceDisposer
    {
        public static List<GraphicsResource> _videoThreadDisposeList = new List<GraphicsResource>();

        /// <summary>
        /// Call this on the render thread. Queued resources are disposed there instead of on the
        /// thread that released them.
        /// </summary>
        public static void VideoThread_DisposeResource()
        {
        if (_videoThreadDisposeList.Count != 0) 
            lock (_videoThreadDisposeList) {
                foreach (GraphicsResource gr in _videoThreadDisposeList) gr.Dispose();
                _videoThreadDisposeList.Clear();
            }
        }

        /// <summary>
        /// Any thread may queue a resource. It stays alive until VideoThread_DisposeResource runs
        /// next.
        /// </summary>
        public static void DisposeGraphicsResource(GraphicsResource gr)
        {
            lock (_videoThreadDisposeList) _videoThreadDisposeList.Add(gr);
        }
    }
}
