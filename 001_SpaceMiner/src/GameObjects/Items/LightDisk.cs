/*
 * A placeable, stackable light item with a tint colour. The colour is stored as bytes and also as
 * a normalised vector. Render uses the vector to tint the model, and MapColor thresholds it into a
 * pure map colour. The colour is saved as an XML attribute next to the base data.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Primitive;
using ZalbeTo;

namespace SpaceMiner.GameObjects.Items
{
    public class LightDisk : PowerSink, ILightItem
    {
        #region Properties

        public Vector3b Color 
        { 
            get
            {
                return color;
            }
            private set
            {
                color = value;
                // Dividing by 256 keeps each channel below 1: 255 becomes about 0.996 and 128
                // becomes 0.5. This setter is the only place colorNorm is updated, so the
                // constructor and Deserialize both go through it.
                colorNorm = new Vector3(value.X / 256f, value.Y / 256f, value.Z / 256f);
            }
        }

        public override Color MapColor
        {
            get
            {
                // Each channel is switched fully on or off at 0.9, so a byte must be at least 231
                // to light. The LightColors tints therefore map to pure hues; for example, Yellow
                // (255,255,128) shows as pure yellow.
                float r = colorNorm.X < 0.9 ? 0.0f : 1f;
                float g = colorNorm.Y < 0.9 ? 0.0f : 1f;
                float b = colorNorm.Z < 0.9 ? 0.0f : 1f;
                return new Color(r,g,b);
            }
        }

        #endregion

        private const string COLOR = "Color";

        private Vector3b color;
        private Vector3 colorNorm;

        public LightDisk(string name, Vector3b color)
            : base(name, VoxelType.LightBox, 100)
        {
            this.Color = color;
        }

        public LightDisk()
        {
        }

        public override void Initialize()
        {
            CanStack = true;
            Scale = 0.3f;
        }

        protected override BaseItem Clone()
        {
            return new LightDisk(Name, Color);
        }

        public override BaseModel Model { get { return BaseModel.GetModel("LIGHT_DISK"); } }

        public override void Render(Camera camera, GameTime gameTime, float brightness)
        {
            Microsoft.Xna.Framework.Matrix renderMatrix = GetRenderMatrix(camera.position, this.Model.ScaleNorm);

            Model.m_graphicsDevice.BlendState = Model.m_blendState;
            Model.m_graphicsDevice.DepthStencilState = DepthStencilState.Default;
            int index = 0;
            foreach (ModelMesh modelMesh in this.Model.ms_model.Meshes)
            {
                foreach (Effect effect in modelMesh.Effects)
                {
                    BasicEffect be = (BasicEffect)effect;

                    be.EnableDefaultLighting();
                    // Only the first effect drawn gets the tint. Its diffuse colour is halfway
                    // between the tint and white, so a 0.5 channel renders at 0.75.
                    if (index == 0)
                    {
                        be.AmbientLightColor = colorNorm;
                        be.DiffuseColor = .5f*(colorNorm + Microsoft.Xna.Framework.Vector3.One);
                    }

                    // Applies the mesh's bone transform first, then the item's placement from
                    // GetRenderMatrix.
                    be.World = this.Model.ms_transforms[modelMesh.ParentBone.Index] * renderMatrix;
                    be.View = camera.viewMatrix;
                    be.Projection = camera.projectionMatrix;
                    index++;
                }
                modelMesh.Draw();
            }
        }

        #region Serializer

        public override XElement Serialize(string elementName)
        {
            var element = base.Serialize(elementName);
            element.Add(new XAttribute(COLOR, this.Color.Serialize()));
            return element;
        }

        public override void Deserialize(XElement element)
        {
            // Sets the colour from the same attribute Serialize writes, before the base data is
            // read.
            this.Color = Vector3b.Parse(XmlUtils.GetAttribute(element, LightDisk.COLOR));
            base.Deserialize(element);
        }

        #endregion
    }
}
