/*
 * Defines a Daisy dialog whose base receives the title "Ask Daisy - HUD".
 */
namespace SpaceMiner
{
    public class AskDaisyScreenHUD : DaisyDialog
    {
        private const string _cannedResponse = "HUD";

        public AskDaisyScreenHUD() : base("Ask Daisy - HUD")
        {
        }
    }
}
