using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Prilerel.Screens.Menu;

namespace Prilerel.Screens
{
    public class InfoDialog : FadeDialog
    {
        private readonly string chapter;
        
        public InfoDialog(string text) : base(text)
        {
            SetWidth(500f);
            YPosition = TitleYPos;

            string suffix = GameManager.Game.IsXNANetwork ? "-xbox" : "-pc";
            // "What's New" becomes "WhatsNew-pc" or "WhatsNew-xbox"; the asset names must match
            // this form.
            chapter = text.Replace(" ", string.Empty).Replace("'", string.Empty) + suffix;
        }

        protected override void AddLayoutButtons(ContentManager content)
        {
            AddDisplayButton("B", "b-back");
        }

        protected override void LoadContent(ContentManager content)
        {
            SetLimits();

            List<string> contents = Content.Load<List<string>>(chapter);
            foreach (string str in contents)
            {
                // Lines starting with "Version" are passed with the flag set.
                AddText(str, str.StartsWith("Version"));
            }
        }
    }
}
