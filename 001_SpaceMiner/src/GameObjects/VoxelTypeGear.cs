/*
 * Placement rules for gear blocks. An item goes only into an empty cell that shares a face with
 * the target block, and it is turned to a quarter step derived from the direction toward its
 * owner. Gear is marked as a world item, and Active is saved in XML, defaulting to false.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Primitive;
using ZalbeTo;
using Prilerel.GameObjects;
using Prilerel.Items;
using System.Xml.Linq;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.GameObjects {
	public abstract class VoxelTypeGear : VoxelTypeItem {

		public bool Active { get; set; }

		protected VoxelTypeGear(string name, VoxelType voxelType): base(name, voxelType) {
			IsWorldItem = true;
		}

		public override VoxelTypeItem GetPlacementItem(Vector3i current, Vector3i adjacent, out bool remove) {
			Vector3 currentV = current.asVector3();
			Vector3 adjacentV = adjacent.asVector3();

			Vector3 faceNormal = (adjacentV - currentV);
			// A squared length of 1 means the cells share a face. Edge or corner neighbours give 2
			// or 3 and are rejected.
			if(faceNormal.LengthSquared() != 1f) {
				remove = false;
				return null;
			}
			float rotation = 0f;
			Vector3 camV = ((WorldAvatar)Owner).Position - currentV;
			// Adding 405 keeps the angle positive and shifts it by 45 degrees, so integer division
			// by 90 picks a quarter. For example, an owner along +Z gives 0, then 405, then 45,
			// then quarter 0, for a rotation of 90 degrees.
			int degrees = (int)(MathHelper.ToDegrees((float)Math.Atan2((double)camV.X, (double)camV.Z)) + 405.0);
			rotation = MathHelper.ToRadians((float)((((degrees % 360) / 90) * 90) + 90));

			VoxelType adjacentType = (VoxelType)GameWorld.world.VoxelAt(adjacentV);

			if(adjacentType != VoxelType.None) {
				remove = false;
				return null;
			}

			VoxelStackItem itemAtPosition = GameWorld.WorldItems.ItemsInWorld.FindItem(current) as VoxelStackItem;
			if(itemAtPosition != null && !itemAtPosition.StackableRendering) {
				remove = false;
				Prilerel.Audio.AudioManager.PlaySound(Prilerel.Audio.SoundType.Deny);
				return null;
			}
			
			VoxelTypeItem item = ((VoxelTypeItem)base.GetPlacementItem(current, adjacent, out remove));
			item.Rotation = rotation;
			item.FaceNormal = faceNormal;
			return item;
		}

		public VoxelTypeGear() {}

		public override XElement Serialize(string elementName) {
			XElement root = base.Serialize(elementName);
			root.Add(new XAttribute("Active", Active));
			return root;
		}

		public override void Deserialize(XElement element) {
			Active = SpaceMiner.XmlUtils.GetBoolAttribute(element, "Active", false);
			base.Deserialize(element);
		}

	}
}
