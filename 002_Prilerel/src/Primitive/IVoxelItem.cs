/*
 * Contract for an object placed in the voxel grid, adding to its inherited NetworkId a settable
 * integer grid Position, a voxel type, a separate floating-point RenderPosition, a scale, a
 * settable face normal, a model and a Render call given camera, time and brightness.
 */
using Microsoft.Xna.Framework;
using Prilerel.GameObjects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ZalbeTo;
using Prilerel.Primitive.Animated;
namespace Prilerel.Primitive
{
    public interface IVoxelItem : INetworkObject
    {
        Vector3i Position { get; set; }
        VoxelType VoxType { get;}
        
        Vector3 RenderPosition { get;}

        float Scale {get;}

        Vector3 FaceNormal
        {get;set;}

        /// <summary>
        /// The Model if any
        /// </summary>
        BaseModel Model
        {get;}

        /// <summary>
        /// Draw
        /// </summary>
        void Render(Camera camera, GameTime gameTime, float brightness);
    }
}
