/*
 * Pause dialog whose button list depends on trial mode and on whether the world is local.
 * HandleClick routes each button by its label text, either to another screen or to a confirmation
 * box. The respawn and quit boxes do their work in Selected handlers. Trial mode gets an extra Buy
 * Now button and a taller dialog, and Save and Quit appears only for a local world outside trial.
 * Quit confirmation ends the world, then saves when the world is local, through HostSaveScreen if
 * this machine hosts and LoadingScreen.SaveGame otherwise.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;
using SpaceMiner.Screens;
using SpaceMiner.Screens.Networking;

namespace SpaceMiner
{
    /// <summary>
    /// The pause menu has a vast variaty of options, including
    /// saving, buying, respawning, aswell as not forgetting
    /// stats.
    /// </summary>
    public class PauseMenu : ButtonDialog
    {
        /// <summary>
        /// Read once at construction, this flag decides both which quit button appears and whether
        /// quitting saves.
        /// </summary>
        private readonly bool _singlePlayer;

        public PauseMenu()
            : base(PrilerelNetworkHandler.NetworkHandler.IsNetworkGame ? "OPTIONS" : "GAME PAUSED")
        {
            _singlePlayer = GameWorld.GAMEWORLD.IsLocal;
            // Trial there is more options
            if (GlobalHelpers.IsTrial)
                SetHeight(450f);

            // This value is passed as the position of every message box the menu opens.
            YPosition = -1;
        }

	    /// <summary>
	    /// These labels are also the switch keys in HandleClick, so a button whose Text changes no
	    /// longer matches any case.
	    /// </summary>
	    const string k_BuyNow = "Buy Now";
        const string k_Stats = "Stats";
        const string k_Awards = "Awards";
        const string k_AskDaisy = "Ask Daisy";
        const string k_Controls = "Controls";
        const string k_UserOptions = "User Options";
        const string k_Multiplayer = "Multiplayer BETA";
        const string k_Respawn = "Respawn";
        const string k_SaveQuit = "Save and Quit";
        const string k_Quit = "Quit";

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");

            // The trial flag is captured once here, so the Buy Now button and the save button
            // always agree within one load.
            bool trial;
            if (trial = GlobalHelpers.IsTrial)
                AddButton(k_BuyNow);

            AddButton(k_Stats);
            AddButton(k_Awards);
            AddButton(k_AskDaisy);
            AddButton(k_Controls);
            AddButton(k_UserOptions);
            AddButton(k_Multiplayer);
            AddButton(k_Respawn);

            // Only single player outside the trial can save
            if (_singlePlayer && !trial)
                AddButton(k_SaveQuit);
            else AddButton(k_Quit);

            base.LoadContent();
        }

        public override void HandleClick(Button button)
        {
            // Without a controlling player there is no PlayerIndex for the marketplace, so every
            // click is ignored.
            var controller = ControllingPlayer;
            if (!controller.HasValue)
                return;

            PlayerIndex index = ControllingPlayer.Value;

            switch (button.Text)
            {
                case k_BuyNow:
                    {
                        try
                        {
                            Guide.ShowMarketplace(index);
                            // IsTrial is checked again after the marketplace returns. If the game
                            // is now bought, the label becomes "Thank you!", and later clicks on
                            // it match no case and do nothing.
                            if (!GlobalHelpers.IsTrial)
                                button.Text = "Thank you!";
                        }
                        catch (GamerPrivilegeException)
                        {
                            DisplayCantMarketPlace("A signed in gamer profile is required to perform this operation. A LIVE profile may also be required.");
                        }
                        catch (Exception)
                        {
                            DisplayCantMarketPlace("A signed in gamer profile is required to perform this operation. A LIVE profile may also be required.");
                        }
                    }
                    break;
                case k_Stats:
                    AddScreen(new StatsScreen(), false);
                    break;
                case k_AskDaisy:
                    AddScreen(new AskDaisyScreenStart(), false);
                    break;
                case k_Awards:
                    AddScreen(new AwardsScreen(), false);
                    break;
                case k_Controls:
                    AddScreen(new ControlChangeDialog(), false);
                    break;
                case k_UserOptions:
                    AddScreen(new UserOptions(), false);
                    break;
                case k_Multiplayer:
                    // Trial mode shows a notice instead of opening the host menu.
                    if (GlobalHelpers.IsTrial)
                        Display(MessageBox.CreateOk("Multiplayer is not avaliable in trial mode."));
                    else HostMenu.ShowHostMenu(GameWorld.GAMEWORLD);
                    break;
                case k_Respawn:
                    RespawnClicked();
                    break;
                case k_SaveQuit:
                    // Save and Quit opens the same quit box as Quit, but only when a storage
                    // device exists. Saving itself happens in QuitMessageBoxSelected.
                    if (StorageContainerIO.DeviceExists)
                            QuitClicked();
                    else ContainerError();
                    break;
                case k_Quit:
                    QuitClicked();
                    break;
            }
        }

        private void RespawnClicked()
        {
            // The confirmation defaults to No, and the respawn only happens in
            // RespawnMessageBoxSelected.
            var messageBox = MessageBox.Create("RESPAWN", "Your personal storage will be emptied.\nAre you sure?", MessageType.YesNo, YPosition);
            messageBox.Selected += RespawnMessageBoxSelected;
            messageBox.DefaultSelection = "No";
            Display(messageBox);
        }

        private void DisplayCantMarketPlace(string message)
        {
            // A null or empty message falls back to a generic marketplace error.
            if (string.IsNullOrEmpty(message))
                message = "There was an error connecting to the market place.";

            var messageBox = MessageBox.Create("ERROR", message, MessageType.OK, YPosition);
            Display(messageBox);
        }

        private void RespawnMessageBoxSelected(object sender, PlayerIndexEventArgs e)
        {
            // If the sender is not an MbMessage, the handler returns without closing anything. On
            // Yes it respawns player one and closes the pause menu, and on either answer it closes
            // the box.
            var message = sender as MbMessage;
            if (message == null)
                return;

            if (message.IsYes)
            {
                Player.PlayerOne.Respawn();
                ExitScreen();
            }
            message.Close();
        }

        private void QuitClicked()
        {
            MessageBox messageBox = MessageBox.Quit(YPosition);
            messageBox.Selected += QuitMessageBoxSelected;
            Display(messageBox);
        }

        private void ContainerError()
        {
            DisplayOk("Storage Error", "Memory Unit or Storage Device missing: Please reconnect.", YPosition);
        }

        private void QuitMessageBoxSelected(object sender, PlayerIndexEventArgs e)
        {
            var message = sender as MbMessage;
            if (message == null)
                return;

            if (message.IsYes)
            {
                // The world is quit before any save starts. A host also stops new joins before
                // HostSaveScreen takes over.
                GameWorld.GAMEWORLD.Quit();

                // Only saves for single player games
                if (_singlePlayer)
                {
                    if (PrilerelNetworkHandler.NetworkHandler.IsHost)
                    {
                        PrilerelNetworkHandler.NetworkHandler.StopJoins();
                        AddScreen(new HostSaveScreen(), true);
                    }
                    else LoadingScreen.SaveGame(ScreenManager);
                }
            }
            message.Close();
        }
    }
}
