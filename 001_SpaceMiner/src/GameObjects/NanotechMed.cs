/*
 * A consumable healing item. Its base class handles a secondary press: it plays a sound, restores
 * the owner's hitpoints, shows a tutorial and then takes one from the stack.
 */
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;
using Prilerel.Audio;


namespace SpaceMiner.GameObjects
{
    public class NanotechMed : ActivateGeneralItem
    {
        #region Constructors

        public NanotechMed() : base("Nanotech Med") { }
        #endregion

        #region ActivateGeneralItem members

        protected override BaseItem Clone()
        {
            var item = new NanotechMed();
            return item;
        }

        protected override void Activate(Player player)
        {
            AudioManager.PlaySound(SoundType.EnergySuckStop);
            player.ResetHitpoints();
            GameWorld.ShowTutorial(TutorialTypes.FirstAidRad);
        }

        #endregion
    }
}
