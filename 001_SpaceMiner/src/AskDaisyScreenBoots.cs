/*
 * Dialog screen whose constructor only hands the title "Ask Daisy - Boots" to the DaisyDialog
 * base.
 */
namespace SpaceMiner
{
    public class AskDaisyScreenBoots : DaisyDialog
    {
        private const string dialogTitle = "Boots";
        public AskDaisyScreenBoots()
            : base("Ask Daisy - Boots")
        {
        }
    }
}
