/*
 * Shows a "Synching Data" progress screen without a percentage, and syncs the world items through
 * WorldData when the monitor starts.
 */
using Prilerel.Screens;
using Prilerel;
using Prilerel.World;

namespace SpaceMiner
{
    public class JoinMonitor : ProgressMonitor
    {
        public JoinMonitor()
        {
            base.DisplayText = "Synching Data";
            base.HasPercent = false;
        }

        protected override void StartMonitor()
        {
            WorldData.SyncWorldItems();
        }
    }
}
