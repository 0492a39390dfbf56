#if SPACEMINER
using SpaceMiner.GameObjects;
#endif

namespace Prilerel.Items
{
    public enum GearType
    {
        None,
        Head,
        Body,
        Feet,
        Storage,
        Tank,
        Belt,
        Tool,
        Item,
        Battery
    }
}
