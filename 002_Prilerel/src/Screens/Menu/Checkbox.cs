/*
 * A SelectionItem whose default sprite is the dialog checkbox texture.
 */
namespace Prilerel.Screens.Menu
{
    using Microsoft.Xna.Framework.Graphics;

    public class Checkbox : SelectionItem
    {
        public Checkbox(SpriteFont font, string text) : base(font, text, @"MenuTextures\Dialog\Checkbox")
        {
        }
    }
}
