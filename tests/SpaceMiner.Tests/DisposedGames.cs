using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using Xunit.Sdk;

[assembly: SpaceMiner.Tests.LetDisposedGamesGo]

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Many tests make and dispose a Game in one process. MonoGame DesktopGL deletes a disposed
    /// device's GL context in a later game's frame, after SDL has restarted, which crashes; the
    /// engine's ErrorReporter lets them go for the same reason. So does every test, before and after.
    /// </summary>
    public class LetDisposedGamesGoAttribute : BeforeAfterTestAttribute
    {
        static readonly IList DisposeContexts = (IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public override void Before(MethodInfo methodUnderTest)
        {
            // Contexts of earlier games that were let go without Dispose join the list when finalized.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            DisposeContexts.Clear();
        }

        public override void After(MethodInfo methodUnderTest)
        {
            DisposeContexts.Clear();
        }
    }
}
