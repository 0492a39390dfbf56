using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens
{
    /// <summary>
    /// A representation of an Image on the screen.
    /// </summary>
    public class Image
    {
        Texture2D texture;
        Vector2 position;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        public Image()
        {
        }

        /// <summary>
        /// Scale is read from GlobalHelpers.GameScale at each access, so it cannot be set per
        /// image.
        /// </summary>
        public float Scale { get { return GlobalHelpers.GameScale; } }

        public Texture2D Texture { get { return texture; } set { texture = value; } }

        public Vector2 Position { get { return position; } set { position = value; } }
    }
}
