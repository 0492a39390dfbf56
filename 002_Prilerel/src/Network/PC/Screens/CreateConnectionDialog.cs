/*
 * Dialog that collects a gamer name, a port and, unless an address was supplied, an IP address,
 * and turns them into a ConnectionDescription. A supplied address makes the connection local,
 * hides the close button, drops the address field and prefills the port. On OK it checks the port
 * range and the address, stores the connection in the handler's client connections and saves it.
 * It then passes the connection to the caller's callback and closes. Tab order runs name, address
 * if shown, port, OK, then back to name.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace Prilerel.Network.PC.Screens
{
    public class CreateConnectionDialog : BaseDialog
    {
        /// <summary>
        /// Fetched once at construction from the installed network handler; SaveConnection writes
        /// into it.
        /// </summary>
        private readonly ClientConnectionsIO clientConnectionsIO;

        private const string OkText = "OK";

        private Action<ConnectionDescription> okAction;

        private Textbox gamerTag;
        private Textbox connectionsAddress;
        /// <summary>
        /// Null when the user types the address; when set, it replaces the address textbox and
        /// marks the saved connection as local.
        /// </summary>
        private string fixedAddress;
        private Textbox connectionsPort;

        private Button okBtn;
        
        public CreateConnectionDialog(Action<ConnectionDescription> okAction)
            : this(okAction, null)
        {
        }

        /// <summary>
        /// Width and height are set here because BaseDialog.Initialize, run from LoadContent, sizes
        /// the background from them.
        /// </summary>
        public CreateConnectionDialog(Action<ConnectionDescription> okAction, string ipAddress)
            : base("New Connection")
        {
            clientConnectionsIO = PrilerelNetworkHandler.NetworkHandler.GetClientConnections();

            this.okAction = okAction;
            this.fixedAddress = ipAddress;

            // Dimensions
            SetWidth(435);
            SetHeight(250);

            // With a fixed address the dialog has no close button, since BaseDialog adds that
            // button only when ShowClose is true.
            if (!string.IsNullOrEmpty(ipAddress))
            {
                ShowClose = false;
            }
        }

        protected override void Initialize()
        {
     
            base.Initialize();

            Vector2 labelPos = InnerBounds.TopLeft() + new Vector2(165, 10) * Scale;
            
            gamerTag = new Textbox(Font, 200)
            {
                TextLeft = "Gamer Name: ",
                Position = labelPos,
                MaxLength = 15
            };
            
            Add(gamerTag);

            // Each row moves down by the previous box's height plus a 10-unit gap, scaled like the
            // starting offset.
            labelPos.Y += (gamerTag.Height + 10) * Scale;

            if (fixedAddress == null)
            {
                connectionsAddress = new Textbox(Font, 200)
                {
                    TextLeft = "Address: ",
                    Position = labelPos,
                    TextFilter = Textbox.Filter.IPAddress
                };
                Add(connectionsAddress);

                labelPos.Y += (connectionsAddress.Height + 10) * Scale;

                gamerTag.Tab = connectionsAddress;
            }

            connectionsPort = new Textbox(Font, 200) {
                TextLeft = "Port: ",
                TextFilter = Textbox.Filter.Numeric,
                Position = labelPos
            };

            if (fixedAddress != null)
            {
                // Fixed-address connections start with this port filled in, and the user can still
                // edit it.
                connectionsPort.Value = "14242";
            }

            if (connectionsAddress != null)
            {
                connectionsAddress.Tab = connectionsPort;
            }
            else
            {
                gamerTag.Tab = connectionsPort;
            }
            
            Add(connectionsPort);

            okBtn = AddButton(OkText);
            okBtn.Position = new Vector2(InnerBounds.Right - okBtn.Width, InnerBounds.Bottom - okBtn.Height);
            okBtn.Tab = gamerTag;

            connectionsPort.Tab = okBtn;

            FocusManager.SetFocus(gamerTag);
        }
        
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // OK is enabled only while every shown field has text; the address counts as filled
            // when its box was never created.
            okBtn.IsEnabled = gamerTag.HasText && connectionsPort.HasText && (connectionsAddress == null || connectionsAddress.HasText);
        }
        
        private void Error(string message)
        {
            AddScreen(MessageBox.CreateOk(message), false); 
        }

        public override void HandleClick(Button button)
        {
            if (button == okBtn)
            {
                // Port number.
                int portNumber;

                // Text that does not parse as an int, such as a value too large for Int32, is
                // reported as an invalid port and nothing is saved.
                if (!Int32.TryParse(connectionsPort.Value, out portNumber))
                {
                    Error("Invalid port");
                    return;
                }

                // The accepted range is 1024 to 65535 inclusive, so 80 or 70000 are rejected.
                if (portNumber < 1024 || portNumber > 65535)
                {
                    Error("Select a port between 1024 and 65535");
                    return;
                }

                // Create a connection.
                var conn = new ConnectionDescription
                {
                    GamerTag = gamerTag.Value,
                    Port = portNumber
                };

                if (fixedAddress != null)
                {
                    conn.IP = this.fixedAddress;
                    conn.IsLocal = true;
                }
                else
                    conn.IP = this.connectionsAddress.Value;

                // Validate IP address.
                if (conn.GetAddress() == null)
                {
                    // A null result from GetAddress is treated as an unusable address, so the
                    // connection is neither saved nor passed to the callback.
                    Error("Invalid IP Address");
                    return;
                }
                
                // Save connection to the IO.
                SaveConnection(conn);

                // The connection is saved before the callback runs, so the stored connections
                // already include it when okAction sees it.
                if (okAction != null)
                {
                    okAction.Invoke(conn);
                }

                CloseMenu();
            }
            else
                base.HandleClick(button);
        }

        private void SaveConnection(ConnectionDescription connectionDescription)
        {
            // A local connection replaces the single LocalConnection slot, while a remote one is
            // appended to the list without a duplicate check, and the whole store is saved each
            // time.
            if (connectionDescription.IsLocal)
                clientConnectionsIO.LocalConnection = connectionDescription;
            else
                clientConnectionsIO.RemoteConnections.Add(connectionDescription);

            clientConnectionsIO.Save();
        }
    }
}
