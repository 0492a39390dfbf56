/*
 * Base class for items that occupy a voxel cell. It keeps a float render position with a derived
 * integer cell, plus a scale, a level and a face normal. These become a camera-relative world
 * matrix that seats the model against one side of its cell. Placement hands over either the item
 * itself or a clone split off a stack. The same state goes to XML as attributes and to the network
 * buffer as a single face byte.
 */
using System;
using Prilerel;
using Prilerel.Primitive;
using ZalbeTo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;
using Prilerel.IO;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.GameObjects {
	public abstract class VoxelTypeItem : BaseItem, INetworkObject, IVoxelItem {

		/// <summary>
		/// Anchors inside the cell: the centre when there is no face normal, otherwise the middle
		/// of the cell side opposite the normal, which is the side touching the block the item was
		/// placed on.
		/// </summary>
		private static readonly Vector3 HalfCenter = new Vector3(0.5f, 0.5f, 0.5f);
		private static readonly Vector3 FullUp = new Vector3(0.5f, 0f, 0.5f);
		private static readonly Vector3 FullDown = new Vector3(0.5f, 1f, 0.5f);
		private static readonly Vector3 FullRight = new Vector3(0f, 0.5f, 0.5f);
		private static readonly Vector3 FullLeft = new Vector3(1f, 0.5f, 0.5f);
		private static readonly Vector3 FullForward = new Vector3(0.5f, 0.5f, 1f);
		private static readonly Vector3 FullBackward = new Vector3(0.5f, 0.5f, 0f);

		public Vector3 RenderPosition {
			get { return fPosition;}
			// The setter also rebuilds the integer Position, keeping the two in step.
			set {
				fPosition = value;
				Position = new Vector3i(value);
			}
		}

		private VoxelType type;

		public bool StackableRendering {get; protected set;}
		public bool InMemory {get; set;}
		public float Scale { get; set; }
		public virtual Vector3 FaceNormal { get; set; }
		public virtual BaseModel Model { get { return null; } }
		public int Level { get; set; }
		public bool IsWorldItem { get; protected set; }

		public override VoxelType VoxType {
			get { return type; }
			set { type = value; }
		}


		protected VoxelTypeItem(string name, VoxelType voxleType) : this(){
			Name = name;
			HotbarItem = true;
			// Gear is stored as Solid, so VoxType never reports Gear.
			if(voxleType == VoxelType.Gear) voxleType = VoxelType.Solid;
			type = voxleType;
		}

		public override bool Activate(Player player, GameTime gameTime, float deltaTime, bool isPrimary, PressState pressState, out bool remove) {
			BasicMinerTool tool = player.GetTool() as BasicMinerTool;
			// Only a secondary press with a BasicMinerTool in hand does anything; the tool then
			// decides remove.
			if(!isPrimary && pressState == PressState.Pressed && tool != null) {
				return tool.Use(this, gameTime, deltaTime,out remove);
			}
			remove = false;
			return false;
		}

		public virtual VoxelTypeItem GetPlacementItem(Vector3i current, Vector3i adjacent, out bool remove) {
			VoxelTypeItem placementItem = this;
			if(CanStack) {
				// A stack loses one unit and a clone is placed, and remove becomes true when the
				// count reaches zero (Amount 1 becomes 0). A non-stackable item is placed as
				// itself and always leaves the inventory.
				remove = --Amount == 0;
				placementItem = this.CloneItem() as VoxelTypeItem;
			} else{
				remove = true;
			}
			if(placementItem == null)return null;
			placementItem.RenderPosition = adjacent.asVector3();
			
			return placementItem;
		}

		public virtual Color MapColor { get { return Color.Red; } }

		protected Matrix GetRenderMatrix(Vector3 cameraPosition, float normScale) {
			return GetRenderMatrix(cameraPosition, Matrix.CreateScale(normScale * Scale), FaceNormal, RenderPosition, Rotation);
		}
		protected Matrix GetRenderMatrix(Vector3 cameraPosition, Matrix scaleMatrix, Vector3 faceNormal, Vector3 position, float rotation) {
			// The order is scale, then a turn about Y, then an optional tilt onto a side face,
			// then translation to the cell anchor minus the camera position. The result is
			// therefore relative to the camera. A non-zero normal that matches no earlier axis
			// test falls into the last branch.
			if(faceNormal == Vector3.Zero) {
				return scaleMatrix * Matrix.CreateRotationY(rotation)
					* Matrix.CreateTranslation(position - cameraPosition + HalfCenter);
			}else if(faceNormal.Y == 1f) {
				return scaleMatrix * Matrix.CreateRotationY(rotation)
					* Matrix.CreateTranslation(position - cameraPosition + FullUp);
			} else if(faceNormal.Y == -1f) {
				return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateRotationX(MathHelper.Pi)
					* Matrix.CreateTranslation(position - cameraPosition + FullDown);
			} else if(faceNormal.X == 1f) {
				return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateRotationZ(-MathHelper.PiOver2)
					* Matrix.CreateTranslation(position - cameraPosition + FullRight);
			} else if(faceNormal.X == -1f) {
				return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateRotationZ(MathHelper.PiOver2)
					* Matrix.CreateTranslation(position - cameraPosition + FullLeft);
			} else if(faceNormal.Z == 1f) {
				return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateRotationX(MathHelper.PiOver2)
					* Matrix.CreateTranslation(position - cameraPosition + FullBackward);
			} else {
				return scaleMatrix * Matrix.CreateRotationY(rotation) * Matrix.CreateRotationX(-MathHelper.PiOver2)
					* Matrix.CreateTranslation(position - cameraPosition + FullForward);
			}
		}


		public virtual void Render(Camera camera, GameTime gameTime, float brightness) {
			// Nothing is drawn without a model or a game world.
			if(Model == null)return;
			if(GameWorld != null) {
				// The colour path takes its look vector, reflection and light colour from the
				// first player's camera, not from the camera passed in.
				if(Model.UseColor) {
					Vector3 reflectVector = Vector3.Transform(new Vector3(0, 0.1f, 0), Player.PlayerOne.PlayerController.Camera.cameraRotation);
					Vector3 lookVector = Vector3.Normalize(Player.PlayerOne.PlayerController.Camera.LookVector + Player.PlayerOne.PlayerController.PersonalDown * 0.2f);
					float spec; Vector4 specColor = Player.PlayerOne.GetLightColor(out spec);
					Model.Render(camera.viewMatrix, camera.projectionMatrix, GetRenderMatrix(camera.position, Model.ScaleNorm),
						GameWorld.LightDir, GameWorld.SunLevel(Position.asVector3()), Level, gameTime, lookVector, reflectVector, specColor, spec, 3.0f, false, brightness, GameWorld.LightLevel(Position.asVector3()));
				} else {
					Model.Render(camera.viewMatrix, camera.projectionMatrix, GetRenderMatrix(camera.position, Model.ScaleNorm),
						-GameWorld.LightDir, Color.White * GameWorld.DayLightLevel());
				}
			}
		}

		public VoxelTypeItem() {}

		public override XElement Serialize(string elementName) {
			XElement root = base.Serialize(elementName);
			root.Add(new XAttribute("VoxelType", (byte)type));
			root.Add(new XAttribute("Position", XnaExtensions.Serialize(RenderPosition)));
			root.Add(new XAttribute("FaceNormal", XnaExtensions.Serialize(FaceNormal)));
			root.Add(new XAttribute("Scale", Scale));
			root.Add(new XAttribute("Level", Level));
			// WorldItem is written only when true, and Deserialize treats its absence as false.
			if(IsWorldItem)root.Add(new XAttribute("WorldItem", true));
			return root;
		}
		public override void Deserialize(XElement element) {
			type = (VoxelType)(byte)SpaceMiner.XmlUtils.GetIntAttribute(element, "VoxelType", 0);
			RenderPosition = Parse(SpaceMiner.XmlUtils.GetAttribute(element, "Position"));
			FaceNormal = Parse(SpaceMiner.XmlUtils.GetAttribute(element, "FaceNormal"));
			Scale = SpaceMiner.XmlUtils.GetFloatAttribute(element, "Scale");
			Level = SpaceMiner.XmlUtils.GetIntAttribute(element, "Level");
			IsWorldItem = SpaceMiner.XmlUtils.GetBoolAttribute(element, "WorldItem", false);
			base.Deserialize(element);
		}


		/// <summary>
		/// Face normals travel as one byte: 1 to 6 for +X, -X, +Y, -Y, +Z, -Z, and 0 for anything
		/// else. X is tested first, so (1,1,0) packs as 1.
		/// </summary>
		private static byte getByte(Vector3 vec) {
			if(vec.X == 1f)return 1;
			if(vec.X == -1f)return 2;
			if(vec.Y == 1f)return 3;
			if(vec.Y == -1f)return 4;
			if(vec.Z == 1f)return 5;
			if(vec.Z == -1f)return 6;
			return 0;
		}
		/// <summary>
		/// Inverse of getByte using XNA's axis vectors, so each axis normal round-trips; unknown
		/// bytes give zero.
		/// </summary>
		private static Vector3 getVector(byte b) {
			switch(b) {
				case 1: return Vector3.Right;
				case 2: return Vector3.Left;
				case 3: return Vector3.Up;
				case 4: return Vector3.Down;
				case 5: return Vector3.Backward;
				case 6: return Vector3.Forward;
			}
			return Vector3.Zero;
		}
		public override void Pack(DynamicCustomBinaryBuffer buffer) {
			base.Pack(buffer);

			// The face byte goes after the base fields, and UnPack reads it at the same position.
			byte face = getByte(FaceNormal);
			buffer.Write(face);
		}
		public override void UnPack(DynamicCustomBinaryBuffer buffer) {
			base.UnPack(buffer);

			byte faceB = buffer.ReadByte();
			FaceNormal = getVector(faceB);
		}

	}
}
