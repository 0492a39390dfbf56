/*
 * Helmet help dialog: passes only its title to DaisyDialog, which supplies the size, position and
 * back button.
 */
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;
using SpaceMiner.Statistics;
using SpaceMiner.Statistics.SpaceMinerAwards;

namespace SpaceMiner
{
    public class AskDaisyScreenHelmet : DaisyDialog
    {
        const string FILEPATH = "Helmet";
        public AskDaisyScreenHelmet()
            : base("Ask Daisy - Helmet")
        {
        }
    }
}
