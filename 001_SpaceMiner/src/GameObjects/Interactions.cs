
/*
 * Declares the contracts for objects a player interacts with, objects that consume power, indexed
 * item storage and equip switching, plus two interaction kinds.
 */
namespace SpaceMiner.GameObjects
{
    public interface IInteractive
    {
        void PlayerInteract(Player player, bool interact);
        bool IsInteractType(InteractionType type);
    }

    public interface ILoad
    {
        /// <summary>
        /// Power is passed by reference, so an implementation may change the caller's value.
        /// </summary>
        bool Consume(ref float power);
        float PowerUse { get; }
    }

    public interface IStorage
    {
        bool CanAdd(BaseItem item);
        bool Add(BaseItem item);
        /// <summary>
        /// Unlike Add(item), this overload returns an item; Backpack.CopyFrom treats it as what the
        /// slot held before.
        /// </summary>
        BaseItem Add(BaseItem item, int index);
        BaseItem ItemAt(int index);
        bool Remove(BaseItem item);
        BaseItem GetItem(string name);
        int Size { get; }
    }

    public interface ISwitchSelect
    {
        void Switch(bool equip);
    }

    public enum InteractionType
    {
        XInteract,
        TriggerInteract
    }
}
