using System;
using System.Windows.Forms;
using Prilerel.Network;

namespace Prilerel.Examples
{
    /// <summary>
    /// Opens the NetworkSelector dialog and prints the chosen properties once Ok closes it.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            using (NetworkSelector selector = new NetworkSelector())
            {
                selector.ShowDialog();
                Console.WriteLine("Network: " + selector.Network);
                Console.WriteLine("Session: " + selector.Session);
                Console.WriteLine("IsTrialMode: " + selector.IsTrialMode);
                Console.WriteLine("ShowXboxButtons: " + selector.ShowXboxButtons);
            }
        }
    }
}
