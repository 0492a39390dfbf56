/*
 * Base class for power-grid pieces placed as voxel gear. Each piece carries a GridType and a
 * radius, and a positive radius makes it wireless. Range checks compare squared distances on the
 * X/Z plane. Power hooks return zero here for subclasses to override, and XML appends Radius and
 * GridType to the base element.
 */
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Primitive;
using ZalbeTo;
using Prilerel.GameObjects;
using Prilerel.Items;
using System.Xml.Linq;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.GameObjects {
	public abstract class GridItem : VoxelTypeGear {

		/// <summary>
		/// radiusSQ caches radius squared. Only the Radius setter writes both, so they stay in
		/// step; for example, radius 15 gives 225.
		/// </summary>
		private int radius, radiusSQ;

		public GridType GridType { get; private set; }
		public int Radius { get { return radius; } private set { radius = value; radiusSQ = value * value; } }
		public bool IsWireless { get { return Radius > 0; } }
		public virtual float PowerLevel { get {return 0f;} }
		public override Color MapColor {
			get { return Color.Gray; }
		}

		public virtual bool ConnectedToPlayer { get; internal set; }

		protected GridItem(string name, VoxelType voxelType, GridType gridType, int radius) : base(name, voxelType) {
			GridType = gridType;
			Radius = radius;
		}

		public bool InRange(Vector2 position) {
			return (position - new Vector2(Location.X, Location.Z)).LengthSquared() < radiusSQ;
		}

		public bool InRange(GridItem item) {
			// Reach is the sum of both radii, squared to match LengthSquared. Radii 15 and 5 give
			// 400, so centres under 20 apart are in range.
			int len = item.Radius + Radius; len *= len;
			return (item.Location.ToVector2() - new Vector2(Location.X, Location.Z)).LengthSquared() < len;
		}

		public virtual float GeneratePower(int msTime) {
			return 0f;
		}

		public GridItem() {}

		public override XElement Serialize(string elementName) {
			XElement root = base.Serialize(elementName);
			root.Add(new XAttribute("Radius", Radius));
			root.Add(new XAttribute("GridType", (int)GridType));
			return root;
		}

		public override void Deserialize(XElement element) {
			Radius = SpaceMiner.XmlUtils.GetIntAttribute(element, "Radius");
			GridType = (GridType)SpaceMiner.XmlUtils.GetIntAttribute(element, "GridType");
			base.Deserialize(element);
		}	

	}

}
