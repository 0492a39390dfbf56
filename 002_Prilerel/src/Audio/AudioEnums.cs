/*
 * Declares two sets of audio names: GameEmotion, whose members mix moods, times of day, a spawn
 * and title music, and SoundType, a long list of single sound effects. Both number their members
 * implicitly from zero in declaration order, so each member's value depends on everything declared
 * above it.
 */
namespace Prilerel.Audio
{
    /// <summary>
    /// Neutral is 0, so it is also the value of default(GameEmotion) and of any unset field of this
    /// type; MidnightTextTimerStart ends the run at 13.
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
        TitleMusic,

        /// <summary>
        /// Cue names of the time-of-day notices, played on their own beside the music.
        /// </summary>
        SunRiseTextTimerStart,
        MaxSunTextTimerStart,
        SunSetTextTimerStart,
        MidnightTextTimerStart
    }

    /// <summary>
    /// Inserting or reordering a member shifts the number of every member after it, so any code or
    /// data that holds a SoundType as a number would then name a different sound; adding after the
    /// last member leaves existing values alone.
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
        /// <summary>
        /// Names keep their exact casing, and Enum.Parse is case-sensitive unless told otherwise,
        /// so a lookup by string must spell bonebreak in lower case.
        /// </summary>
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
        /// Each name here is also its cue name, so none of them is an alias.
        /// </summary>
        ArmsNoEnergy,
        Beep,
        BIG_BOOST,
        Blaster,
        BOT_MOVE,
        BotBeep,
        BotHack,
        ButtonClick,
        ButtonReject,
        CacheFail,
        CacheSuccess,
        CantAttack,
        CantPlaceHere,
        ChangeMenu,
        Click1,
        Click2,
        Click3,
        Deny,
        DeselectGeneral,
        DoorBlocked,
        DoorClose_RepairDrone,
        DoorSqeeshDeath,
        EnergySuckStop,
        EngineNoise,
        Forward,
        GunCannonTurbo,
        GunExplosion,
        GunPdA,
        GunTriggerClick,
        HandgunLoad,
        hive_growl,
        HookInUse,
        HUD,
        Instance,
        Interact_DoorOpen,
        LaserFire,
        LaserHit,
        LaserLight,
        LaunchMissile,
        MachineGunFire,
        MenuAccess,
        MenuBack,
        MenuClick,
        MenuScroll,
        MenuSelect,
        MenuSettingsChange,
        MenuUp,
        MineAddMaterial,
        MineDenseMaterial,
        MineOff,
        MinePrimaryBample,
        MineRemoveMaterial,
        mob_pain,
        mob_pooh,
        mob_shoot,
        NanoRad,
        no_sound,
        NSMChewing,
        NSMFootsteps,
        NSMGrowl,
        NSMLayEgg,
        NSMPurpleBoom,
        PICK_UP_ITEM,
        recharge_station_fill,
        ReclaimItem,
        Rifle_Deactivate,
        Rifle_Fire,
        Rifle_Secondary_Deactivate,
        SelectMiner,
        Shell_085_Crossroads_2,
        ShuttleHum,
        spacewolf_attack_critical,
        spacewolf_death_3,
        spacewolf_foot_hard,
        spacewolf_idle_k1,
        spacewolf_movement_heavy,
        sPRESSURE,
        StandardPistonFire,
        StandardPistonNoFire,
        StandardPistonSecondaryNoFire,
        UnderWaterWiggle,
        Upgrade,
        Wrong,
        Wrong2,

        /// <summary>
        /// NONE gets the number one past Wrong2, and None below shares it, so Enum.ToString on that
        /// value may return either name while parsing either name gives the same value.
        /// </summary>
        NONE,

        /// <summary>
        /// NONE is never played, so it may have a second name.
        /// </summary>
        None = NONE
    }
}
