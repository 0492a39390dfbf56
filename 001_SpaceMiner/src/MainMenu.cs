/*
 * Main menu dialog: LoadContent registers the button labels, and HandleClick dispatches on the
 * clicked button's text to push sub-screens or show message boxes. Every button except the news
 * one is ignored while no storage device or container is present. Trial mode blocks joining, saved
 * games and promo codes with an OK box. Quitting always goes through a yes/no confirmation whose
 * answer ConfirmQuit handles, whether it starts from the Quit button, a cancel result or the back
 * input.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Hash;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class MainMenu : ButtonDialog
    {
        /// <summary>
        /// The labels double as the switch keys in HandleClick, so changing a label changes which
        /// case it matches.
        /// </summary>
        private const string NEW = "New Game", 
                             SAVED = "Saved Games", 
                             JOIN = "Join Game", 
                             USER = "User Options", 
                             NEWS = "NEWS and PROMO", 
                             QUIT = "Quit";

        PromoCode promoCode;

        private string promoGame;

        private Texture2D texture;

        public MainMenu()
            : base("MAIN MENU")
        {
            YPosition = TitleYPos;
            promoGame = CodeGenerator.GetPromoGame();
        }

        public override void LoadContent()
        {
            // The hint buttons and menu buttons are added first so that they exist when
            // base.LoadContent runs.
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-exit");
            AddButton(NEW);
            AddButton(SAVED);
            AddButton(JOIN);
            AddButton(USER);
            AddButton(NEWS);
            AddButton(QUIT);
            base.LoadContent();

            promoCode = new PromoCode(Font, NetworkManager.GamerTag)
            {
                Position = new Vector2(100, 540),
                ForeColor =  Color.White
            };

            texture = LoadPromoItem();

        }

        private Texture2D LoadPromoItem()
        {
            
            return null;
        }

        public override void HandleClick(Button button)
        {
            // The news entry stays usable without storage; any other button, including a cancel
            // result, returns silently unless CanContinue holds.
            if (button.Text != NEWS)
            {
                if (!CanContinue)
                {
                    return;
                }
            }
            switch (button.Text)
            {
                case NEW:
                    AddScreen(new NewGameMenu());
                    break;
                case SAVED:
                    CheckSetupScreen();
                    break;
                case JOIN:
                    if (GlobalHelpers.IsTrial)
                    {
                        DisplayOk(string.Empty, "Multiplayer is not available in trial mode.", YPosition);
                        break;
                    }
                    AddScreen(new Screens.JoinMenu());
                    break;
                case USER:
                    AddScreen(new UserOptions());
                    break;
                case QUIT:
                // A cancel result arriving as a button is treated the same as Quit.
                case Prilerel.Screens.Menu.MessageBox.CancelButton:
                    Quit();
                    break;
                case NEWS:
                    // TransitionString is handed over as a screen factory rather than called here,
                    // so its trial check happens whenever the dialog invokes it.
                    var newsDialog = new NewsDialog {CodeScreen = TransitionString};
                    AddScreen(newsDialog);
                    break;
            }
        }

        private MenuScreen TransitionString()
        {
            if (GlobalHelpers.IsTrial)
            {
                return Prilerel.Screens.Menu.MessageBox.CreateOk("Promo Codes are not available in trial mode.", TitleYPos);
            }
            return new Screens.PromoScreen();
        }

        private void CheckSetupScreen()
        {
            if (GlobalHelpers.IsTrial)
            {
                DisplayOk(string.Empty, "Saved games are not available in trial mode.", YPosition);
                return;
            }
            // HasItems shows its own error box and returns false on an exception, so in that case
            // the no-saved-worlds box follows it.
            if (HasItems())
            {
                AddScreen(new SavedGamesMenu());
            }
            else
            {
                DisplayOk(string.Empty, "No saved worlds exist.", YPosition);
            }
        }

        private bool HasItems()
        {
            try
            {
                // Any directory name counts as a saved world; an empty list means there are none.
                return StorageContainerIO.GetDirectoryNamesOnStartup().Any();
            }
            catch (Exception)
            {
                DisplayOk(string.Empty, "Error reading from hard drive.", YPosition);
            }
            return false;
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            if (texture != null)
            {
                // The promo image is placed at the origin with its own size, passed through the
                // screen's Scale, and faded with the transition alpha so it appears and leaves
                // with the menu.
                var promoPosition = new Rectangle(0,0, texture.Width, texture.Height).Scale(Scale, true);

                SpriteBatch.Draw(texture, promoPosition, Color.White * TransitionAlpha);
            }
        }

        private void Quit()
        {
            var box = Prilerel.Screens.Menu.MessageBox.Quit(YPosition);
            box.Selected += ConfirmQuit;
            Display(box);
        }

        private void ConfirmQuit(object sender, PlayerIndexEventArgs e)
        {
            // Only the confirmation box raised by Quit is expected here; any other sender is
            // ignored.
            var msgBox = sender as MbMessage;
            if (msgBox == null)
            {
                return;
            }
            if (msgBox.IsYes)
            {
                GameManager.Exit();
            }
            else
            {
                msgBox.Close();
            }
        }

        /// <summary>
        /// Backing out of the main menu asks to quit, without the storage check that HandleClick
        /// applies.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            Quit();
        }

        private bool CanContinue
        {
            get { return StorageContainerIO.DeviceExists && StorageContainerIO.ContainerExists; }
        }
    }
}
