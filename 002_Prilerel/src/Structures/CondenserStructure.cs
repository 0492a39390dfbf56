/*
 * Each update sets the first flow entry's steady-state production, based on the six positions that
 * _offsets adds to the definition piece position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using ZalbeTo;
using Prilerel.Primitive;
using Prilerel.World;
using Prilerel.TerrainSystem;

namespace Prilerel.Structures
{
    public class CondenserStructure : Structure
    {
        public CondenserStructure(ZalbeTo.VoxelType definitionType, Vector3i definitionPos)
            : base(definitionType, definitionPos)
        {
        }

        public override void Update(float dt)
        {
            bool environmentDirty = false;
            // Stops at the first position whose LightLevelAt value has nonzero low four bits. Only
            // then is production set to the negated AirCost[99]; otherwise it is 0.
            for (int i = 0; i < 6; i++)
            {
                var pos = _offsets[i] + this.DefinitionPiecePos;
                int envVoxel = World.World.WORLD.LightLevelAt(pos.X, pos.Y, pos.Z) & 0x0F;
                if (envVoxel != 0)
                {
                    environmentDirty = true;
                    break;
                }
            }

            if (environmentDirty)
            {
                FlowSystemData[0].SteadyStateProduce_kw = -TerrainSystem.VET_TerrainSystem._voxelCodex.AirCost[99];
            }
            else
            {
                FlowSystemData[0].SteadyStateProduce_kw = 0;
            }
        }
    }
}
