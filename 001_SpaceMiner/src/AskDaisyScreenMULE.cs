/*
 * Passes the fixed title "Ask Daisy - M.U.L.E." to the base dialog.
 */
namespace SpaceMiner
{
    public class AskDaisyScreenMULE : DaisyDialog
    {
        const string MuleString = "MULE";

        public AskDaisyScreenMULE() : base("Ask Daisy - M.U.L.E.") { }
    }
}
