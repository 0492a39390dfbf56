using Microsoft.Xna.Framework;
using Prilerel.Input;

namespace Prilerel.Screens.Menu
{
    /// <summary>
    /// Interface defining a focus object
    /// </summary>
	public interface IInputFocus
	{
		bool HasInputFocus { get; }

		/// <summary>
		/// Returns a bool to the caller.
		/// </summary>
		bool SetFocus(bool focus);
		/// <summary>
		/// Returns true when the focus object has taken the input.
		/// </summary>
		bool HandleInput(MenuScreen menuScreen, GameTime gameTime, InputState input);
	}
}
