/*
 * Turns the structure's state into a vent strength queued as an air-duct command for its
 * definition voxel: 15 while viable and not mined, and 0 when mined or not viable.
 */
using Microsoft.Xna.Framework;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Prilerel.World;
using ZalbeTo;

namespace Prilerel.Structures
{
    public class VentStructure : Structure
    {
        public VentStructure(VoxelType definitionType, Vector3i definitionPos)
            : base(definitionType, definitionPos)
        {
        }

        protected override void UpdateViableState()
        {
            // The definition position is converted to the long key produced by the voxel lock
            // helper, and each command targets that key.
            long vec3iKey = VoxelLock.GetLockKey(DefinitionPiecePos);
            // Mining takes precedence, so a mined structure gets 0 even when IsViable is true.
            if (isMined)
            {
                World.World.WORLD.QueueAirDuctCommand(vec3iKey, 0, SetAirPropogationCommand.saType.SET_VENT_STRENGTH);
            }
            else if (IsViable)
            {
                World.World.WORLD.QueueAirDuctCommand(vec3iKey, 15, SetAirPropogationCommand.saType.SET_VENT_STRENGTH);
            }
            else
            {
                World.World.WORLD.QueueAirDuctCommand(vec3iKey, 0, SetAirPropogationCommand.saType.SET_VENT_STRENGTH);
            }
        }
    }
}
