/*
 * Suit page of the Daisy dialog; it only passes its title to DaisyDialog.
 */
namespace SpaceMiner
{
    public class AskDaisyScreenSuit : DaisyDialog
    {
        const string MessageBoxHeader = "Suit";

        #region Construction

        public AskDaisyScreenSuit() : base("Ask Daisy - Suit") { }

        #endregion
    }
}
