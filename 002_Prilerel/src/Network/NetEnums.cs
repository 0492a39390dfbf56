namespace Prilerel.Network
{
    public enum NetState : byte
    {
        NONE, RUNNING, CLOSE, ERROR
    }

    /// <summary>
    /// Sent as a single byte, so every code must stay between 0 and 255. Implicit members count up
    /// from the previous explicit value.
    /// </summary>
    public enum NetCode : byte
    {
        // 0:NONE
        NONE,

        // 1-9,10 as SERVER_XXX
        SYNCREQUEST,  
        SYNCWORLDINFO,
        SYNCVLOCKLOG,
        SYNCPLAYERFILE,
        SYNCWORLDITEMS,
        SYNCBIOMETYPELOG,
        AUTOSAVEPLAYERFILE,
        SYNC_UNIQUEID,

        HOST_ENDS_GAME,
        /// <summary>
        /// PLAYER_POSITION_BROADCAST falls on 10, so DROPITEM_DROP = 11 follows straight on and 12
        /// is left unused.
        /// </summary>
        PLAYER_POSITION_BROADCAST,

        DROPITEM_DROP = 11,

        DROPITEM_PICKUP = 13,
        DROPITEM_ACK,
        DROPITEM_REWIND,
        DROPITEM_DELETE,

        /// <summary>
        /// REMOVE_VOXEL runs 20 to 22 and SETVOXEL runs 26 to 28, leaving gaps between them.
        /// </summary>
        REMOVE_VOXEL = 20,
        REMOVE_VOXEL_ACK,
        REMOVE_VOXEL_REWIND,

        SETVOXEL = 26,
        SETVOXEL_ACK,
        SETVOXEL_REWIND,

/// <summary>
/// These set 17 and 18 explicitly, which lies between DROPITEM_DELETE at 16 and REMOVE_VOXEL at 20.
/// </summary>
TERRAIN_GEN_UPDATE_CLIENTS = 17,
TERRAIN_GEN_INFORM_HOST = 18,

        DOOROPERATE = 30,

        /// <summary>
        /// The codes from BOTPOSITION to MOB_HITPLAYER run 31 to 40, below the explicit 50 for
        /// FIRE_BEGIN.
        /// </summary>
        BOTPOSITION,
        BOTROTATION,

        TIMEOFDAY,
        DOORCHANGESIZE,

        MOBSPAWNREQ,
        MOBSPAWN,
        MOBRELEASE,
        MOBASSIGN,
        MOBUPDATE,
        MOB_HITPLAYER,
        
        FIRE_BEGIN = 50,
        FIRE_STOP,
        FIRE_ONCE,
        FIRE_HIT_PLAYER,
        FIRE_HIT_MOB,

        UPDATE_LIFE_MODE = 60,

        GAMER_READY = 70,

        START_GAME = 71,

        OBSERVER_MODE = 72,

        XNA_SOUND_OFF = 80,

        HOST_ENDS_GAME_FINISH = 81,

        DISPLAY_NETWORK_MESSAGE = 200,

        /// <summary>
        /// Set implicitly to 201, directly after DISPLAY_NETWORK_MESSAGE.
        /// </summary>
        START_GAME_AS_HOST,

        CONNECTED_TO_HOST = 248,

        PLAYER_JOINED = 249,

        HOST_DISCONNECT = 250,

        PLAYER_DISCONNECT = 251,

        PACKETREADER_WRITE_ERROR = 252,

        PACKETREADER_READ_ERROR = 253,

        INIT_ERROR = 254,

        OVERRIDE = 255
    }


        
    public enum SessionState
    {
        None,
        Lobby,
        Playing,
        Ended
    }

    public enum Privacy
    {
        FriendsOnly,
        Public,

        /// <summary>
        /// Does not find in server list
        /// </summary>
        InviteOnly
    }

    public enum SessionProperties
    {
        Privacy,
        Difficulty
    }

    public enum ObserverMode : byte
    {
        None,
        On,
        Off,
        PermanentOff
    }
}
