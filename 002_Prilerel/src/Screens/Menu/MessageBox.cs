/*
 * Dialog that shows a word-wrapped message above one button per choice and raises Selected with an
 * MbMessage naming the pressed button. Static factories build Ok and Yes/No boxes. Ok boxes close
 * themselves on selection, while Yes/No callers must subscribe and close the box, for instance
 * with MbMessage.Close. MemoryUnitFailureMessageBox closes on any click without raising Selected.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Prilerel.Helpers;

namespace Prilerel.Screens.Menu
{
    public class MbMessage
    {
        public MessageBox Screen { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Exact, case-sensitive match against the Yes button's text.
        /// </summary>
        public bool IsYes { get { return Text == "Yes"; } }

        public void Close()
        {
            // A second Close finds Screen null and returns, because the first call clears it after
            // exiting.
            if (Screen == null)
            {
                return;
            }

            Screen.ExitScreen();
            Screen = null;
        }
    }

    public class MessageBox : ButtonDialog
    {
        readonly string[] choices;
        readonly StringBuilder message;
        Vector2 messagePosition;

        public event EventHandler<PlayerIndexEventArgs> Selected;

        public bool OwnerlessMessageBox { get; set; }

        public MessageBox(string title, string message, string[] choices, int position)
            : base(title)
        {
            this.choices = choices;
            YPosition = position;
            Font = LookAndFeel.MessageBoxFont;
            this.message = new StringBuilder(StringCleaner.GetCleanString(message, Font));
        }

        public override void LoadContent()
        {
            // A null choices array adds no buttons.
            if (choices != null)
            {
                foreach (string s in choices)
                {
                    Button start = AddButton(s);
                    start.OnSelected -= Selected;
                }
            }
            base.LoadContent();
            // Wrapping runs after base.LoadContent and uses the InnerBounds as they stand then,
            // leaving 10 pixels of slack; the wrapped text is then centered horizontally at the
            // inner top.
            WordWrapper.WrapText(Font, message, this.InnerBounds.Width - 10, GameScreen.Scale);
            messagePosition = new Vector2(CenterHorizontal(this.message), InnerBounds.Y);
        }

        protected override void LayoutMenu()
        {
            // With no buttons the base layout is skipped entirely.
            if (this.MenuEntries.Count == 0)
            {
                return;
            }
            // Pushes the buttons toward the bottom of the inner area, sizing every row by the
            // first entry's height plus 16, with 16 more overall: inner height 200, entry height
            // 30 and two buttons give 200 - (46*2 + 16) = 92.
            this.ButtonOffset = (int)(this.InnerBounds.Height - ((this.MenuEntries[0].Height + 2 * 8) * this.MenuEntries.Count + 2 * 8));
            base.LayoutMenu();
        }

        public override void HandleClick(Button button)
        {
            // Without a controlling player Selected is never raised; the box closes only if it is
            // marked ownerless.
            if (this.ControllingPlayer == null)
            {
                if (OwnerlessMessageBox)
                {
                    ExitScreen();
                }
                return;
            }

            if (button == null || Selected == null)
            {
                return; // not much we can do without a selection
            }

            PlayerIndexEventArgs e = new PlayerIndexEventArgs(this.ControllingPlayer.Value);
            var args = new MbMessage { Screen = this, Text = button.Text };
            // The MbMessage is passed as the sender, so handlers read the chosen text and can
            // close the box through it; the box does not close itself here.
            Selected(args, e);
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            SpriteBatch.DrawShadowString(Font, this.message, messagePosition, GameScreen.Scale, Color.White, TransitionAlpha);
        }

        public static MessageBox Create(string title, string message, MessageType messageType, int offset = -1)
        {
            string[] selections;
            switch(messageType)
            {
                // YesNo gives Yes and No, and every other type falls back to a single Ok button,
                // but only MessageType.Ok gets the handler that closes the box.
                case MessageType.YesNo:
                    selections = new string[2] { "Yes", "No" };
                    break;
                default:
                    selections = new string[1] { "Ok" };
                    break;
            }

            MessageBox mb = new MessageBox(title, message, selections, offset);
            if(messageType == MessageType.Ok)
            {
                mb.Selected += (sender, e) => mb.ExitScreen();
            }
            return mb;
        }

        public static MessageBox CreateOk(string message)
        {
            return Create(null, message, MessageType.Ok, -1);
        }

        public static MessageBox CreateOk(string message, int position)
        {
            return Create(null, message, MessageType.Ok, position);
        }

        public static MessageBox CreateOk(string title, string message, int position)
        {
            return Create(title, message, MessageType.Ok, position);
        }

        public static MessageBox CreateConfirm(string message, int position)
        {
            return CreateConfirm(null, message, position);
        }

        public static MessageBox CreateConfirm(string title, string message, int position)
        {
            return Create(title, message, MessageType.YesNo, position);
        }

        public static MessageBox Quit(int position)
        {
            MessageBox qmb = Create("QUIT", "Are you sure you want to quit this game?", MessageType.YesNo, position);
            qmb.DefaultSelection = "No";
            return qmb;
        }

        public static MessageBox MemoryUnitFailure(int position)
        {
            return new MemoryUnitFailureMessageBox(position);
        }

        public class MemoryUnitFailureMessageBox : MessageBox
        {
            public MemoryUnitFailureMessageBox(int yPosition)
                : base("Memory Unit Failure", "Memory unit was disconnected, returning to Game Start.", new[] { "Ok" }, yPosition)
            {
            }

            public override void HandleClick(Button button)
            {
                // Closes on any button, even without a controlling player, and never raises
                // Selected.
                ExitScreen();
            }
        }
    }
}
