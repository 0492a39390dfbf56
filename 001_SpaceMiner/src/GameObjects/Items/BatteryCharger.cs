/*
 * A containment whose storage accepts only batteries. It draws its body in purple, then one
 * flattened copy of the model for each occupied slot, stacked upward and tinted by that battery's
 * level.
 */
using Prilerel;
using Prilerel.Primitive;
using ZalbeTo;
using Prilerel.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Audio;

namespace SpaceMiner.GameObjects.Items {
	public class BatteryCharger : Containment {

		public BatteryCharger(string name, int slots) : base(name, slots, 1, 0, 5) {
			Container.AddFilter = (i) => (i is Battery);
		}

		public override void Render(Camera camera, GameTime gameTime, float brightness) {
			Matrix vi = GetRenderMatrix(camera.position, Model.ScaleNorm);
			Render(Model, camera, vi, Color.Purple, camera.position);

			int count = Container.Size + 1;
			float newScale = Scale * Model.ScaleNorm;
			float height = 1f / count;
			// count reserves one band beyond the slots, and mod works out to 1/count². Each slot
			// step is therefore 1/count + 1/count²; for example, 3 slots give count 4 and a step
			// of 0.3125.
			float mod = (1f - (height * (count - 1))) / count;

			Vector3 position = RenderPosition;
			Matrix scaleMatrix = Microsoft.Xna.Framework.Matrix.CreateScale(newScale * 1.2f, newScale / count, newScale * 1.2f);
			for(int i = 0; i < Container.Size; i++) {
				Battery b = GetBattery(i);
				if(b != null) {
					Matrix visi = GetRenderMatrix(camera.position, scaleMatrix, FaceNormal, position, Rotation);
					Render(Model, camera, visi, Model.GetModelColor(b.Level), camera.position);
				}
				// Empty slots still advance the height, so every battery stays in its own slot's
				// band.
				position.Y += height + mod;
			}
		}

		private Battery GetBattery(int i) {
			return Container.ItemAt(i) as Battery;
		}

		public BatteryCharger() {}

		protected override BaseItem Clone() {
			return new BatteryCharger(Name, Container.Size);
		}

	}
}
