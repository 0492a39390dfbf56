/*
 * Holds a minimap marker's position, radius, kind, unique ID and owning team. The virtual
 * properties let ControlPoint supply position and radius from its own setup.
 */
using Microsoft.Xna.Framework;
using Prilerel.Primitive;

namespace Prilerel.MiniMapBase
{
    public class MapPoint
    {
        public enum MapPointType
        {
            /// <summary>
            /// The explicit 0 makes SpawnPoint the enum's default value.
            /// </summary>
            SpawnPoint = 0,
            ControlPoint,
        }

        private Vector3 position;
        public virtual Vector3 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        private float radius;
        public virtual float Radius
        {
            get
            {
                return radius;
            }
            set
            {
                radius = value;
            }
        }

        private MapPointType mapPointType;
        public virtual MapPointType Type
        {
            get
            {
                return mapPointType;
            }
            set
            {
                mapPointType = value;
            }
        }

        /// <summary>
        /// Settable only through the constructor.
        /// </summary>
        private int uniqueID;
        public int UniqueID
        {
            get
            {
                return uniqueID;
            }
            private set
            {
                uniqueID = value;
            }
        }

        /// <summary>
        /// -1 is used for no owner; ControlPoint shows a point with that value in the neutral
        /// color.
        /// </summary>
        private int teamID;
        public int TeamID
        {
            get
            {
                return teamID;
            }
            set
            {
                teamID = value;
            }
        }

        public MapPoint(Vector3 position, MapPointType type, int uniqueID, int teamID)
        {
            Position = position;
            Type = type;
            UniqueID = uniqueID;
            TeamID = teamID;
        }
    }
}
