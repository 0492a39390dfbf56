namespace Prilerel
{
    /// <summary>
    /// Each key moves through these states once per update, from NEW_PRESS to HELD to RELEASED and
    /// back to NONE.
    /// </summary>
    public enum PressState
    {
        NONE, // not pressed at all, has always been against this key or has not just been pressed and the change has been consumed
        NEW_PRESS,
        HELD,
        RELEASED, // just released, that is this is the first update we have seen not-pressed since being pressed

        DOWN = NEW_PRESS,
        JustPressed = NEW_PRESS,
        Pressed = NEW_PRESS,
        DOWNLOOP = HELD,
        Released = RELEASED,
        UP = RELEASED
    }

}
