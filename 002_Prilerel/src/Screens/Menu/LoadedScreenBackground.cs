using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Prilerel.Screens.Menu
{
    public class LoadedScreenBackground : BaseBackground
    {
        private readonly string filename;

        public LoadedScreenBackground(string filename)
            : base(null)
        {
            this.filename = filename;
        }

        public override void LoadContent(ContentManager content)
        {
            Backplate = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(filename);
            // A nine-slice layout with only the centre cell set, so the whole image is one
            // stretched tile.
            Rectangle[] rectArray = new Rectangle[9];
            rectArray[0] = Rectangle.Empty;
            rectArray[1] = Rectangle.Empty;
            rectArray[2] = Rectangle.Empty;
            rectArray[3] = Rectangle.Empty;
            rectArray[4] = new Rectangle(0, 0, Backplate.Width, Backplate.Height);
            rectArray[5] = Rectangle.Empty;
            rectArray[6] = Rectangle.Empty;
            rectArray[7] = Rectangle.Empty;
            rectArray[8] = Rectangle.Empty;

            SetSourceBounds(rectArray);
        }

        public override BaseBackground Clone()
        {
            return new LoadedScreenBackground(filename);
        }
    }
}
