using Microsoft.Xna.Framework;
using ZalbeTo;

namespace Prilerel.Primitive
{
    /// <summary>
    /// The primitive types are listed first, then the composite types that are built from them.
    /// </summary>
    public enum GameObjectType
    {

        // map,region,construct,vlock - primitive types, are used to query their collections (such as getting regions in map, getting all voxels in a region.)
        MAP,
        REGION,
        CONSTRUCT,
        VLOCK,

        // composite types: are constructed from the primitive types
        DYNAMIC_CONSTRUCT, // construct share their normal regions in regions, but a dynamic construct also puts itself into the actors collection of its region, gets updated by update, and then removes itself when done.

        /// <summary>
        /// ACTOR is the last value and is made up of vlocks.
        /// </summary>
        ACTOR // an entity that has animation states and behaviour, composited of vlocks
    }
}
