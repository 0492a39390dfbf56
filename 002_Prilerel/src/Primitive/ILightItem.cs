/*
 * Contract for items exposing a read-only Vector3b colour.
 */
using Microsoft.Xna.Framework;
using Prilerel.GameObjects;

namespace Prilerel.Primitive
{
    public interface ILightItem
    {
        Vector3b Color
        {get;}
    }
}
