/*
 * Declares the input contract: key and gamepad-button press checks for a given player, a
 * dead-input check and optional mouse queries, plus the MouseButton names those queries take.
 * Overloads with a nullable controlling player hand back a PlayerIndex through their out
 * parameter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Prilerel.Input
{
    public interface IInputState
    {
        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
		void Update();

		// Key check
		bool IsNewKeyPress(Keys key, PlayerIndex playerIndex);
		bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex);

		// Button check
		bool IsNewButtonPress(Buttons button, PlayerIndex playerIndex);
		bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex);

		void DeadInputCheck();

		bool SupportsMouse { get; }
		bool IsMousePressed(MouseButton button);
		bool IsMouseReleased(MouseButton button);
		bool IsMouseDown(MouseButton button);
		int GetMouseScroll();
		Vector2 GetMousePosition();
    }

	/// <summary>
	/// Wheel is listed as a button, apart from the scroll amount that GetMouseScroll returns.
	/// </summary>
	public enum MouseButton
	{
		Left,
		Right,
		Middle,
		XButton1,
		XButton2,
		Wheel
	}

}
