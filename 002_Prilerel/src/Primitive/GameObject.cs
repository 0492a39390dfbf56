/*
 * Holds a node of a scene tree: a type, an id, a public position, a parent link and a list of
 * children. The parent and children are fixed by the constructor or changed through addChild and
 * removeChild; no other shown member changes them.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
namespace Prilerel.Primitive
{
    public class GameObject
    {
        protected GameObjectType _type;
        protected uint _id;
        protected List<GameObject> _children;
        protected GameObject _parent;

        public Vector3 Position;
        

        public GameObjectType Type { get { return _type; } }
        public uint Id { get { return _id; } }
        public List<GameObject> Children { get { return _children; } }
        public GameObject Parent { get { return _parent; } }

        public GameObject() { }

        public GameObject(GameObject parent, Vector3 position, GameObjectType type) : this(parent, position, type, null) { }

        /// <summary>
        /// The children list is stored as given and may be null; Children then returns null until
        /// addChild creates a list.
        /// </summary>
        public GameObject(GameObject parent, Vector3 position,  GameObjectType type, List<GameObject> children)
        {
            _parent = parent;
            Position = position;
            _type = type;
            _children = children;
        }

        public virtual void addChild(Vector3 position, GameObject child)
        {
            // The list is created on the first add. Adding a child does not set the child's
            // Parent.
            if (_children == null) _children = new List<GameObject>();
            _children.Add(child);
        }

        public virtual void removeChild(GameObject child)
        {
            if (_children != null) _children.Remove(child);
        }
    }
}
