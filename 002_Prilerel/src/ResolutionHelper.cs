using System;
using System.Collections.Generic;

namespace Prilerel
{
    public static class ResolutionHelper
    {
        public static int DefaultWidth { get; set; }
        public static int DefaultHeight { get; set; }
        public static List<Resolution> SupportedResolutions { get; set; }

        static ResolutionHelper()
        {
            DefaultWidth = 1280;
            DefaultHeight = 720;

            SupportedResolutions = new List<Resolution>
                                       {
                                           Resolution.FullScreen,
                                           new Resolution(3840, 2160, "HD 2160p (4K)"),
                                           new Resolution(1920, 1080, "HD 1080p"),
                                           new Resolution(1600, 900),
                                           new Resolution(1366, 768),
                                           new Resolution(1280, 800),
                                           new Resolution(1280, 720, "HD 720p"),
                                           new Resolution(1024, 768)
                                       };
        }

        /// <summary>
        /// Parses a ShortValue such as "1280 x 720"; int.TryParse allows the spaces around each
        /// number. Anything unparsable leaves the 1280x720 windowed default.
        /// </summary>
        public static void Set(string resolution, ref int width, ref int height, ref bool fullscreen)
        {
            width = DefaultWidth;
            height = DefaultHeight;
            fullscreen = false;

            if (resolution.Equals("Full Screen", StringComparison.InvariantCultureIgnoreCase))
            {
                fullscreen = true;
                return;
            }

            // A LongValue such as "1920 x 1080 - HD 1080p" fails to parse because its second part
            // is not a number, so it falls back to the default.
            string[] size = resolution.Split('x');
            int newWidth;
            int newHeight;
            if (size.Length == 2 && int.TryParse(size[0], out newWidth) && int.TryParse(size[1], out newHeight))
            {
                width = newWidth;
                height = newHeight;
            }
        }
    }
}
