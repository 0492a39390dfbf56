/*
 * Lets the player pick a screen resolution from ResolutionHelper.SupportedResolutions and writes
 * the choice into the OptionsIO it was given. LoadContent builds one radio button per resolution
 * in a shared ButtonGroup. It adds a non-selectable heading whenever the aspect ratio changes,
 * then adds a Set button pinned to the bottom. LayoutMenu flows the other entries into columns
 * above that button. HandleClick stores the selected resolution and tells the player that saving
 * and a restart are needed.
 */
using System;
using Microsoft.Xna.Framework;
using SpaceMiner.IO;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class ResolutionDialog : ButtonDialog
    {
        private const string NAME_SET = "Set";
        private OptionsIO m_options;
        private ButtonGroup m_buttons = new ButtonGroup();
        private Button m_setButton;

        public ResolutionDialog(OptionsIO options) : base("Screen Resolution")
        {
            YPosition = TitleYPos;
            m_options = options;
            SetWidth(360);
        }

        public override void LoadContent()
        {
            // Fallback selection when no resolution matches the stored option. It picks entry 1,
            // which is the first button when the list opens with a heading.
            int selectIndex = 1;

            string prevRatio = null;
            foreach (Resolution res in ResolutionHelper.SupportedResolutions)
            {
                RadioButton button = new RadioButton(Font, res.LongValue);
                button.Tag = res;
                button.Load(Content);
                button.Group = m_buttons;
                // Headings are added only when the ratio changes and is non-empty, so consecutive
                // resolutions sharing a ratio sit under one heading.
                if (res.AspectRatio != prevRatio && !String.IsNullOrEmpty(res.AspectRatio))
                {
                    MenuEntries.Add(new Text(Font, res.AspectRatio) { CanSelect = false });
                    prevRatio = res.AspectRatio;
                }
                if (m_options.Resolution == res.ShortValue)
                {
                    // Read before the Add, so Count is the index the button is about to take.
                    selectIndex = MenuEntries.Count;
                }
                MenuEntries.Add(button);
            }
            m_buttons.Select(MenuEntries[selectIndex] as RadioButton);

            m_setButton = AddButton(NAME_SET);
            base.LoadContent();
            // Placed after base.LoadContent, centred at the bottom of the inner bounds. LayoutMenu
            // skips this button and keeps its height free.
            m_setButton.Position = new Vector2(CenterHorizontal(m_setButton), InnerBounds.Bottom - m_setButton.Height);
        }

        protected override void LayoutMenu()
        {
            int prevColumn = 0;
            float xPosition = InnerBounds.X;
            float yPosition = InnerBounds.Y;
            float prevMaxWidth = 0;
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntry entry = MenuEntries[i];
                // Set is pinned below the columns by LoadContent.
                if (entry == m_setButton)
                    continue;
                // When an entry would reach into the Set button's row, the loop restarts at the
                // last heading (prevColumn) in a new column, 20 units right of the widest entry so
                // far. This moves a whole group together with its heading. Example: with a heading
                // at index 4 and an overflowing button at 9, i becomes 3, and the loop increment
                // resumes at 4.
                if (yPosition + entry.Height > InnerBounds.Bottom - m_setButton.Height)
                {
                    i = prevColumn - 1;
                    xPosition += prevMaxWidth + 20;
                    yPosition = InnerBounds.Y;
                    prevMaxWidth = 0;
                }
                else
                {
                    float x = xPosition;
                    // Entries without a Tag are headings. They mark where a column restart resumes
                    // and are indented by 50 scaled units.
                    if (entry.Tag == null)
                    {
                        prevColumn = i;
                        x += GameScreen.Scale * 50;
                    }
                    prevMaxWidth = MathHelper.Max(prevMaxWidth, entry.Width);
                    entry.Position = new Vector2(x, yPosition);
                    yPosition += entry.Height;
                }
            }
        }
        /// <summary>
        /// The entries keep the places LayoutMenu gave them; only their state is updated.
        /// </summary>
        protected override void UpdateMenu(GameTime gameTime)
        {
            for (int i = 0; i < MenuEntries.Count; i++)
                MenuEntries[i].Update(this, i == MenuIndex, gameTime);
        }

        public override void HandleClick(Button button)
        {
            if (button.Text == NAME_SET)
            {
                bool requiresRestart = false;
                SelectionItem selected = m_buttons.SelectedItem;
                if (selected != null)
                {
                    Resolution res = selected.Tag as Resolution;
                    if (res != null)
                    {
                        m_options.Resolution = res.ShortValue;
                    }
                    // Compared by reference with Resolution.FullScreen. Only that choice adds the
                    // fullscreen note to the message.
                    requiresRestart = res == Resolution.FullScreen;
                }
                string message = "You must save options for these changes to take effect." +
                    "\n\nVideo changes require a game restart.";
                if (requiresRestart)
                {
                    message += "\n\nIf there are any issues with fullscreen, delete the options.xml file.";
                }
                MessageBox mb = MessageBox.CreateOk(message, TitleYPos);
                mb.SetWidth(500);
                AddScreen(mb, true);
            }
        }
    }
}
