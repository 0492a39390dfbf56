/*
 * Passes the fixed title "Ask Daisy - P.I.C.K." to the base dialog.
 */
namespace SpaceMiner
{
    public class AskDaisyScreenPICK : DaisyDialog
    {
        const string PickString = "P.I.C.K.";

        public AskDaisyScreenPICK() : base("Ask Daisy - P.I.C.K.") { }
    }
}
