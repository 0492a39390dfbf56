/*
 * Lists player input actions, numbered implicitly 0 to 24 from Inventory to HelmetLeft, then adds
 * second names that reuse those numbers; each gravity direction carries three names.
 */
namespace Prilerel
{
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
        HelmetLeft,

        /// <summary>
        /// Other names the game uses for the actions above; each keeps its action's number.
        /// </summary>
        OpenInventory = Inventory,
        toggleNightVision = FlashLight,
        MoveBackward = MoveBack,
        MoveLeft = StrafeLeft,
        MoveRight = StrafeRight,
        toggleGravityBoots = Jetpack,
        /// <summary>
        /// Up and GRAVITY_UP both equal GravityUp's 14, so a switch may list only one name per
        /// action; a second case label for the same value is a compile error.
        /// </summary>
        Up = GravityUp,
        Down = GravityDown,
        ShiftLeft = GravityLeft,
        ShiftRight = GravityRight,
        GRAVITY_UP = GravityUp,
        GRAVITY_DOWN = GravityDown,
        GRAVITY_LEFT = GravityLeft,
        GRAVITY_RIGHT = GravityRight,
        RemoveFromInventory = Drop,
        XENOMINER_ZOOM = HelmetUp,
        XENO_ZOOM_IN = HelmetDown,
        XENO_BOOST_MINIMAP = HelmetRight,
        XENO_REDUCE_MINIMAP = HelmetLeft
    }
}
