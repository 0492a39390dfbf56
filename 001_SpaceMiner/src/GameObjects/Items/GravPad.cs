/*
 * Power-sink item for a gravity platform whose constructor arguments and scale are fixed, so Clone
 * simply builds a new one. Reading Model also resets FaceNormal to point up.
 */
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using ZalbeTo;

namespace SpaceMiner.GameObjects.Items
{
    public class GravPad : PowerSink
    {
        #region -
        public GravPad()
            : base("Xenotech Gravity Platform", VoxelType.XenoTech04, 100)
        {
            Scale = 0.65f; 
        }

        protected override BaseItem Clone()
        {
            return new GravPad();
        }

        public override BaseModel Model
        {
            get
            {
                FaceNormal = Vector3.UnitY;
                return BaseModel.GetModel("GRAVPAD");
            }
        }
        #endregion
    }
}
