/*
 * Dialog titled "Ask Daisy - Inventory" by passing that title to the DaisyDialog base constructor,
 * with no further behaviour of its own.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    public class AskDaisyScreenInventory : DaisyDialog
    {
        private const string NO_DIALOG = "Inventory";

        public AskDaisyScreenInventory()
            : base("Ask Daisy - " + NO_DIALOG)
        {
            
        }
    }
}
