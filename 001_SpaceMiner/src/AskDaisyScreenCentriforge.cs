/*
 * Dialog titled "Ask Daisy - Centriforge", adding nothing to the DaisyDialog it extends.
 */
using Prilerel.Screens;

namespace SpaceMiner
{
    public class AskDaisyScreenCentriforge : DaisyDialog
    {
        private const string NO_DIALOG = "Centriforge";

        public AskDaisyScreenCentriforge()
            : base("Ask Daisy - " + NO_DIALOG)
        {
            
        }
    }
}
