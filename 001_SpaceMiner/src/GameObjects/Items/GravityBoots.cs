using System;
using Prilerel;
using Microsoft.Xna.Framework.Input;
using Prilerel.GameObjects;
using Microsoft.Xna.Framework;

namespace SpaceMiner.GameObjects.Items
{
    /// <summary>
    /// Gravity Boots are boots that will let the player shift gravity by holding down one of the directional buttons.
    /// The gravity will be set to the side of the direction button they pressed.
    /// </summary>
    public class GravityBoots : Boots
    {
        public GravityBoots()
        {
        }

        public GravityBoots(String name, float radResistance, float damageResistance)
            : base(name, radResistance, damageResistance)
        {
        }

        /// <summary>
        /// Each handler ignores its player and time arguments and acts on Owner, so the boots need
        /// an owner before any of these buttons is pressed.
        /// </summary>
        public override void Initialize()
        {
            // DPAD-UP
            AddInteraction(Buttons.DPadUp, GameActions.GRAVITY_UP,
                (player, time) => 
                {
                    Owner.ApplyGravity(GravityShift.UP);
                });

            // DPAD-DOWN
            AddInteraction(Buttons.DPadDown, GameActions.GRAVITY_DOWN,
                (player, time) =>
                {
                    Owner.ApplyGravity(GravityShift.DOWN);
                });

            // DPAD-LEFT
            AddInteraction(Buttons.DPadLeft, GameActions.GRAVITY_LEFT,
                (player, time) =>
                {
                    Owner.ApplyGravity(GravityShift.LEFT);
                });

            // DPAD-RIGHT
            AddInteraction(Buttons.DPadRight, GameActions.GRAVITY_RIGHT,
                (player, time) =>
                {
                    Owner.ApplyGravity(GravityShift.RIGHT);
                });
        }

        /// <summary>
        /// Only the name and the two resistance values are carried over to the copy.
        /// </summary>
        protected override BaseItem Clone()
        {
            return new GravityBoots(Name, RadResistance, DamageResistance);
        }

        /// <summary>
        /// Only unequipping resets gravity. Putting boots on keeps whatever shift the wearer
        /// already has.
        /// </summary>
        public override void Equip(bool equip)
        {
            if (equip)
                return; //Do not reset gravity when we replace new boots
            ResetInteraction();
        }

        /// <summary>
        /// This is called from Equip(false), so Owner must still be set at that point.
        /// </summary>
        public override void ResetInteraction()
        {
            //Reset gravity to its default direction
            Owner.ApplyGravity(GravityShift.DEFAULT);
        }
    }
}
