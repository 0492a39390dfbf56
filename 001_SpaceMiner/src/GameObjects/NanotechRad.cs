/*
 * A consumable that, when activated, plays its sound, resets the player's radiation level and
 * shows two mining tutorials; Clone returns a fresh instance.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Prilerel.Audio;
using SpaceMiner;


namespace SpaceMiner.GameObjects
{
    public class NanotechRad : ActivateGeneralItem
    {
        #region Constructors

        public NanotechRad()
            : base("Nanotech Rad")
        {
        }

        protected override BaseItem Clone()
        {
            return new NanotechRad();
        }

        #endregion

        protected override void Activate(Player player)
        {
            // effect
            AudioManager.PlaySound(SoundType.NanoRad);

            // activate
            player.ResetRadLevel();

            GameWorld.ShowTutorial(TutorialTypes.Mining1);
            GameWorld.ShowTutorial(TutorialTypes.Mining2);
        }
    }
}
