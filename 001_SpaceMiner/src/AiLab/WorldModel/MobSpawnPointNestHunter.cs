using AiLab.EntityObjects;
using Prilerel.Primitive;

namespace AiLab.WorldModel
{
    /// <summary>
    /// A nest that spawns hunters.
    /// </summary>
    public class MobSpawnPointNestHunter : MobSpawnPoint
    {
        public MobSpawnPointNestHunter(Vector3i position, bool waitForRespawn)
            : base(position, (byte)EntityBase.EntityTypes.HUNTER, waitForRespawn)
        {
        }
    }
}
