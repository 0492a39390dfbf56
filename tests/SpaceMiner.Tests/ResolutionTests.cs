using Prilerel;
using Xunit;

namespace SpaceMiner.Tests
{
    public class ResolutionTests
    {
        [Fact]
        public void SavedResolutionGivesWidthHeightAndFullScreen()
        {
            int width = 0, height = 0;
            bool fullscreen = true;

            ResolutionHelper.Set(new Resolution(1600, 900).ShortValue, ref width, ref height, ref fullscreen);
            Assert.Equal((1600, 900, false), (width, height, fullscreen));

            ResolutionHelper.Set(Resolution.FullScreen.ShortValue, ref width, ref height, ref fullscreen);
            Assert.True(fullscreen);

            // A long value does not parse and falls back to the windowed default.
            ResolutionHelper.Set(new Resolution(1920, 1080, "HD 1080p").LongValue, ref width, ref height, ref fullscreen);
            Assert.Equal((1280, 720, false), (width, height, fullscreen));
        }
    }
}
