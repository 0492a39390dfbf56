using Microsoft.Xna.Framework;
using Prilerel.Primitive;

namespace AiLab.WorldModel
{
    /// <summary>
    /// A place in the world where the life system spawns one creature of a kind at a time. When
    /// that creature is gone the point waits RespawnSeconds before spawning again.
    /// </summary>
    public class MobSpawnPoint
    {
        /// <summary>
        /// MobID while no creature from this point is alive.
        /// </summary>
        public const int NoMob = -1;
        /// <summary>
        /// MobID while this game waits for the host to spawn the point's creature.
        /// </summary>
        public const int Requested = -2;

        public const float RespawnSeconds = 60f;

        public readonly Vector3i Position;
        public readonly byte EntityType;
        public int MobID = NoMob;
        public float RespawnTimer;

        /// <param name="position">The cell of the spawn point</param>
        /// <param name="entityType">The kind of creature it spawns</param>
        /// <param name="waitForRespawn">True when the point first waits RespawnSeconds</param>
        public MobSpawnPoint(Vector3i position, byte entityType, bool waitForRespawn)
        {
            Position = position;
            EntityType = entityType;
            RespawnTimer = waitForRespawn ? RespawnSeconds : 0f;
        }

        /// <summary>
        /// Creatures appear on the cell above the point.
        /// </summary>
        public Vector3 SpawnPosition
        {
            get { return Position.asVector3() + Vector3.Up; }
        }
    }
}
