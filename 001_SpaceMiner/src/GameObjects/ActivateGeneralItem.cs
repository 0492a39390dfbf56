using System.Linq;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;


namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// Category item used for activating a method on something when it is activated, such as from the hot bar 
    /// * Primary activation is ignored!  It is intended that you will place this into the vault so you can simple use it (and its stack)
    /// </summary>
    public abstract class ActivateGeneralItem : GeneralItem
    {
        #region Constructors

        /// <summary>
        /// Items built with a name go on the hotbar; the parameterless constructor leaves
        /// HotbarItem unset.
        /// </summary>
        protected ActivateGeneralItem(string name) : base(name) { HotbarItem = true; }

        public ActivateGeneralItem() { }

        #endregion

        /// <summary>
        /// Only the first frame of a secondary press uses the item. Holding the button or using
        /// primary does nothing and returns false.
        /// </summary>
        public override bool Activate(Player player, GameTime gameTime, float deltaTime, bool isPrimary, Prilerel.PressState pressState, out bool remove)
        {
            remove = false;
            if (!isPrimary && pressState == Prilerel.PressState.DOWN)
            {
                Activate(Owner);
                // Takes one from the stack after the effect runs; remove is set when the last one
                // is used.
                remove = --Amount == 0;
                return true;
            }
            return false;
        }

        protected abstract void Activate(Player player);
    }
}
