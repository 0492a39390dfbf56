/*
 * Declares a GameObject subtype that adds nothing and passes parent, position and type straight to
 * the base constructor.
 */
using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    public class Construct : GameObject
    {
        public Construct(GameObject parent, Vector3 position, GameObjectType type)
            : base(parent, position, type)
        { }
    }
}
