using System;
using System.Text;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// Collects the characters typed into the game window while it exists; the owner reads and
    /// clears Buffer, and disposes it to stop listening.
    /// </summary>
    public class TextInput : IDisposable
    {
        private readonly GameWindow _window;

        public TextInput()
        {
            Buffer = new StringBuilder();

            PrilerelGame game = GameManager.Game;
            if (game != null)
            {
                _window = game.Window;
                _window.TextInput += OnTextInput;
            }
        }

        /// <summary>
        /// The characters typed since the buffer was last cleared, in order.
        /// </summary>
        public StringBuilder Buffer { get; private set; }

        public void ClearBuffer()
        {
            Buffer.Clear();
        }

        private void OnTextInput(object sender, TextInputEventArgs e)
        {
            Buffer.Append(e.Character);
        }

        public void Dispose()
        {
            if (_window != null)
                _window.TextInput -= OnTextInput;
        }
    }
}
