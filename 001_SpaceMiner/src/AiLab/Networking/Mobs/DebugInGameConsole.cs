using System.Diagnostics;

namespace AiLab.Networking.Mobs
{
    /// <summary>
    /// The debug console: network events worth a developer's eye, written to the trace output.
    /// </summary>
    public static class DebugInGameConsole
    {
        public static void HostKickedPlayer(string reason)
        {
            Trace.WriteLine("[Network] The host removed this player: " + (reason ?? "no reason given"));
        }
    }
}
