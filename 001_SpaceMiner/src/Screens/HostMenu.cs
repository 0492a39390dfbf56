/*
 * Session menu that lists the other gamers in a running network game, with host-only actions to
 * kick, ban, unban, toggle observer mode and end the session. loadGamers rebuilds the menu rows
 * from getGamers and, for the host, adds the saved ban list. Menu positions line up with _gamers,
 * so getGamerAtIndex maps the selection back to a gamer. Kick, ban and unban set _fullRefresh, and
 * the next UpdateMenu rebuilds the rows. Observer changes set _isDirty, and the observer settings
 * are saved once, when the screen exits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel.GameObjects;
using static Prilerel.Network.PrilerelNetworkHandler;
using Prilerel.Network;
using Prilerel.Network.XNA;
using Prilerel.Network.IO;
using Prilerel.Network.NetworkMessages;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using MessageBox = Prilerel.Screens.Menu.MessageBox;
using Prilerel.Helpers;


namespace SpaceMiner.Screens
{
    public class HostMenu : NetworkMenu
    {
        #region Constants

        private const string BAN_LIST = "BANNED CREW";

        #endregion
        #region Static Constants

        private const string GO_PRIVATE = "Go Private";

        #endregion

        #region Fields

        GameWorld _world = null;
        List<GamerInfo> _gamers = null;
        /// <summary>
        /// Set by kick, ban and unban and consumed by UpdateMenu, which rebuilds the rows on the
        /// next update rather than inside the action.
        /// </summary>
        bool _fullRefresh = false;
        
        Image _available;

        /// <summary>
        /// Captured once in the constructor; a change of host is not picked up while this screen is
        /// open.
        /// </summary>
        readonly bool _isHost;
        /// <summary>
        /// Becomes true once any observer update reports a change; ExitScreen saves only in that
        /// case.
        /// </summary>
        bool _isDirty;

        #endregion

        #region Initialization & Loading

        /// <summary>
        /// Outside a network game, this opens the MultiplayerMenu for starting to host instead of
        /// the session list.
        /// </summary>
        public static void ShowHostMenu(GameWorld world)
        {
            if (!NetworkHandler.IsNetworkGame)
            {
                MultiplayerMenu mp = new MultiplayerMenu(world);
                
                GameWorld.AddScreen(mp);
            }
            else
            {
                GameWorld.AddScreen(new HostMenu(world));
            }
        }

        public HostMenu(GameWorld world)
        {
            this._isHost = NetworkHandler.IsHost;
            this._world = world;
            // The rows are built in the constructor, before LoadContent runs.
            this.loadGamers();
        }

        public override void LoadContent()
        {
            // Guests get only the exit button; the observer, ban and kick hints are host-only.
            if (this._isHost)
            {
                this.AddDisplayButton("A", "a-observer");
            }

            this.AddDisplayButton("B", "b-exit");

            if (this._isHost)
            {
                this.AddDisplayButton("X", "x-ban");
                this.AddDisplayButton("Y", "y-kick");
            }

            base.LoadContent();

            // ScrollBounds is assigned by NetworkMenu.LoadContent, so it is read only after
            // base.LoadContent. The label's bottom edge sits on bounds.Y, directly above the
            // scroll area.
            Texture2D observer = base.Content.Load<Texture2D>("MenuTextures\\Networking\\available-crew");

            Rectangle bounds = this.ScrollBounds.Value;

            int y = bounds.Y - observer.Height;

            this._available = new Image { Texture = observer, Position = new Vector2(bounds.Left, y) };

            if (this._isHost)
            {
                // The host's way to end the session; HandleClick does it.
                Button goPrivate = new Button(this.Font, GO_PRIVATE);
                // Right-aligned to the inner bounds, then shifted 40 left and 157 down in unscaled
                // units, multiplied by GameScreen.Scale.
                goPrivate.Position = new Vector2(this.InnerBounds.Right - goPrivate.Width, 0) + new Vector2(-40f, 157) * GameScreen.Scale;
                goPrivate.OnSelected += (sender, e) => this.HandleClick(goPrivate);
                this.AddMouseEntry(goPrivate);
            }
        }

        #endregion
        
        #region Redraw

        void loadGamers()
        {
            this._gamers = this.getGamers();

            this.MenuEntries.Clear();

            // Row i of the menu is _gamers[i]; the placeholder without a gamer becomes plain text.
            foreach (GamerInfo info in this._gamers)
            {
                if (info.Gamer == null)
                {
                    this.MenuEntries.Add(new Text(this.Font, info.Name.GetCleanString(this.Font)));
                }
                else
                {
                    this.MenuEntries.Add(new HostEntry(this.Font, info));
                }
            }

            // Banned names follow the gamers after a non-selectable heading, so their row indices
            // are at or past _gamers.Count.
            if (this._isHost)
            {
                var bannedPlayers = HostIO.GetBannedPlayers();

                if (bannedPlayers.Count > 0)
                {
                    this.MenuEntries.Add(new Text(this.Font, BAN_LIST) { CanSelect = false });
                    foreach (string gamer in bannedPlayers)
                    {
                        this.MenuEntries.Add(new Text(this.Font, gamer.GetCleanString(this.Font)));
                    }                        
                }
            }

            // The selection returns to the top after every rebuild.
            this.MenuIndex = 0;
        }

        #endregion
        #region Hosting
        
        private bool isOtherPlayer(PrilerelNetworkGamer gamer)
        {
            // Only gamers whose Tag is a PlayerBase count as other players and get a row.
            var player = gamer.Tag as PlayerBase;

            return player != null;
        }
        #endregion

        #region Kick

        protected override void OnEdit(PlayerIndex playerIndex)
        {
            if (!this._isHost) return;

            PrilerelNetworkGamer gamer = this.getGamerAtIndex();

            if (gamer == null) return;

            // onConfirm fills the {0} in the message with the gamer's tag.
            this.onConfirm(gamer, "KICK PLAYER", "Are you sure you want to remove {0}?", this.kickGamer);
        }

        private void onConfirm(PrilerelNetworkGamer gamer, string title, string message, Action<PrilerelNetworkGamer> callback)
        {
            // The host can never be kicked or banned, and no dialog opens for it.
            if (gamer == null || gamer.IsHost)
                return;

            MessageBox box = MessageBox.CreateConfirm(title, string.Format(message, gamer.Gamertag), -1);

            EventHandler<PlayerIndexEventArgs> evt = null;
            // Any answer closes the dialog; only Yes runs the callback, with the gamer that was
            // captured when the dialog opened.
            evt = (sender, e) =>
            {
                MbMessage sb = sender as MbMessage;
                if (sb == null) return;

                if (sb.IsYes)
                {
                    callback(gamer);
                }

                sb.Screen.ExitScreen();
            };


            box.Selected += evt;
            this.AddScreen(box, false);
        }

        private PrilerelNetworkGamer getGamerAtIndex()
        {
            try
            {
                // An index past _gamers, such as a banned-name row, throws and becomes null here;
                // the placeholder row yields null through its empty Gamer.
                GamerInfo info = this._gamers[this.MenuIndex];
                return info.Gamer;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void kickGamer(PrilerelNetworkGamer gamer)
        {
            // Both handler types are tried: an XNA gamer is kicked through its underlying
            // NetworkGamer, and a PC gamer through the branch below. Only a path that actually
            // acts sets _fullRefresh.
            var netGamer = gamer as NetworkGamer_XNA;
            if (netGamer != null)
            {
                var reference = netGamer.XNAGamer as NetworkGamer;
                if (reference != null)
                {
                    reference.Kick();
                    this._fullRefresh = true;
                }
            }
            // A gamer of the PC handler is kicked by closing its connection; it hears the reason.
            var pcGamer = gamer as Prilerel.Network.PC.NetworkGamer_PC;
            if (pcGamer != null && pcGamer.PCGamerConnection != null)
            {
                pcGamer.PCGamerConnection.Disconnect("You have been removed by the host");
                this._fullRefresh = true;
            }
        }

        #endregion

        #region Ban

        protected override void OnXPressed(PlayerIndex playerIndex)
        {
            if (!this._isHost) return;

            PrilerelNetworkGamer gamer = this.getGamerAtIndex();

            if (gamer != null)
            {
                this.onConfirm(gamer, "BAN PLAYER", "Are you sure you want to ban {0}?", this.banGamer);
            }
            else
            {
                // When no gamer is at the selection, the row is not a gamer row, and its text is
                // passed to UnbanPlayer as the name.
                MenuEntry entry = this.CurrentEntry;
                if (entry != null)
                {
                    HostIO.HostInfo.UnbanPlayer(entry.Text);
                    this._fullRefresh = true;
                }
            }
        }

        private void banGamer(PrilerelNetworkGamer gamer)
        {
            // The finally block makes the kick happen even if recording the ban throws; the
            // exception still leaves this method afterwards.
            try
            {
                HostIO.HostInfo.BanPlayer(gamer.Gamertag);

            }
            finally
            {
                this.kickGamer(gamer);
            }
        }

        #endregion

        #region Observer

        protected override bool OnSelect(PlayerIndex playerIndex, out bool disabled)
        {
            disabled = false;
            bool valueChanged = false;

            if (this._isHost)
            {
                PrilerelNetworkGamer gamer = this.getGamerAtIndex();

                if (gamer != null)
                {
                    // Failed leaves everything untouched. Any other mode is stored through
                    // ObserverModeIO, sent to the session with SendMessageR, and reported as a
                    // change.
                    ObserverMode mode = this.toggleObserver(this.getGamerAtIndex());

                    if (mode != ObserverMode.Failed)
                    {
                        // The |= operator keeps _isDirty true once any update has reported a
                        // change.
                        this._isDirty |= ObserverModeIO.Update(gamer.Gamertag, mode);
                        NetworkHandler.SendMessageR(ObserverMessage.PackMessage(gamer, mode));
                        valueChanged = true;
                    }

                    HostEntry entry = this.CurrentEntry as HostEntry;
                    if (entry != null)
                    {
                        // The row is refreshed even when the toggle failed.
                        entry.Update();
                    }
                }
            }

            return valueChanged;
        }

        private ObserverMode toggleObserver(PrilerelNetworkGamer gamer)
        {
            var player = gamer.Tag as PlayerBase;
            
            // A gamer without a PlayerBase tag reports Player, and nothing is toggled.
            return player == null ? ObserverMode.Player : player.ToggleObserver();
        }

        #endregion
        #region Update

        protected override void UpdateMenu(GameTime gameTime)
        {
            if (this._fullRefresh)
            {
                this.loadGamers();
                this._fullRefresh = false;

                // loadGamers has just set MenuIndex to 0, so this line changes it only when
                // _gamers is empty, which leaves MenuIndex at -1.
                if (this.MenuIndex == this._gamers.Count) this.MenuIndex -= 1;
            }

            base.UpdateMenu(gameTime);
        }

        private List<GamerInfo> getGamers()
        {
            List<GamerInfo> gamers = new List<GamerInfo>();

            var networkGamers = NetworkHandler.GetAllGamers();
            
            foreach (var gamer in networkGamers)
            {
                if (isOtherPlayer((PrilerelNetworkGamer)gamer))
                {
                    gamers.Add(new GamerInfo { Name = gamer.Gamertag, Gamer = gamer });
                }
            }

            // Exactly one qualifying gamer gets a placeholder row with no gamer; zero gamers get
            // no placeholder.
            if (gamers.Count == 1)
            {
                gamers.Add(new GamerInfo { Name = "You are alone", Keep = true });
            }
            
            return gamers;
        }
        #endregion

        #region Handle Click

        public override void HandleClick(Button button)
        {
            // Matched by label; stops the whole network session, then closes this menu.
            if (button.Text == GO_PRIVATE)
            {
                NetworkHandler.StopNetwork();
                this.ExitScreen();
            }
        }
        #endregion

        #region CleanUp

        public override void ExitScreen()
        {
            // Observer settings are written out only if an update changed them.
            if (this._isDirty)
            {
                ObserverModeIO.ObserverIO.Save();
            }

            base.ExitScreen();
        }

        #endregion

        #region Draw

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            
            // The available-crew label is drawn after the base, faded in step with the screen
            // transition.
            this.SpriteBatch.DrawImage(this._available, Color.White * this.TransitionAlpha);
        }
        #endregion
    }
}
