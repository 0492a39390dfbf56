namespace Prilerel.Audio
{
    /// <summary>
    /// The music mood; the time-of-day values sit beside moods in the same numbering.
    /// </summary>
    public enum GameEmotion
    {
        Neutral,
        Relaxed,
        Happy,
        Scared,
        Sunrise,
        Noon,
        Sunset,
        Midnight,
        Spawn,
        TitleMusic
    }

    /// <summary>
    /// Members take their values from declaration order, so inserting one shifts every later sound.
    /// </summary>
    public enum SoundType
    {
        GameMusic,
        GameSound,
        GetVoxel,
        PlaceVoxel,
        PowerOut,
        CantBreathe, // need air

        Button_Beep,
        Menu_Swoosh,
        RegoStep,
        BasaltStep,
        IceStep,
        MetalStep,
        CrystalStep,

        Digital_Typing,
        DeRez,
        Static,
        LowAir,
        VeryLowAir,
        NoAir,
        Award,
        DeRez_Long,

        BotHover,
        SmallSwitch,
        SwitchPowerUp,
        SwitchPowerDown,
        LongClick,
        ShortClick2,
        DialogDismiss,
        DialogPopup,

        HardFall,
        SoftFall,
        AirFill,
        Pickup,
        ItemFall,
        NoPlace,
        bonebreak,
        DigDug,
        BatteryRecharge,
        Wurm,
        heartbeat,

        ShortTick,
        FlashlightClick,
        NanoTech,
        GravPadHum,
        Centriforge,
        PR,

        HunterHiss,
        damageTear,
        HunterScream,
        HunterHit,
        blast,
        blastNoPower,
        secondaryBlast,
        secondaryBlastNoPower,
        Gunshot,
        Gunshot2,
        Gunshot3,
        Gunshot4,
        Gunshot5,
        Gunshot6,
        Gunshot7,
        Rifle,
        Rocket,
        jetpack,
        Sliding_Door,
        Switch,

        radiation,

        /// <summary>
        /// NONE comes last, so its value grows whenever a sound is added before it.
        /// </summary>
        NONE
    }
}
