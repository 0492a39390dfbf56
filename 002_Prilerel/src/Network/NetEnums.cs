/*
 * Declares the networking enums: connection state, byte message codes, and session state, privacy,
 * property keys and observer modes. NetCode gives most codes explicit values in separate blocks,
 * then adds many second names sharing the bytes of codes above them. Enums with a byte base must
 * keep every value within 0 to 255.
 */
namespace Prilerel.Network
{
    public enum NetState : byte
    {
        NONE, RUNNING, CLOSE, ERROR
    }

    /// <summary>
    /// Values held: 0 to 11, 13 to 18, 20 to 22, 26 to 28, 30 to 40, 50 to 54, 60, 70 to 73, 80 to
    /// 81, 200 to 201 and 248 to 255; no member holds any other byte.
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
        PLAYER_POSITION_BROADCAST,

        /// <summary>
        /// Set to 11 explicitly although the implicit count would also give 11; DROPITEM_PICKUP
        /// then jumps to 13, so no member holds 12.
        /// </summary>
        DROPITEM_DROP = 11,

        DROPITEM_PICKUP = 13,
        DROPITEM_ACK,
        DROPITEM_REWIND,
        DROPITEM_DELETE,

        REMOVE_VOXEL = 20,
        REMOVE_VOXEL_ACK,
        REMOVE_VOXEL_REWIND,

        SETVOXEL = 26,
        SETVOXEL_ACK,
        SETVOXEL_REWIND,

/// <summary>
/// 17 and 18 fill the gap between DROPITEM_DELETE at 16 and REMOVE_VOXEL at 20 although they are
/// declared after SETVOXEL; explicit values ignore declaration order.
/// </summary>
TERRAIN_GEN_UPDATE_CLIENTS = 17,
TERRAIN_GEN_INFORM_HOST = 18,

        /// <summary>
        /// The implicit run from here gives BOTPOSITION 31 through MOB_HITPLAYER 40, so inserting a
        /// member inside it moves every later code in the run by one.
        /// </summary>
        DOOROPERATE = 30,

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
        /// Implicit, so it is 201, one past DISPLAY_NETWORK_MESSAGE.
        /// </summary>
        START_GAME_AS_HOST,

        CONNECTED_TO_HOST = 248,

        PLAYER_JOINED = 249,

        HOST_DISCONNECT = 250,

        PLAYER_DISCONNECT = 251,

        PACKETREADER_WRITE_ERROR = 252,

        PACKETREADER_READ_ERROR = 253,

        INIT_ERROR = 254,

        /// <summary>
        /// 255 is the largest byte, so an implicitly numbered member after OVERRIDE would overflow
        /// and fail to compile; members past this point need an explicit value, as the next one
        /// has.
        /// </summary>
        OVERRIDE = 255,

        /// <summary>
        /// No code above fits a kick request. 73 lies past the codes that NetworkGameState
        /// compares by number (up to 72).
        /// </summary>
        MSG_GATHER_KICK_REQUEST = 73,

        /// <summary>
        /// Other names the code uses for the codes above. Each shares its code's byte, so the
        /// switch in NetworkGameState still sees every code once.
        /// </summary>
        MSG_CLIENT_REQUEST_INFO = SYNCREQUEST,
        WorldInfo = SYNCWORLDINFO,
        MSG_HOST_RWI = SYNCWORLDINFO,
        VLockChangeLog = SYNCVLOCKLOG,
        MSG_BROADCASTED_LOCK_LOG = SYNCVLOCKLOG,
        /// <summary>
        /// Player, MSG_GATHER_RESPONSE and MSG_HOST_RV are all 4, so ToString on a received 4 may
        /// return any of the three, and a switch can carry only one of them as a case label.
        /// </summary>
        Player = SYNCPLAYERFILE,
        MSG_GATHER_RESPONSE = SYNCPLAYERFILE,
        MSG_HOST_RV = SYNCPLAYERFILE,
        WorldItemsSync = SYNCWORLDITEMS,
        SyncItems = SYNCWORLDITEMS,
        MSG_HOST_RSCI = SYNCWORLDITEMS,
        BiomeTypeLog = SYNCBIOMETYPELOG,
        NetCode_RqBiomeTypes = SYNCBIOMETYPELOG,
        MSG_HOST_RS = SYNCBIOMETYPELOG,
        MSG_HOST_AUTOSAVE = AUTOSAVEPLAYERFILE,
        SyncUniqueID = SYNC_UNIQUEID,
        MSG_HOST_MobInfoSync = SYNC_UNIQUEID,
        MSG_HOST_FIN = HOST_ENDS_GAME,
        MSG_POSITION_UPDATE = PLAYER_POSITION_BROADCAST,
        ItemDrop_Drop = DROPITEM_DROP,
        MSG_DROP_DROP = DROPITEM_DROP,
        DropItem_PickUp = DROPITEM_PICKUP,
        MSG_DROP_PICKUP = DROPITEM_PICKUP,
        DropItem_Ack = DROPITEM_ACK,
        MSG_DROP_ACK = DROPITEM_ACK,
        DropItem_Rewind = DROPITEM_REWIND,
        MSG_DROP_REWIND = DROPITEM_REWIND,
        DropItem_Delete = DROPITEM_DELETE,
        MSG_DROP_DELETE = DROPITEM_DELETE,
        RemoveVoxel = REMOVE_VOXEL,
        MSG_REMOVEVOXEL_PROPOSE = REMOVE_VOXEL,
        RemoveVoxel_Ack = REMOVE_VOXEL_ACK,
        MSG_REMOVEVOXEL_ACK = REMOVE_VOXEL_ACK,
        RemoveVoxel_Rewind = REMOVE_VOXEL_REWIND,
        MSG_REMOVEVOXEL_REWIND = REMOVE_VOXEL_REWIND,
        SetVoxel = SETVOXEL,
        MSG_SETVOXEL_PROPOSE = SETVOXEL,
        SetVoxel_Ack = SETVOXEL_ACK,
        MSG_SETVOXEL_ACK = SETVOXEL_ACK,
        SetVoxel_Rewind = SETVOXEL_REWIND,
        MSG_SETVOXEL_REWIND = SETVOXEL_REWIND,
        NetCode_RqClientUpdateTerrain = TERRAIN_GEN_UPDATE_CLIENTS,
        MSG_NOTIFY_CLIENT = TERRAIN_GEN_UPDATE_CLIENTS,
        NetCode_RqHostUpdateTerrain = TERRAIN_GEN_INFORM_HOST,
        MSG_NOTIFY_HOST = TERRAIN_GEN_INFORM_HOST,
        DoorStateChanged = DOOROPERATE,
        MSG_WORLDCHANGE_DOOR_OPERATE = DOOROPERATE,
        UpdateBotPos = BOTPOSITION,
        MSG_BOT_POSITION = BOTPOSITION,
        UpdateBotRot = BOTROTATION,
        MSG_BOT_ROTATION = BOTROTATION,
        SyncGameTime = TIMEOFDAY,
        MSG_SENDING_GAMETIME = TIMEOFDAY,
        DoorInteract = DOORCHANGESIZE,
        MSG_MAP_INTERACT_DOOR = DOORCHANGESIZE,
        LifeModeSetting = UPDATE_LIFE_MODE,
        NetCode_Settings = UPDATE_LIFE_MODE,
        MSG_HOST_BEGIN_GAME = START_GAME_AS_HOST,
        MSG_QUIT = HOST_DISCONNECT,
        MSG_GAMER_QUIT = PLAYER_DISCONNECT,
    }


        
    public enum SessionState
    {
        None,
        Lobby,
        Playing,
        Ended
    }

    /// <summary>
    /// FriendsOnly is 0, so a default Privacy is friends-only rather than Public.
    /// </summary>
    public enum Privacy
    {
        FriendsOnly,
        Public,

        /// <summary>
        /// Does not find in server list
        /// </summary>
        InviteOnly,

        Friend = FriendsOnly,
        Open = Public,
        Private = InviteOnly
    }

    public enum SessionProperties
    {
        Privacy,
        Difficulty,

        Setting_GameMode = Difficulty
    }

    /// <summary>
    /// Failed and Player mean no change, like the None that ToggleObserver returns.
    /// </summary>
    public enum ObserverMode : byte
    {
        None,
        On,
        Off,
        PermanentOff,

        Enable = On,
        Disable = Off,
        Force = PermanentOff,
        /// <summary>
        /// Failed, Player and None are all 0, so a stored or returned 0 cannot tell them apart.
        /// </summary>
        Failed = None,
        Player = None
    }
}
