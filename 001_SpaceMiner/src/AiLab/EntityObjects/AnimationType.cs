namespace AiLab.EntityObjects
{
    /// <summary>
    /// A creature's animation. The value is also the row of the frame tables
    /// (AniFrameStart/AniFrameEnd), so the order must stay IDLE, WALK, RUNNING, DYING, ATTACK.
    /// </summary>
    public enum AnimationType : byte
    {
        IDLE,
        WALK,
        RUNNING,
        DYING,
        ATTACK,

        /// <summary>
        /// Other names the creatures use for the animations above.
        /// </summary>
        Idle = IDLE,
        Stationary = IDLE,
        Walk = WALK,
        MOB_WALK = WALK,
        Die = DYING,
        MOB_DEATH = DYING,
        Attack = ATTACK,
        MOB_ATTACK = ATTACK
    }
}
