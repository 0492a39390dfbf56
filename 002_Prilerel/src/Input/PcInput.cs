using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Prilerel.Input
{
    /// <summary>
    /// Gamepads as GamepadInput reads them, with the PC keyboard and mouse read through the engine's
    /// shared InputState. The mouse position is kept inside the bounds given.
    /// </summary>
    public class PcInput : GamepadInput
    {
        private readonly Rectangle _bounds;

        public PcInput(Rectangle bounds)
            : base(InputState.MaxInputs)
        {
            _bounds = bounds;
        }

        public override bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return InputState.Instance.IsNewKeyPress(key, controllingPlayer, out playerIndex);
        }

        public override bool SupportsMouse
        {
            get { return true; }
        }

        public override bool IsMousePressed(MouseButton button)
        {
            return GetState(button) == PressState.DOWN;
        }

        public override bool IsMouseReleased(MouseButton button)
        {
            return GetState(button) == PressState.RELEASED;
        }

        public override bool IsMouseDown(MouseButton button)
        {
            PressState state = GetState(button);
            return state == PressState.DOWN || state == PressState.HELD;
        }

        public override int GetMouseScroll()
        {
            if (InputState.Instance.IsMouseWheelScrolledUp())
                return 1;
            return InputState.Instance.IsMouseWheelScrolledDown() ? -1 : 0;
        }

        public override Vector2 GetMousePosition()
        {
            Vector2 position = InputState.Instance.GetMousePosition();
            return Vector2.Clamp(position, new Vector2(_bounds.Left, _bounds.Top), new Vector2(_bounds.Right, _bounds.Bottom));
        }

        private static PressState GetState(MouseButton button)
        {
            if (button == MouseButton.Left)
                return InputState.Instance.GetLeftMouseState();
            return button == MouseButton.Right ? InputState.Instance.GetRightMouseState() : PressState.NONE;
        }
    }
}
