/*
 * Builds an options dialog with two columns of checkboxes, a resolution button, two sliders and a
 * save button, each seeded from the shared OptionsIO instance. Saving reads every control back by
 * its label text, writes the values into OptionsIO, pushes the audio flags into AudioManager,
 * applies the options to the running GameWorld when one exists, and then persists them. A
 * networked host also broadcasts the peaceful-mode setting. The labels double as lookup keys, so
 * LoadContent must create the controls before UpdateValues can find them. The entry point simply
 * hands the game type to GameManager.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using SpaceMiner.IO;
using SpaceMiner.Screens;

using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class UserOptions : BaseDialog
    {
        /// <summary>
        /// These labels are both the text shown on screen and the keys that GetBoolFromText and
        /// GetFloatFromText match against MenuEntries, so changing one string changes both.
        /// </summary>
        private const string INVERT_Y = "Invert Y";
        private const string SHOW_TUTORIALS = "Show Tutorials";
        private const string MUSIC = "Music";
        private const string EFFECTS = "Effects";
        private const string SAVE = "Save";
        private const string SENSITIVITY_TEXT = "Sensitivity";
        private const string BRIGHTNESS_TEXT = "Brightness";
        private const string USE_AVATARS = "Use Avatars";
        private const string PEACEFUL_MODE = "Peaceful Mode";
        private const string SIMPLIFY_MAP = "Simplify Map";
        /// <summary>
        /// Unscaled gap between stacked checkboxes and between wrapped columns, unlike the other
        /// offsets here, which are multiplied by GameScreen.Scale.
        /// </summary>
        private const int SPACING = 4;

        private const string GAME_SAVED = "Game settings saved";
        private const string GAME_SAVE_FAILED = "Failed to save game settings";

        /// <summary>
        /// Null until LoadContent runs; HandleClick recognises it by reference and
        /// UpdateResolutionText relabels it.
        /// </summary>
        private Button m_resolutionButton;
        private readonly OptionsIO m_optionsIO;

        public UserOptions()
            : base("USER OPTIONS")
        {
            SetWidth(450F);
            SetHeight(420F);
            m_optionsIO = OptionsIO.Options;

            // Uses the title position when no game world exists; otherwise -1 is kept, and the
            // save confirmation box is given the same value.
            YPosition = GameWorld.GAMEWORLD == null ? TitleYPos : -1;
        }

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");
            base.LoadContent();

            // deltaX and deltaY act as the cursor for the next checkbox, and maxWidth is the
            // widest checkbox in the current column; AddCheckbox advances all three by ref.
            float deltaX = InnerBounds.X, deltaY = InnerBounds.Y, maxWidth = 0.0f;
            // While this is false, no Use Avatars checkbox is created, so avatarBox stays null and
            // buttonHeightAdd starts at zero.
            bool showAvatarOptions = false;

            Checkbox invertBox = AddCheckbox(INVERT_Y, ref deltaX, ref deltaY, ref maxWidth, m_optionsIO.InvertY);
            Checkbox tutorialBox = AddCheckbox(SHOW_TUTORIALS, ref deltaX, ref deltaY, ref maxWidth, m_optionsIO.ShowTutorials);
            Checkbox peacefulBox = AddCheckbox(PEACEFUL_MODE, ref deltaX, ref deltaY, ref maxWidth, m_optionsIO.PeacefulMode);

            // Peaceful mode can be edited outside network games or by the host, and is greyed out
            // for clients; this pairs with the host-only broadcast in UpdateValues.
            if (Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && !Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                peacefulBox.IsEnabled = false;
            }
            else
            {
                peacefulBox.IsEnabled = true;
            }

            Checkbox avatarBox = showAvatarOptions ? AddCheckbox(USE_AVATARS, ref deltaX, ref deltaY, ref maxWidth, m_optionsIO.UseAvatars) : null;
            float buttonHeightAdd = showAvatarOptions ? avatarBox.Height : 0.0F;

            // Created with empty text, which UpdateResolutionText fills at once and again on every
            // dialog update.
            m_resolutionButton = AddButton(new Button(Font, string.Empty));
            m_resolutionButton.Position = new Vector2(CenterHorizontal(m_resolutionButton), deltaY);

            UpdateResolutionText();

            // buttonHeightAdd totals the space the left column uses below its checkboxes, so the
            // right column can be pushed past it before the sliders.
            buttonHeightAdd += m_resolutionButton.Height;

            //Right Side
            deltaX += maxWidth + (10F * GameScreen.Scale);
            // The right column restarts at the top, with deltaX moved past the widest left
            // checkbox plus a scaled 10-unit gap.
            deltaY = InnerBounds.Y;
            maxWidth = 0.0F;

            Checkbox musicBox = AddCheckbox(MUSIC, ref deltaX, ref deltaY, ref maxWidth, m_optionsIO.PlayMusic);
            Checkbox effectsBox = AddCheckbox(EFFECTS, ref deltaX, ref deltaY, ref maxWidth, m_optionsIO.PlaySounds);
            Checkbox simplifyMapBox = AddCheckbox(SIMPLIFY_MAP, ref deltaX, ref deltaY, ref maxWidth, m_optionsIO.SimplifyMap);

            // This keeps the sliders below both columns: with checkbox height h, both columns end
            // at Y + 3(h + 4), and adding the resolution button's height matches the left side.
            deltaY += buttonHeightAdd;

            //Fairly hacky way to make the checboxes link but can't think of a better way
            MenuEntry.Link(true, new MenuEntry[] { invertBox, musicBox });
            MenuEntry.Link(true, new MenuEntry[] { tutorialBox, effectsBox });
            MenuEntry.Link(true, new MenuEntry[] { peacefulBox, simplifyMapBox });

            // At scale 1 this is the inner width minus 20 (SPACING plus 16).
            float sliderWidth = InnerBounds.Width - (SPACING + 16F) * GameScreen.Scale;
            deltaY += 4F * GameScreen.Scale;
            AddSlider(SENSITIVITY_TEXT, sliderWidth, m_optionsIO.Sensitivity, ref deltaY);
            deltaY += 10F * GameScreen.Scale;
            AddSlider(BRIGHTNESS_TEXT, sliderWidth, m_optionsIO.Brightness, ref deltaY);

            //Add the bottom buttons
            var saveButton = AddButton(SAVE);

            // Anchors the save button to the bottom of the inner area with a scaled 9-unit margin,
            // wherever the sliders ended; the int cast truncates to a whole pixel.
            deltaY = (int)(InnerBounds.Bottom - saveButton.Height - (9F * GameScreen.Scale));
            saveButton.Position = new Vector2(CenterHorizontal(saveButton), deltaY);


        }

        /// <summary>
        /// ResolutionHelper decodes the stored Resolution into width, height and a full-screen
        /// flag, and the label becomes either "Full Screen" or text such as "1280 x 720".
        /// </summary>
        private void UpdateResolutionText()
        {
            // Returns quietly while the button has not been created yet.
            if (m_resolutionButton == null)
                return;

            int height = 0, width = 0;
            bool fullScreen = false;

            Prilerel.ResolutionHelper.Set(m_optionsIO.Resolution, ref width, ref height, ref fullScreen);

            if (fullScreen)
                m_resolutionButton.Text = "Full Screen";
            else
                m_resolutionButton.Text = string.Format("{0} x {1}", width, height);
        }

        /// <summary>
        /// Refreshing on every update lets a choice made in ResolutionDialog show here without
        /// reopening this dialog.
        /// </summary>
        protected override void UpdateDialog()
        {
            UpdateResolutionText();
        }

        /// <summary>
        /// Places a checkbox at the cursor and registers it, then moves deltaY down by its height
        /// plus SPACING; once deltaY reaches InnerBounds.Bottom, Y resets to the top and X shifts
        /// by the widest box plus SPACING to start a new column.
        /// </summary>
        private Checkbox AddCheckbox(string text, ref float deltaX, ref float deltaY, ref float maxWidth, bool selected)
        {
            Checkbox option = new Checkbox(Font, text);
            option.Selected = selected;
            option.Position = new Vector2(deltaX, deltaY);
            option.Load(base.Content);
            MenuEntries.Add(option);

            maxWidth = Math.Max(maxWidth, option.Width);
            deltaY += option.Height + SPACING;

            //It's too far down wrap text and do a next line
            if (deltaY >= InnerBounds.Bottom)
            {
                //Reset Y
                deltaY = InnerBounds.Y;

                deltaX += maxWidth + SPACING;
                maxWidth = 0;
            }

            return option;
        }

        /// <summary>
        /// The slider spans 0 to 100 and is centred at deltaY, with arrow buttons that call
        /// SlideLeft and SlideRight; deltaY advances only by the slider's height.
        /// </summary>
        private void AddSlider(string text, float maxWidth, int currentValue, ref float deltaY)
        {
            Slider slider = new Slider(Font, text, 0, 100);
            slider.MaxWidth = maxWidth;
            slider.Value = currentValue;

            slider.Position = new Vector2(CenterHorizontal(slider), deltaY);

            MouseButton decrement = MouseButton.LoadButton(this, base.Content, "MenuTextures", "arrow-left");
            decrement.Selected = delegate() { slider.SlideLeft(); };
            // The resulting position is (x - width * scale, y + 10 * scale): the decrement arrow
            // sits its own scaled width to the left and slightly lower.
            decrement.Position = slider.Position - new Vector2(decrement.Width, -10F) * GameScreen.Scale;

            MouseButton increment = MouseButton.LoadButton(this, base.Content, "MenuTextures", "arrow-right");
            increment.Selected = delegate() { slider.SlideRight(); };
            // The increment arrow sits at the slider's unscaled maxWidth to the right, at the same
            // scaled drop.
            increment.Position = slider.Position + new Vector2(maxWidth, 10F * GameScreen.Scale);

            deltaY += slider.Height;
            MenuEntries.Add(slider);
        }

        public override void HandleClick(Prilerel.Screens.Menu.Button button)
        {
            // Save is matched by its text, while the resolution button is matched by reference
            // because its text changes.
            if (button.Text == SAVE)
            {
                SaveAndReset();
            }
            else if (button == m_resolutionButton)
            {
                // The resolution dialog receives the same OptionsIO, so its change shows here
                // through UpdateResolutionText.
                AddScreen(new ResolutionDialog(m_optionsIO), false);
            }
        }

        private void SaveAndReset()
        {
            // Runs first so that AudioManager, the game world and the saved file all receive the
            // values just read from the controls.
            UpdateValues();

            //Reset the audio on the fly
            AudioManager.DefaultPlaySound = m_optionsIO.PlaySounds;
            // Both the default and the current audio flags are set, so the change takes effect
            // immediately.
            AudioManager.DefaultPlayMusic = m_optionsIO.PlayMusic;
            AudioManager.PlayMusic = m_optionsIO.PlayMusic;
            AudioManager.PlaySounds = m_optionsIO.PlaySounds;

            GameWorld gameWorld = GameWorld.GAMEWORLD;

            if (gameWorld != null)
                gameWorld.SetOptions(m_optionsIO);

            // The message reports success or failure, and the dialog closes either way.
            string confirmation = m_optionsIO.Save() ? GAME_SAVED : GAME_SAVE_FAILED;

            Display(MessageBox.CreateOk(confirmation, YPosition));
            ExitScreen();
        }

        private void UpdateValues()
        {
            m_optionsIO.InvertY = GetBoolFromText(INVERT_Y);
            m_optionsIO.ShowTutorials = GetBoolFromText(SHOW_TUTORIALS);
            m_optionsIO.PlayMusic = GetBoolFromText(MUSIC);
            m_optionsIO.PlaySounds = GetBoolFromText(EFFECTS);

            // Slider values are floats from 0 to 100; the cast truncates any fraction.
            m_optionsIO.Brightness = (int)GetFloatFromText(BRIGHTNESS_TEXT);
            m_optionsIO.Sensitivity = (int)GetFloatFromText(SENSITIVITY_TEXT);

            m_optionsIO.UseAvatars = GetBoolFromText(USE_AVATARS);
            m_optionsIO.PeacefulMode = GetBoolFromText(PEACEFUL_MODE);
            m_optionsIO.SimplifyMap = GetBoolFromText(SIMPLIFY_MAP);

            // Only the host of a network game broadcasts the peaceful setting, sent as coming from
            // the host.
            if (Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                Prilerel.Network.NetworkMessage message = SpaceMiner.Networking.NetMessages.UpdateGameSettings.PackMessage(m_optionsIO.PeacefulMode);
                message.Gamer_From = Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.Host;
                message.Broadcast = true;

                Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.SendMessageR(message);
            }
        }

        private bool GetBoolFromText(string text)
        {
            // Takes the first entry with a matching label; if none exists or it is not a checkbox,
            // the result is false, which is also what an absent Use Avatars box yields.
            Checkbox check = MenuEntries.FirstOrDefault(menuEntry => menuEntry.Text == text) as Checkbox;

            return check != null && check.Selected;
        }

        private float GetFloatFromText(string text)
        {
            Slider check = MenuEntries.FirstOrDefault(menuEntry => menuEntry.Text == text) as Slider;

            // A missing slider yields 0.
            if (check == null)
                return 0;

            return check.Value;
        }
    }

    /// <summary>
    /// The start: hands the game to the engine, which runs it and reports what it throws.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Marks the main thread as a single-threaded COM apartment, as Windows UI and COM
        /// components expect.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            GameManager.Run<XenominerGame>();
        }
    }
}
