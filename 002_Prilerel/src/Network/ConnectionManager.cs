/*
 * Shows the local and public IP addresses on a dialog and adds an Add button there that opens a
 * connection-creation dialog. LoadContent must run first, because Draw and the background lookup
 * use the font, bounds and positions it stores. The public address is fetched on a separate
 * thread, which sets a flag that Draw checks. A click only sets a flag; the next Update opens the
 * dialog. Every method returns at once when the network handler cannot create connections.
 */
using System;
using System.Threading;

using Prilerel.Network.PC;
using Prilerel.Network.PC.Screens;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Prilerel.Network
{
    public class ConnectionManager
    {
        private const string ADD = "Add";

        private string localIP;
        private string localIPAddressString;
        private Vector2 localIPPosition;
        /// <summary>
        /// Set by the background thread only after the public string and position are ready, so
        /// Draw never shows a half-built line.
        /// </summary>
        private bool properyIPLoaded = false;
        /// <summary>
        /// Set by the button handler and cleared by Update, so the dialog is opened during the
        /// update pass rather than inside the click event.
        /// </summary>
        private bool reload = false;

        // Public IP
        private string publicIP;
        private string publicIPAddressString;
        private Vector2 publicIPPosition;

        private SpriteFont font;
        /// <summary>
        /// Read once when the object is built; when false, LoadContent, Update and Draw all do
        /// nothing.
        /// </summary>
        private readonly bool supportsConnectionCreation = PrilerelNetworkHandler.NetworkHandler.SupportsConnectionCreation;
        private Rectangle innerBounds;

        #region At Screen Init
        public void LoadContent(BaseDialog screen, float x, float y)
        {
            if (!supportsConnectionCreation) return;
            font = screen.Font;
            innerBounds = screen.InnerBounds;
            localIP = NetworkHelper.GetLocalIPAddress();
            localIPAddressString = string.Format("Local IP Address: {0}", localIP);
            // The local address sits 30 scaled pixels above the given y; at scale 1 and y = 200 it
            // is drawn at y = 170.
            localIPPosition = new Vector2(x, y - (30f * GameScreen.Scale));
            // Obtain ip address
            Thread thread = new Thread(new ThreadStart(obtainIP));
            thread.Start();

            Button add = new Button(font, ADD);
            // Right-aligns the button to the inner bounds, then moves it 40 scaled pixels left and
            // 157 scaled pixels down.
            add.Position = new Vector2(innerBounds.Right - add.Width, 0) + new Vector2(-40f, 157) * GameScreen.Scale;
            add.OnSelected += new EventHandler<PlayerIndexEventArgs>(add_OnSelected);
            screen.AddMouseEntry(add);
        }

        private void obtainIP()
        {
            publicIP = NetworkHelper.GetPublicIPAddress();
            publicIPAddressString = String.Format("Public IP Address: {0}", publicIP);
            // Right-aligns the public address to the inner bounds on the same row as the local
            // address, using the font and bounds stored before the thread started.
            publicIPPosition = new Vector2(innerBounds.Right - font.MeasureString(publicIPAddressString).X, localIPPosition.Y);
            properyIPLoaded = true;

            PrilerelNetworkHandler.NetworkHandler.SetPublicIP(publicIP);
        }
        #endregion

        public void Update(BaseDialog screen, Action reload, GameTime gameTime)
        {
            if (!supportsConnectionCreation) return;
            if (this.reload)
            {
                // The dialog's callback ignores the connection description and runs the reload
                // action given to this Update call; clearing the flag opens only one dialog per
                // click.
                screen.AddScreen(new CreateConnectionDialog(delegate(ConnectionDescription connectionDescription) { reload(); }), false);
                this.reload = false;
            }
        }

        #region Event Handlers
        void add_OnSelected(object sender, PlayerIndexEventArgs e)
        {
            reload = true;
        }
        #endregion

        public void Draw(BaseDialog screen, GameTime gameTime)
        {
            if (!supportsConnectionCreation) return;
            float transAlpha = screen.TransitionAlpha;
            screen.SpriteBatch.DrawShadowString(font, localIPAddressString, localIPPosition, GameScreen.Scale, Color.White, transAlpha);
            // The public address appears only after the background lookup has finished.
            if (properyIPLoaded) screen.SpriteBatch.DrawShadowString(font, publicIPAddressString, publicIPPosition, GameScreen.Scale, Color.White, transAlpha);
        }
    }
}
