/*
 * A test weapon using the pistol model that fires a yellow bolt effect ahead of the camera. It
 * plays one of four sounds depending on which trigger is used and whether the shot is activated.
 */
namespace SpaceMiner.GameObjects.Items
{
    using Microsoft.Xna.Framework;
    using Prilerel;
    using Prilerel.Audio;
    using Prilerel.ParticleSystems;
    using Prilerel.Primitive;

    /// <summary>
    /// Simple test weapon
    /// </summary>
    public class TestWeapon : Weapon
    {
        public TestWeapon()
            : base("Big Boom Boom", 5f)
        {
            SetModel(BaseModel.GetModel("WEAPON_PISTOL"), new Vector3(0.5f), new Vector3(0.3f, -0.75f, -0.5f));
        }

        protected override BaseItem Clone()
        {
            return new TestWeapon();
        }

        /// <summary>
        /// Nothing happens without an owner. The bolt point lies along the camera's look vector, at
        /// Power when activated and half Power otherwise, so Power 5 puts it 2.5 units out for an
        /// unactivated shot. An activated secondary shot plays a sound but spawns no bolt.
        /// </summary>
        protected override void Blast(bool primary, bool activated, float dt)
        {
            if (this.Owner == null)
                return;

            if (primary)
                this.Owner.ObjectIntersect(true, InteractionType.TriggerInteract);

            PlaySound(primary, activated);
            var camera = this.Owner.PlayerController.Camera;

            var power = activated ? this.Power * 1f : this.Power / 2f;
            var vec = camera.LookVector * power + camera.position;

            if (!activated)
                ParticleSystemTask.Construct_PistolBolt(ToolTip, vec, Color.Yellow, 2, 0);
            else if (primary)
                ParticleSystemTask.Construct_PistolBolt(ToolTip, vec, Color.Yellow, 2, 0);
        }

        protected override void PlaySound(bool primary, bool activated)
        {
            if (!activated)
                AudioManager.PlaySound(primary ? SoundType.LaserLight : SoundType.LaserFire);
            else
                AudioManager.PlaySound(primary ? SoundType.Blaster : SoundType.LaserHit);
        }

        /// <summary>
        /// Secondary fire costs twice Power, while primary fire costs Power.
        /// </summary>
        protected override float GetPowerUsage(bool primary)
        {
            return this.Power * (primary ? 1 : 2);
        }

        private const string BOOM = "oh, shit!";

        /// <summary>
        /// Always reports no interaction, with fixed text and a dark red color.
        /// </summary>
        public override bool InteractsWith(IInteractive interactive, out string text, out Color color, out bool xInteractive)
        {
            text = BOOM;
            color = Color.DarkRed;
            xInteractive = false;
            return false;
        }
    }
}
