/*
 * Dialog shown before a world is hosted: the player can pick a privacy level through PrivacyMenu
 * and presses Launch to start a network game. LoadContent builds the privacy button when the
 * handler supports it and places Launch at the bottom centre. HandleClick routes by label. It
 * either opens PrivacyMenu, whose choice comes back through updatePrivacySettings, or it gives the
 * world an id, saves it, and launches with the privacy text mapped to a Privacy value.
 */
using Microsoft.Xna.Framework;
using Prilerel.Network;
using static Prilerel.Network.PrilerelNetworkHandler;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.IO;
using SpaceMiner.GameObjects;


namespace SpaceMiner.Screens
{
    public class MultiplayerMenu : ButtonDialog
    {
        /// <summary>
        /// Display labels of the privacy choices; privacyValueToInt maps them to Privacy values, so
        /// they have to match the button texts in PrivacyMenu.
        /// </summary>
        public const string Public = "Public";
        public const string FriendsOnly = "Friends Only";
        public const string InviteOnly = "Invite Only";

        private const string LAUNCH = "Launch";
        private const string PRIVACY = "PRIVACY";

        private MultiTextButton _privacy;
        private readonly GameWorld _world;
        private float _padding;

        public MultiplayerMenu(GameWorld world)
            : base("MULTIPLAYER")
        {
            this.YPosition = -1;
            this.DefaultSelection = LAUNCH;
            this._world = world;
        }

        #region Load Content

        public override void LoadContent()
        {
            this.AddDisplayButton("A", "a-select");
            this.AddDisplayButton("B", "b-back");

            if (NetworkHandler.SupportsPrivacySettings)
            {
                this._privacy = new MultiTextButton(PRIVACY, Public);
                this.AddButton(this._privacy);
            }
            else
            {
                // Without a privacy option, the dialog is shortened to 200.
                this.SetHeight(200f);
            }

            var btn = this.AddButton("Launch");

            base.LoadContent();

            // The padding is the side gap left by centring the button and is reused as its bottom
            // gap. Example: an inner width of 400 and a button width of 200 give 100, so the
            // button sits 100 in from the left and 100 above the bottom.
            this._padding = (this.InnerBounds.Width - btn.Width) / 2f;
            btn.Position = new Vector2(InnerBounds.X + this._padding, InnerBounds.Bottom - (this._padding) - btn.Height);
            // ButtonDialog places its entries from ButtonPosition on every update.
            this.ButtonPosition = btn.Position;
        }

        #endregion

        private void setupWorldForHosting()
        {
            // A world that already has an id is launched as it is; only a new world gets an id and
            // is saved first.
            if (this._world.GameId != 0) return;

            this._world.GameId = GameIO.GetId();

            WorldIO worldIO = new WorldIO(true);
            worldIO.Save(this._world.WorldName);
        }
        
        public override void HandleClick(Button button)
        {
            // Clicks without a controlling player are ignored.
            if (! this.ControllingPlayer.HasValue) return;
            
            PlayerIndex playerIndex = this.ControllingPlayer.Value;

            string buttonText = button.Text;

            // check for multiTextButton
            MultiTextButton mtb = button as MultiTextButton;
            // A MultiTextButton's Text shows its current value, such as "Public", so dispatch uses
            // its Title instead.
            if (mtb != null)
            {
                buttonText = mtb.Title;
            }

            switch (buttonText)
            {
                case PRIVACY:
                    // The current value becomes the dialog's default selection, and the choice
                    // returns through updatePrivacySettings.
                    PrivacyMenu menu = new PrivacyMenu(this._privacy.Text);
                    menu.OnClose = this.updatePrivacySettings;
                    this.AddScreen(menu, false);
                    break;
                
                case LAUNCH:
                    // Runs before the options are built, so the world has its id and its saved
                    // file when the game launches.
                    this.setupWorldForHosting();
                    
                    NetworkGameOptions launchOptions = new NetworkGameOptions
                    {
                        Host = Player.PlayerOne,
                        WorldName = GameWorld.GAMEWORLD.WorldName,
                        PrivacySettings = this.privacyValueToInt(),
                        Difficulty = PlayerOptions.GetDifficulty()
                    };
                    
                    NetworkHandler.LaunchGame(launchOptions);
                    this.ExitScreen();
                    break;
            }
        }

        private int privacyValueToInt()
        {
            // Without a privacy button the game is open; "Public" and any unrecognised text also
            // map to Open.
            if (this._privacy == null) return (int)Privacy.Open;

            switch (this._privacy.Text)
            {
                case FriendsOnly:
                    return (int)Privacy.Friend;
                case InviteOnly:
                    return (int)Privacy.Private;
            }

            return (int)Privacy.Open;
        }

        #region Update

        protected override void LayoutMenu()
        {
            if (this._privacy != null)
            {
                // Centred horizontally, 50 below the top of the inner bounds; it is recomputed
                // because the button's width follows its text.
                this._privacy.Position = new Vector2(InnerBounds.X + ((InnerBounds.Width - this._privacy.Width) / 2f), InnerBounds.Y + 50);
            }
        }

        private void updatePrivacySettings(string value)
        {
            // Shows the new label and re-centres the button for its new width.
            this._privacy.Text = value;

            LayoutMenu();
        }

        #endregion
    }
}
