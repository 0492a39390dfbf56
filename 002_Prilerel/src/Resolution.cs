namespace Prilerel
{
    public class Resolution
    {
        /// <summary>
        /// Sentinel entry with no size; it is matched by its "Full Screen" text rather than by
        /// Width or Height.
        /// </summary>
        public static readonly Resolution FullScreen = new Resolution();

        public int Width { get; private set; }
        public int Height { get; private set; }
        public string AspectRatio { get; private set; }
        public string Acronym { get; private set; }
        public string LongValue { get; private set; }
        public string ShortValue { get; private set; }

        public Resolution(int width, int height)
            : this(width, height, null)
        {
        }
        
        public Resolution(int width, int height, string acronym)
        {
            Width = width;
            Height = height;
            Acronym = acronym;

            AspectRatio = GetRatio(width, height);
            LongValue = ShortValue = string.Format("{0} x {1}", Width, Height);
            if (!string.IsNullOrEmpty(acronym))
            {
                LongValue = string.Format("{0} - {1}", ShortValue, Acronym);
            }
        }

        private Resolution()
        {
            LongValue = ShortValue = "Full Screen";
            AspectRatio = string.Empty;
        }

        private string GetRatio(int width, int height)
        {
            string ratio = "Unknown";

            // Integer division rounds the width down first, e.g. 1280/16*9 = 720 gives 16:9, while
            // 1024/4*3 = 768 gives 4:3.
            if ( (width/16 * 9) == height) 
                ratio = "16:9";
            else if ((width/16 * 10) == height)
                ratio = "16:10";
            else if ((width/5 * 4) == height)
                ratio = "5:4";
            else if ((width/4 * 3) == height)
                ratio = "4:3";

            // 1366/16*9 = 765, not 768, so this common panel size is forced to 16:9.
            if (width == 1366 && height == 768)
                ratio = "16:9";

             return ratio;
        }
    }
}
