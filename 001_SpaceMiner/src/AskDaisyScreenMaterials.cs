/*
 * Defines the Daisy dialog for materials, passing its fixed heading to the DaisyDialog base
 * constructor.
 */
using Prilerel.Menu;
using Prilerel.Screens.Menu;
using ZalbeTo;

namespace SpaceMiner
{
    public class AskDaisyScreenMaterials : DaisyDialog
    {
        private const string Title = "Materials";

        public AskDaisyScreenMaterials() : base("Ask Daisy - Materials")
        {
        }
    }
}
