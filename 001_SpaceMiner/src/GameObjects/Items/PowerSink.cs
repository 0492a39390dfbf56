/*
 * Base class for grid loads. It fixes GridType to Load, keeps a raw power figure, and exposes
 * PowerUse as that figure divided by 60000. Only the raw figure is saved, as a Power attribute.
 */
using Prilerel;
using Prilerel.Primitive;
using ZalbeTo;
using Prilerel.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Audio;
using System.Xml.Linq;

namespace SpaceMiner.GameObjects.Items {
	public abstract class PowerSink : GridItem, ILoad {

		private int power;
		private float normPower;

		protected int Power { get { return power; } 
			set { 
				power = value;
				// Recomputed on every set so PowerUse never lags Power; for example, 15 gives
				// 0.00025.
				normPower = (float)power / 60000f;
			}
		}

		protected PowerSink(string name, VoxelType voxelType, int power) : this(name, voxelType, power, 0) {}

		protected PowerSink(string name, VoxelType voxelType, int power, int radius) : base(name, voxelType, GridType.Load, radius) {
			Power = power;
		}

		public PowerSink() {}

		public override XElement Serialize(string elementName) {
			XElement root = base.Serialize(elementName);
			root.Add(new XAttribute("Power", power));
			return root;
		}

		public override void Deserialize(XElement element) {
			// A missing Power attribute reads as 0.
			Power = SpaceMiner.XmlUtils.GetIntAttribute(element, "Power", 0);
			base.Deserialize(element);
		}

		public bool Consume(ref float power) { 
			return false;
		}

		public float PowerUse { get { return normPower; } }

	}
}
