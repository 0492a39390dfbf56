/*
 * Adds a ContentManager extension that loads a Texture2D by prefixing the given asset name with
 * the HUD folder.
 */
namespace SpaceMiner
{
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    public static class ContentExtension
    {
        public static Texture2D Load(this ContentManager manager, string content)
        {
            return manager.Load<Texture2D>(string.Format("HUD\\{0}", content));
        }
    }
}
