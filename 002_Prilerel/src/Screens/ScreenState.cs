namespace Prilerel.Screens
{
    // Enum describes the screen transition state.
    public enum ScreenState : int
    {
        /// <summary>
        /// The order is the lifecycle: transitioning on, active, transitioning off, then hidden.
        /// </summary>
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
