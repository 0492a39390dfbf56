/*
 * A core item built on PowerSink that carries a processing power figure and a level. It renders
 * with the "CORE" model at 0.8 scale with stackable rendering. ProcessingPower is stored as an XML
 * attribute and read back before the base data, with 1 used when the attribute is absent.
 */
using System;
using ZalbeTo;
using SpaceMiner.GameObjects;
using System.Xml.Linq;
using SpaceMiner;
using Prilerel.Primitive;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner.GameObjects.Items
{
    public class Core : PowerSink
    {
        private int _processingPower;
        public int ProcessingPower
        {
            get { return _processingPower; }
            private set { _processingPower = value; }
        }

        public Core(String name, int processingPower, int level)
            : base(name, VoxelType.TYPE_134, 1000)
        {
            this.ProcessingPower = processingPower;
            this.Level = level;
        }

        public override void Initialize()
        {
            this.Scale = 0.8f;
            this.StackableRendering = true;
        }

        protected override BaseItem Clone()
        {
            // Copies name, processing power and level; everything else comes from constructor
            // defaults.
            return new Core(this.Name, this.ProcessingPower, this.Level);
        }

        public override BaseModel Model
        {
            get { return BaseModel.GetModel("CORE"); }
        }

        public Core() { }

        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);

            element.Add(new XAttribute("ProcessingPower", ProcessingPower));

            return element;
        }

        public override void Deserialize(XElement element)
        {
            // A missing attribute gives 1 rather than 0.
            this.ProcessingPower = element.GetIntAttribute("ProcessingPower", 1);

            base.Deserialize(element);
        }
    }
}
