using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using Prilerel.Graphics;
using Prilerel;
using Prilerel.Graphics.Overlay;
using Prilerel.Primitive;
using Prilerel.Render;
using SpaceMiner.GameObjects.Cinematic;

namespace SpaceMiner
{
    /// <summary>
    /// Declaration order sets the values 0 to 3.
    /// </summary>
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }
}
