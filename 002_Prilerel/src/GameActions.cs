namespace Prilerel
{
    /// <summary>
    /// Declaration order fixes the underlying int of each action, so inserting a member renumbers
    /// every action after it.
    /// </summary>
    public enum GameActions
    {
        Inventory,
        Interact,
        FlashLight,
        TabLeft,
        TabRight,
        MoveForward,
        MoveBack,
        StrafeLeft,
        StrafeRight,
        RotateLeft,
        RotateRight,
        RotateUp,
        RotateDown,
        Jetpack,

        GravityUp,
        GravityDown,
        GravityLeft,
        GravityRight,
        
        Binoculars,      
        Drop,
        Jump,

        HelmetUp,
        HelmetDown,
        HelmetRight,
        HelmetLeft
    }
}
