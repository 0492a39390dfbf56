using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Screens;
using SpaceMiner.Screens;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// What GameManager.Run does when a game fails: the log and the error report. Both make a Game
    /// and need DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class ErrorReportTests
    {
        /// <summary>
        /// A game whose XACT files are missing, so its LoadContent throws SoundException.
        /// </summary>
        private class SoundlessGame : PrilerelGame
        {
            public static string AudioName;

            public SoundlessGame() : base("Soundless", AudioName, false) { }
        }

        /// <summary>
        /// The report after a game that had loaded its fonts; it closes after its first frame.
        /// </summary>
        private class OneFrameReport : ErrorReporter
        {
            public string Wrapped;

            public OneFrameReport(Exception e) : base("Xenominer", e) { }

            protected override void LoadContent()
            {
                GameFonts.Initialize<XenoMinerFonts>(Content);
                base.LoadContent();
            }

            protected override void Draw(GameTime gameTime)
            {
                base.Draw(gameTime);
                Wrapped = (string)typeof(ErrorReporter).GetField("primaryErrorMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
                Exit();
            }
        }

        [Fact]
        public void SoundErrorIsLoggedAndGoesToTheErrorHandler()
        {
            SoundlessGame.AudioName = "missing-" + Guid.NewGuid();
            string handled = null;

            GameManager.Run<SoundlessGame>(message => handled = message);

            Assert.Equal(new SoundException(null).Message, handled);
            // Logger appends the inner exception's message (the missing .xgs) to errors.log in the
            // working folder.
            Assert.Contains(SoundlessGame.AudioName + ".xgs", File.ReadAllText("errors.log"));
        }

        [Fact]
        public void ReportShowsTheMessageWrappedAt1100Pixels()
        {
            string message = "The world could not be loaded because a chunk file was cut short, so the save cannot be opened; "
                + "remove the damaged world or restore it from a copy and start the game again.";

            using (var report = new OneFrameReport(new InvalidOperationException(message)))
            {
                report.Run();

                Assert.Equal(WordWrapper.WrapText(GameFonts.MediumFont, message, 1100), report.Wrapped);
                Assert.Contains("\n", report.Wrapped.TrimEnd('\n'));
            }
        }
    }
}
