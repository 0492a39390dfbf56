/*
 * A powered storage block that wraps a fixed-size Storage and draws its model with a band coloured
 * by level. Only the player whose UniqueId matches can open it in the inventory screen. Picking it
 * up drops the contents onto the player and clears the owner id. Pack/UnPack add the owner id to
 * the item record, and PackItems/UnpackItems carry the contents behind the NetworkId. XML stores
 * the slot count and owner, and includes contents only on request.
 */
using System;
using System.Collections.Generic;
using Prilerel;
using Prilerel.Primitive;
using ZalbeTo;
using Prilerel.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Audio;
using System.Xml.Linq;
using Prilerel.IO;
using SpaceMiner.Screens.Inventory;

namespace SpaceMiner.GameObjects.Items {
	public class Containment : PowerSink, IInteractive, SpaceMiner.IOwnerInteractive {

		public bool PlaceImmediately { get; set; }

		public Storage Container { get; private set; }

		public int UniqueId { get; set; }
		
		/// <summary>
		/// The public constructor uses power 15 and radius 15, so every plain containment is a
		/// wireless load.
		/// </summary>
		public Containment(string name, int slots, int level)
			: this(name, slots, level, 15, 15) {

		}

		protected Containment(string name, int slots, int level, int power, int radius)
		: base(name, VoxelType.Containment, power, radius) {
			Container = new Storage("Container", slots);
			Scale = 0.5f;
			Level = level;
		}

		public IEnumerable<BaseItem> Items {
			get { return Container.Items; }
		}

		protected override BaseItem  Clone() {
			return new Containment(Name, Container.Size, Level);
		}

		public override BaseModel Model {
			get { return BaseModel.GetModel("CONTAINMENT"); }
		}

		public bool Add(BaseItem item) {
			return Container.Add(item);
		}

		public bool Remove(BaseItem item) {
			return Container.Remove(item);
		}

		public override void Pickup(Player player) {
			if(SpaceMiner.GameWorld.GAMEWORLD == null)return;

			// Contents go to the player first. Setting UniqueId to 0 then unbinds the block from
			// its previous owner.
			IEnumerable<BaseItem> items = Container.RemoveAll();
			player.Drop(items);
			UniqueId = 0;
		}

		public override string GetInformation(bool withName) {
			return string.Format("{0}Capacity: {1}", base.GetInformation(withName), Container.Size);
		}

		public override void Render(Camera camera, GameTime gameTime, float brightness) {
			Render(Model, camera, GetRenderMatrix(camera.position, Model.ScaleNorm), Model.GetModelColor(Level), camera.position);
		}

		protected void Render(BaseModel model, Camera camera, Matrix viMatrix, Color bandColor, Vector3 cameraPosition) {
			if(GameWorld == null)return;
			model.m_graphicsDevice.BlendState = model.m_blendState;
			model.m_graphicsDevice.DepthStencilState = model.m_stencilState;
			foreach(ModelMesh meshMain in model.ms_model.Meshes) {
				foreach(Effect currentEffect in meshMain.Effects) {
					BasicEffect effect = (BasicEffect)currentEffect;
					// Only the mesh named mesh1 takes the band colour; other meshes keep whatever
					// diffuse colour their effect already holds.
					if(meshMain.Name.Equals("mesh1")) {
						effect.DiffuseColor = bandColor.ToVector3();
					}
					effect.LightingEnabled = true;
					effect.SpecularColor = Vector3.Zero;
					effect.DirectionalLight0.Direction = -GameWorld.LightDir;
					effect.AmbientLightColor = Vector3.One * 0.3f;
					effect.World = model.ms_transforms[meshMain.ParentBone.Index] * viMatrix;
					effect.View = camera.viewMatrix;
					effect.Projection = camera.projectionMatrix;
				}
				meshMain.Draw();
			}
		}

		public override void Pack(DynamicCustomBinaryBuffer buffer) {
			base.Pack(buffer);
			// UniqueId is written after the base fields, so UnPack must read it at the same point.
			buffer.Write(UniqueId);
		}
		public override void UnPack(DynamicCustomBinaryBuffer buffer) {
			base.UnPack(buffer);
			UniqueId = buffer.ReadInt32();
		}

		public void PackItems(DynamicCustomBinaryBuffer buffer) {
			// The record is NetworkId followed by the storage items. UnpackItems reads the id into
			// NetworkId only when setId is true.
			buffer.Write(NetworkId);
			Container.PackItems(buffer);
		}

		public void UnpackItems(DynamicCustomBinaryBuffer buffer, bool setId) {
			if(setId)NetworkId = buffer.ReadInt32();
			Container.UnpackItems(buffer, 0);
		}

		public Containment() {}

		public override XElement Serialize(string elementName) {
			// The plain override leaves out the contents, saving only the slot count and owner.
			return Serialize(elementName, false);
		}

		public XElement Serialize(string elementName, bool includeContents) {
			XElement root = base.Serialize(elementName);
			root.Add(new XAttribute("Slots", Container.Size));
			root.Add(new XAttribute("UniqueID", UniqueId));
			if(includeContents) {
				root.Add(Container.Serialize("Container"));
			}
			return root;
		}

		public override void Deserialize(XElement element) {
			// A Container child restores the stored items through ItemFactory. Without one, a new
			// empty Storage of the saved slot count is made.
			XElement container = element.Element("Container");
			if(container != null) {
				Container = ItemFactory.Create(container) as Storage;
			} else {
				int size = SpaceMiner.XmlUtils.GetIntAttribute(element, "Slots");
				Container = new Storage("Container", size);
			}
			UniqueId = SpaceMiner.XmlUtils.GetIntAttribute(element, "UniqueID");
			base.Deserialize(element);
		}

		public void PlayerInteract(Player player, bool interact) {
			if(!interact)return;
			// The panel opens only on an actual interact and only for the owner: the containment's
			// UniqueId must equal the player's.
			if(UniqueId != player.UniqueId)return;

			InventoryScreen screen = new InventoryScreen(player);
			screen.SelectedContainment = this;
			SpaceMiner.GameWorld.AddScreen(screen);
		}

		public bool IsInteractType(InteractionType type) {
			return type == InteractionType.XInteract;
		}
	}
}
