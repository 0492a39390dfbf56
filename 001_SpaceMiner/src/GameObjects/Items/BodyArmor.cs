/*
 * Body armor that can also act as a jetpack. A positive Jetpack value registers a LeftStick/Jump
 * action that drives the owner's thrust each frame. Interaction handling and reset push thrust
 * values back to the owner. Deserialize falls back to per-name defaults when the Jetpack attribute
 * is missing.
 */
using System;
using ZalbeTo;
using SpaceMiner.GameObjects;
using System.Xml.Linq;
using SpaceMiner;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel.Audio;
using SpaceMiner.IO;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Items
{
    public class BodyArmor : Armor
    {

        private float _jetpack;
        private SoundType jetpackSound;

        public float Jetpack
        {
            get { return _jetpack; }
            set
            {
                _jetpack = value;
                // Only a positive value registers the action; setting zero or less later does not
                // remove an earlier registration.
                if (value > 0)
                    AddInteraction(Buttons.LeftStick, GameActions.Jump, EngageJetpack, true);
            }
        }

        public BodyArmor(String name, float radResistance, float damageResistance, float jetpack)
            : base(name, GearType.BodyArmor, radResistance, damageResistance)
        {
            this.Jetpack = jetpack;
        }

        protected override BaseItem Clone()
        {
            return new BodyArmor(this.Name, this.RadResistance, this.DamageResistance, this.Jetpack);
        }

        protected SoundType JetpackSound
        {
            get { return jetpackSound; }
            set { jetpackSound = value; }
        }

        private void EngageJetpack(PlayerIndex playerIndex, GameTime gameTime)
        {
            // Thrust is adjusted only when the owner's JetpackThrust returns true. It uses the
            // jetpack strength and the frame's elapsed seconds, about 0.016 at 60 fps.
            if (this.Owner.JetpackThrust(gameTime))
                this.Owner.AdjustJetpackThrust(this.Jetpack, (float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        public override bool HandleInteraction(GameTime gameTime, InputState input, PlayerIndex playerIndex)
        {
            // Because of short-circuiting, AdjustJetpackThrust(0, 0) runs only when base handling
            // returns false, and its result becomes the return value.
            return base.HandleInteraction(gameTime, input, playerIndex) || this.Owner.AdjustJetpackThrust(0,0);
        }

        public override void ResetInteraction()
        {
            // Restores the full jetpack value with zero elapsed time, then stops vibration and the
            // BIG_BOOST sound.
            this.Owner.AdjustJetpackThrust(this.Jetpack, 0);
            this.Owner.vibrate.StopAll();
            AudioManager.StopSound(SoundType.BIG_BOOST, true);
        }

        public BodyArmor()
        {
        }


        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);

            element.Add(new XAttribute("Jetpack", Jetpack));

            return element;
        }

        public override void Deserialize(XElement element)
        {
            // -1 marks a missing attribute. It is resolved only after base.Deserialize, because
            // the fallback looks up this.Name.
            float jp = element.GetFloatAttribute("Jetpack", -1);
            base.Deserialize(element);
            this.Jetpack = GetDefaultJetpack(jp);
        }

        private float GetDefaultJetpack(float jp)
        {
            // A name not in the list keeps -1, so no jetpack action is registered. For example,
            // "Prospector Mk. II" without the attribute gets 0.75.
            if (jp == -1)
            {
                switch (this.Name)
                {
                    case "Emergency VacSuit": jp = 0f; break;
                    case "Prospector Mk. II": jp = 0.75f; break;
                    case "Watchtower EnviroSuit-D": jp = 1f; break;
                    case "Parhelion HazardSuit": jp = 0.75f; break;
                }
            }
            return jp;
        }
    }
}
