/*
 * Promo code dialog whose mode is fixed at construction from IsXNANetwork. In network mode it
 * lists the codes unlocked in the saved option flags and checks each entered code against the
 * gamer tag, saving flags that change. In the other mode it shows a package message based on the
 * stored player level. Enter Code opens the keyboard, EnterPromo handles the input, and
 * UpdateDialog rebuilds the entries.
 */
using Prilerel;
using System;
using Prilerel.Hash;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.IO;

namespace SpaceMiner.Screens
{
    public class PromoScreen : BaseDialog
    {
        private const string ENTER_CODE = "Enter Code";
        /// <summary>
        /// Read once in the constructor, so the mode cannot change while the dialog is open.
        /// </summary>
        private readonly Boolean isNetwork;

        private Button enterCode;

        public PromoScreen() : base("PROMO CODES")
        {
            SetWidth(400);
            YPosition = TitleYPos;
            isNetwork = GameManager.Game.IsXNANetwork;
        }

        protected override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            UpdateDialog();
        }

        protected override void UpdateDialog()
        {
            // Entries are rebuilt from scratch on every call, so entering a code refreshes the
            // list.
            MenuEntries.Clear();

            if (isNetwork)
            {
                var codes = CodeGenerator.GetUnlockedCodes(OptionsIO.Options.Code);
                foreach (var c in codes)
                {
                    AddButton(c);
                }
            }
            else
            {
                //Xenominer1
                var player = GameManager.GetPlayerInfo();
                // A missing player, or level 0, shows no package text.
                if (player != null && player.PlayerLevel > 0)
                {
                    Add(new Text(Font, WordWrapper.WrapText(Font, GetXM1Promo(player.PlayerLevel),
                        InnerBounds.Width / Scale - 10 * Scale)));
                }
            }
            // Enter Code is added last, but LayoutMenu pins it to the bottom.
            enterCode = AddButton(ENTER_CODE);
            LayoutMenu();
        }

        protected void LayoutMenu()
        {
            if (enterCode == null) return;

            // The Enter Code button sits at a fixed 556 scaled units, and the other entries share
            // the space above it.
            var baseHeight = 556 * Scale;
            enterCode.Position = new Microsoft.Xna.Framework.Vector2(CenterHorizontal(enterCode), baseHeight);

            // Flow down
            var padding = (baseHeight - InnerBounds.Y) / MenuEntries.Count;
            baseHeight = InnerBounds.Y + padding;

            foreach (var entry in MenuEntries)
            {
                if (entry != enterCode)
                {
                    entry.Position = new Microsoft.Xna.Framework.Vector2(CenterHorizontal(entry),
                        baseHeight - entry.Height / 2);
                    baseHeight += (entry.Height + padding);
                }
            }
        }


        public override void HandleClick(Button button)
        {
            // Buttons are told apart by their text: anything other than Enter Code is an unlocked
            // code and shows its description.
            if (button.Text == ENTER_CODE)
            {
                KeyboardHelper.GetKeyboardInput(ScreenManager, ControllingPlayer.Value, "Enter Promo Code", "", "", EnterPromo);
            }
            else
            {
                DisplayMessage(GetPromoDescription(button.Text));
            }
        }

        private void EnterPromo(string code)
        {
            if (isNetwork)
                Network_EnterPromo(code);
            else
                XM_EnterPromo(code);
            // Rebuilds the entries so that a newly unlocked code appears as a button.
            UpdateDialog();
        }

        private void Network_EnterPromo(string code)
        {
            // Multiplayer code
            var newCode = CodeGenerator.CheckCode(NetworkManager.GamerTag, code);
            var response = "Invalid code";
            if (newCode != null)
            {
                response = string.Format("{0} code unlocked\n\n{1}", newCode, GetPromoDescription(newCode));
                var options = OptionsIO.Options;
                // Merges the new code into the stored flags, and saves only when the value
                // changed, so re-entering a known code writes nothing.
                var newCodeInt = CodeGenerator.AdjustCodeFlag(newCode, options.Code);
                if (newCodeInt != options.Code)
                {
                    options.Code = newCodeInt;
                    options.Save();
                }
            }
            DisplayMessage(response);
        }

        private void DisplayMessage(String msg)
        {
            var messageBox = MessageBox.CreateOk(msg, YPosition);
            messageBox.SetWidth(400);
            AddScreen(messageBox, false);
        }

        private String GetPromoDescription(string code)
        {
            // Unknown codes give an empty description.
            var result = string.Empty;
            switch (code)
            {
                case "Xenominer: Swarm":
                    result = "Magma Biome unlocked.";
                    break;
                case "DownGate":
                    result = "Bloodstone, Plasma Cage and Mother of Pearl unlocked.\n\nNew players start with enhanced equipment.";
                    break;
            }

            return result;
        }


        private void XM_EnterPromo(string code)
        {
            var valid = false;
            var level = 0;
            if (!String.IsNullOrEmpty(code))
            {
                try
                {
                    // Builds the path with backslashes, then swaps them for the platform's
                    // directory separator.
                    var filePath = string.Format("{0}\\SavedGames\\Xenominer\\Xenominer\\AllPlayers\\Options.xm",
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal)).Replace('\\', System.IO.Path.DirectorySeparatorChar);

                    using (System.IO.FileStream fileStream = System.IO.File.Open(filePath, System.IO.FileMode.OpenOrCreate))
                    {
                        // Save the file out
                        var uTft8 = new System.Text.UTF7Encoding();
                        var bytes = uTft8.GetBytes(code);
                        fileStream.Write(bytes, 0, bytes.Length);
                        // OpenOrCreate followed by SetLength to the byte count leaves only the
                        // entered code in the file, dropping any longer earlier content.
                        fileStream.SetLength(bytes.Length);
                        fileStream.Dispose();
                        fileStream.Close();
                    }

                    // Now global code check
                    var player = GameManager.GetPlayerInfo();
                    if (player != null)
                    {
                        level = player.PlayerLevel;
                        // Validity comes from the stored player level, 1 through 6, not from the
                        // entered text.
                        valid = level > 0 && level < 7;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                }
            }

            var result = valid ? string.Format("{0} unlocked", GetXM1Promo(level)) : "Invalid Code\nThe code is case sensitive. You must enter it exact.";
            DisplayMessage(result);
        }

        /// <summary>
        /// Maps levels 1 to 6 to package names; any other value gives a no-longer-valid message.
        /// </summary>
        private String GetXM1Promo(int code)
        {
            String desc;
            switch (code)
            {
                case 1:
                    desc = "CALL OF THE WILD PACKAGE";
                    break;
                case 2:
                    desc = "LLUCKY BASTARD PACKAGE";
                    break;
                case 3:
                    desc = "YOU KNOW YOUR WEAPONS PACKAGE";
                    break;
                case 4:
                    desc = "I GOT STRANDED ON A MOON AND ALL I GOT IS THIS COOL TSHIRT";
                    break;
                case 5:
                    desc = "HEY, I JUST CRASHED YOU HERES MY NUMBER";
                    break;
                case 6:
                    desc = "ASL FUN TIME PACKAGE";
                    break;
                default:
                    desc = "Code no longer valid\ncontact support@studio.example";
                    break;
            }
            return desc;
        }

    }
}
