using Prilerel.Primitive;

namespace AiLab.EntityObjects
{
    /// <summary>
    /// Where an entity is heading: the cell of the target it follows.
    /// </summary>
    public class EntityPath
    {
        private readonly Vector3i _goal;

        public EntityPath(Vector3i goal)
        {
            _goal = goal;
        }

        public Vector3i Position()
        {
            return _goal;
        }
    }
}
