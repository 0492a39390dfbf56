using Microsoft.Xna.Framework;

namespace ZalbeTo
{
    /// <summary>
    /// Type defaults to NONE and every flag to false until set.
    /// </summary>
    public class VoxelTypeProperty
    {
        public VoxelType
            Type;

        public string
            DisplayName;
        public int
            Density;
        public int
            Fragility;
        public ushort
            LightColor;
        public bool
            IsTranslucent;
        public bool
            IsRadiationTranslucent;
        public byte
            RadioActivity;
        public bool
            IsWalkable;
        public bool
            IsModel;
        public bool
            IsLight;
        public bool
            IsAirConducting;
        public bool
            IsDuctSystem;
        public int
            AirCost;

        public bool CanDoorFrameSuck;

        public bool IsMobSpawn;

        public bool IsStructure;

        public bool IsOre;

        public uint OreGlowColor;


        public int StandOnDamage;
    }

    /// <summary>
    /// Values are explicit, so member order here does not matter. Each name must match a VoxelType
    /// name for VoxelTypeRemap to carry the block across.
    /// </summary>
    public enum VoxelType_OLD : byte
    {
        NONE = 0x00,
        ICE = 0x01,
        ASH = 0x2B,
        REGOLITH_RED_CAPPED = 0x02,
        REGOLITH_RED_NOT_CAPPED = 0x28,
        REGOLITH_YELLOW_CAPPED = 0x29,
        REGOLITH_YELLOW_NOT_CAPPED = 0x2A,
        LIGHT_BASALT = 0x03,
        DARK_BASALT = 0x04,
        BEDROCK = 0x06,
        SILICON = 0x05,
        COPPER_ORE = 0x09,
        ALUMINUM_ORE = 0x26,
        IRON_ORE = 0x08,
        GOLD_ORE = 0x0D,
        TITANIUM_ORE = 0x0B,
        ENDURIUM_ORE_LOW = 0x0E,
        ENDURIUM_ORE_HIGH = 0x0F,
        DIAMOND = 0x17,
        OBSIDIAN = 0x25,
        CRYSTAL_RED = 0x10,
        CRYSTAL_BLUE = 0x11,
        CRYSTAL_GREEN = 0x12,
        CRYSTAL_YELLOW = 0x13,
        CRYSTAL_CYAN = 0x14,
        CRYSTAL_MAGENTA = 0x15,
        CRYSTAL_WHITE = 0x16,
        CONCRETE = 0x18,
        FERROCRETE = 0x19,
        TITANOCRETE = 0x1A,
        CERAMIC = 0x1B,
        GLASS = 0x1C,
        GLASS_FOGGY = 0x27,
        CRASH_FOAM = 0x1D,
        XENOTECH_WALL = 0x07,
        GRATED_FLOOR = 0x2D,
        INTERIOR_WALL = 0x2E,
        INTERIOR_WALL2 = 0x2F,
        INTERIOR_WALL_LIGHTED = 0x30,
        DOOR_CLOSED1 = 0x0C,
        CONDUIT = 0x2C,
        SWITCH = 0x80,
        DOOR_OPEN = 0x81,
        DOOR_OPENING = 0x83,
        RELAY = 0x1E,
        SOLAR_PANEL = 0x1F,
        CORE = 0x20,
        CENTRIFORGE = 0x21,
        CONTAINMENT = 0x22,
        DOOR_FRAME = 0x23,
        GRAVPAD = 0x24,
        LIGHT = 0x31,
        /// <summary>
        /// MAX, REGOLITH, ERROR and MAXSIZE also have namesakes in VoxelType, so they remap by name
        /// too.
        /// </summary>
        MAX = 0x32,

        REGOLITH = 0xFD,
        ERROR = 0xFE,
        MAXSIZE = 0xFF,
    }
    /// <summary>
    /// Members after NONE take implicit values, so inserting one renumbers every later type up to
    /// MAX. For example, LIGHT_BASALT is 7 here but 0x03 in VoxelType_OLD.
    /// </summary>
    public enum VoxelType : byte
    {
        NONE = 0x00,
        ICE,
        GRANITE,
        REGOLITH_RED_CAPPED,
        REGOLITH_RED_NOT_CAPPED,
        REGOLITH_YELLOW_CAPPED,
        REGOLITH_YELLOW_NOT_CAPPED,
        LIGHT_BASALT,
        DARK_BASALT,
        BEDROCK,
        SILICON,
        COPPER_ORE,
        ALUMINUM_ORE,
        IRON_ORE,
        GOLD_ORE,
        TITANIUM_ORE,
        ENDURIUM_ORE_LOW,
        ENDURIUM_ORE_HIGH,
        DIAMOND,
        OBSIDIAN,
        CRYSTAL_RED,
        CRYSTAL_BLUE,
        CRYSTAL_GREEN,
        CRYSTAL_YELLOW,
        CRYSTAL_CYAN,
        CRYSTAL_MAGENTA,
        CRYSTAL_WHITE,
        CONCRETE,
        FERROCRETE,
        TITANOCRETE,
        CERAMIC,
        GLASS,
        GLASS_FOGGY,
        CRASH_FOAM,
        XENOTECH_WALL,
        GRATED_FLOOR,
        INTERIOR_WALL,
        INTERIOR_WALL2,
        INTERIOR_WALL_LIGHTED,
        DOOR_CLOSED1,
        CONDUIT,
        DOOR_FRAME,
        CORAL_TRUNK,
        SANDSTONE_RED,
        SANDSTONE_YELLOW,
        SANDSTONE_RYR,
        SANDSTONE_YRY,
        SIGNAL_DELAY,
        SIGNAL_REPEAT,
        VENATOR_EGGS,
        VENATOR_NEST,
        STRUCTURAL_FERROCRETE,
        BANDED_WALL,
        SANDSTONE,
        SANDSTONE_BROWN,
        SANDSTONE_SBS,
        SANDSTONE_BSB,
        SAND,
        XENOLIGHT,
        XENOWALL2,
        XENOGLASS,
        SAND_BROWN,
        BASALT2,
        ALUM_CROSSBARS,
        ALUM_FACADE,
        ASH,
        BEVELED_COPPER,
        BEVELED_STEEL,
        PORTAL_LIGHT,
        WALL_PLATING,
        FIRE_TILE,
        CRYSTAL_PURPLE,
        CRYSTAL_ORANGE,
        BLOODSTONE,
        MOTHEROFPEARL,
        FENCING,
        PLASMACAGE,
        GRATE,
        HEWNGRANITE,
        FINISHEDGRANITE,
        SANDSTONEBLOCKS,
        SANDSTONECHUNKS,
        SANDSTONEBLOCKS_BROWN,
        SANDSTONEBROWN_FINISHED,
        SANDSTONEBLOCKS_YELLOW,
        SANDSTONEBLOCKS_RED,
        SANDSTONECHUNKS_YELLOW,
        SANDSTONECHUNKS_RED,
        ASTEROID_DARK,
        ASTEROID_LIGHT,
        REINFORCED_GLASS,
        CRATE,
        BIOCRATE,
        GOLDBARS,
        SILVERBARS,
        COPPERBARS,
        ENDURIUMBARS,
        AMMOCRATE,
        GRAVPANEL,
        CONDENSER,
        DUCT,
        VENT,
        MAGMA_STONE,
        MAGMA_MOLTEN,
        GLACIAL_ICE,
        /// <summary>
        /// Holds the count of the contiguous types above. It must stay below 0x80, or the values
        /// would collide with SWITCH.
        /// </summary>
        MAX = GLACIAL_ICE + 1,

        /// <summary>
        /// From here, explicit jumps leave 0x82 and 0x89 unassigned.
        /// </summary>
        SWITCH = 0x80,
        DOOR_OPEN,
        DOOR_OPENING = 0x83,
        /// <summary>
        /// RELAY through CONTAINMENT follow on as 0x84 to 0x88.
        /// </summary>
        RELAY,
        SOLAR_PANEL,
        CORE,
        CENTRIFORGE,
        CONTAINMENT,
        GRAVPAD = 0x8A,
        /// <summary>
        /// Follows on as 0x8B, where the old list had 0x31.
        /// </summary>
        LIGHT,

        /// <summary>
        /// These keep the same values as in VoxelType_OLD.
        /// </summary>
        REGOLITH = 0xFD,
        ERROR = 0xFE,
        MAXSIZE = 0xFF,
    }

    public enum Lighting : byte
    {
        DEFAULT_SUNLIGHT = 0x0F
    }
}
