/*
 * A supply-grid item whose power output follows the world's radiation at its location, scaled by
 * its damage-reduced efficiency. PowerLevel computes and caches that level, and GeneratePower and
 * MapColor read it. Serialize and Deserialize save and restore the three panel settings alongside
 * the base item's data.
 */
namespace SpaceMiner.GameObjects.Items
{
    using Microsoft.Xna.Framework;
    using System.Xml.Linq;
    using Prilerel.GameObjects;
    using Prilerel.Primitive;
    using SpaceMiner;
    using ZalbeTo;

    public class SolarPanel : GridItem
    {
        private int watts;
        private float efficiency, degradation;
        private float ControlLevel;

        /// <summary>
        /// Registers the panel with the base as a supply-grid item using the grass voxel type. The
        /// level is set after the base constructor has run.
        /// </summary>
        public SolarPanel(string name, int watts, float efficiency, float degradation, int radius, int level)
            : base(name, VoxelType.Terrain_Grass, GridType.Supply, radius)
        {
            this.watts = watts;
            this.efficiency = efficiency;
            this.degradation = degradation;
            this.Level = level;
        }

        public override void Initialize()
        {
            this.Scale = 0.7f;
        }

        public float Efficiency
        {
            get
            {
                // Damage scales efficiency down linearly: 0.8 with Damage 0.25 gives 0.8 - 0.2 =
                // 0.6.
                return this.efficiency - Damage * this.efficiency;
            }
        }

        protected override BaseItem Clone()
        {
            return new SolarPanel(this.Name, this.watts, this.efficiency, this.degradation, this.Radius, this.Level);
        }

        public override BaseModel Model
        {
            get { return BaseModel.GetModel("SOLAR_PANEL"); }
        }

        public override float GeneratePower(int ms)
        {
            // Power for an ms-long step: PowerLevel 1, 100 watts and 1000 ms give 100000 / 120000
            // ≈ 0.83.
            return this.PowerLevel * this.watts * ms / 120000f;
        }

        public override float PowerLevel
        {
            get
            {
                // Off a valid world position the last computed level is returned, so the panel
                // keeps its previous output; before any computation that value is 0.
                if (!GameWorld.ValidWorldPositin(this.Location))
                {
                    return this.ControlLevel;
                }
                // Radiation 15 at Efficiency 1 gives level 1, and the result is cached in
                // ControlLevel.
                ControlLevel = (this.GameWorld.RadiationLevel(this.Location) * this.Efficiency) / 15f;
                return this.ControlLevel;
            }
        }

        public override Color MapColor
        {
            get
            {
                if (!this.ConnectedToPlayer)
                {
                    return Color.Red;
                }
                Color temp = Color.Orange;
                // Alpha rises with output: PowerLevel 0.5 gives 100 + (byte)77.5 = 177, and level
                // 1 gives 255.
                return new Color(temp.R, Color.Orange.G, Color.Orange.B, 100 + (byte)(this.PowerLevel * 155f));
            }
        }

        public override string GetInformation(bool withName)
        {
            return string.Format("{0}{1}\nRange: {2} meters\nEfficiency: {3}\nDegredation: {4}", new object[] { base.GetInformation(withName), GetDamage(), this.Radius, this.Efficiency, this.degradation });
        }

        public SolarPanel()
        {
        }

        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);
            element.Add(new XAttribute("Watts", this.watts));
            element.Add(new XAttribute("Efficiency", this.efficiency));
            element.Add(new XAttribute("Degredation", this.degradation));
            return element;
        }

        public override void Deserialize(XElement element)
        {
            // Attribute names must match Serialize exactly, because missing ones fall back to 100
            // watts and zero efficiency and degradation.
            this.watts = XmlUtils.GetIntAttribute(element, "Watts", 100);
            this.efficiency = XmlUtils.GetFloatAttribute(element, "Efficiency", 0f);
            this.degradation = XmlUtils.GetFloatAttribute(element, "Degredation", 0f);
            base.Deserialize(element);
        }
    }
}
