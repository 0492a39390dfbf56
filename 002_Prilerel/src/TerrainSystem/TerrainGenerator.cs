/*
 * Generate is virtual and empty, so this base leaves the lock untouched.
 */
using System.Collections.Generic;
using Prilerel.Primitive;

namespace Prilerel.TerrainSystem
{
    public class TerrainGenerator
    {
        public virtual void Generate(VLockData vlock, List<Vector3i> mobSpawnPoints)
        {
        }
    }
}
