/*
 * Builds the consumables page of the Ask Daisy dialog by passing its title to DaisyDialog; its
 * LoadContent adds nothing beyond the base class's loading.
 */
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class AskDaisyScreenConsumables : DaisyDialog
    {
        #region Text
        private const string consumables = "Consumables";
        #endregion

        public AskDaisyScreenConsumables()
            : base("Ask Daisy - Consumables")
        {

        }

        public override void LoadContent()
        {
            base.LoadContent();

        }
    }
}
