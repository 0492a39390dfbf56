/*
 * A test dialog with one text box and an Exit button, both centred horizontally and placed in
 * LoadContent.
 */
using Microsoft.Xna.Framework;
using Prilerel.Audio;
using static Prilerel.GlobalHelpers;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class TextTest : BaseDialog
    {
        private Textbox textbox;

        public TextTest()
            : base("Textbox test")
        {
            this.YPosition = TitleYPos;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Create textbox
            this.textbox = new Textbox(Font, (InnerBounds.Width-20));
            textbox.BackgroundColor = Color.Black;
            textbox.BorderColor = Color.White;
            textbox.Position = new Vector2(CenterHorizontal(textbox), 320);
            MenuEntries.Add(textbox);

            // Back button
            Button exitButton = AddButton("Exit");
            exitButton.Position = new Vector2(CenterHorizontal(exitButton), 350);
        }
    }
}
