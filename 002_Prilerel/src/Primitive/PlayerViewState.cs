using Microsoft.Xna.Framework;
namespace Prilerel.Primitive
{
    /// <summary>
    /// This struct contains the necessary information for rendering with the player's view.
    /// </summary>
    public struct PlayerViewState
    {
        public Vector3 Position;
        public Matrix viewMatrix;
        public Matrix projectionMatrix;
        public Vector3 LookVector;
    }
}
