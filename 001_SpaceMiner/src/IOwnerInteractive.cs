/*
 * Requires implementers to expose a readable and writable integer UniqueId.
 */
using SpaceMiner.GameObjects;
using SpaceMiner.IO;

namespace SpaceMiner
{
    public interface IOwnerInteractive
    {
        int UniqueId { get; set; }
    }
}
