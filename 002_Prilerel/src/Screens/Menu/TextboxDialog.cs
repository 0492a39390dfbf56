/*
 * Shows a 400 by 200 dialog with a wrapped description, a textbox filled with a default value, and
 * an OK button. Pressing OK hands the textbox's text to the callback, if one was given, and then
 * closes the dialog.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu
{
    public class TextboxDialog : BaseDialog
    {
        private const string _okayText = "OK";

        private Textbox textbox;
        private readonly string displayText;
        private readonly string defaultText;
        private Action<string> onTextEntered;

        public TextboxDialog(string title, string description, string defaultText, Action<string> onTextEntered)
            : base(title)
        {
            // The description is wrapped to 350, which fits inside the 400 width set below.
            displayText = WordWrapper.WrapText(Font, description, 350);
            this.defaultText = defaultText;
            this.onTextEntered = onTextEntered;

            SetWidth(400);
            SetHeight(200);

            YPosition = TitleYPos;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            var yPos = 20 * Scale;

            // Create all of our menu entries.
            textbox = new Textbox(Font, 300) { Value = defaultText };
            textbox.Position = new Vector2(InnerBounds.X + 25 * Scale, InnerBounds.Y + yPos);
            MenuEntries.Add(textbox);

            var button = AddButton(_okayText);
            // The button is placed at fixed scaled coordinates, while the textbox is placed
            // relative to InnerBounds.
            button.Position = new Vector2(536 * Scale, 379 * Scale);

            FocusManager.SetFocus(textbox);
        }

        public override void HandleClick(Button button)
        {
            // Clicks are matched by button text, so any button whose text is OK runs the callback.
            if (button.Text == _okayText)
            {
                if (onTextEntered != null)
                {
                    onTextEntered(textbox.ToString());
                }
                CloseMenu();
            }
        }
    }
}
