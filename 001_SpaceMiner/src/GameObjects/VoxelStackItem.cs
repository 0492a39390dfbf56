/*
 * Stackable inventory item for one voxel type. The typed constructors chain down to the
 * name-and-type constructor, which marks the item stackable and usable on the hotbar.
 * ExpirationMinutes looks the type up in a per-instance table and falls back to the base value.
 * The description adds the voxel's density from the terrain codex.
 */
using System.Collections.Generic;
using Prilerel.TerrainSystem;
using ZalbeTo;

namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// VoxelItemType item class implementation
    /// Provides all the information for a voxel inside an inventory slot
    /// Description: Inherits VoxelTypeItem and is responsible for identifying
    ///              and managing itself as a stackable item. Also handles
    ///              the retrieval of some of the gameplay attributes, such as
    ///              its expiration timer.
    /// </summary>
    public sealed class VoxelStackItem : VoxelTypeItem
    {
        /// <summary>
        /// The four listed rock types expire after 360 minutes; every other type gets
        /// VoxelTypeItem's value.
        /// </summary>
        private readonly Dictionary<int, int> _expirationTimeCodex = new Dictionary<int, int>()
                                                 {
                                                     {(int) VoxelType.Rock02, 360},
                                                     {(int) VoxelType.Rock03, 360},
                                                     {(int) VoxelType.Rock04, 360},
                                                     {(int) VoxelType.Rock05, 360}
                                                 };

        public VoxelStackItem(VoxelType type)
            : this(type, 1) { }

        /// <summary>
        /// The name comes from ItemFactory.GetName. Amount is set after the base constructor runs,
        /// so a stack built with 5 starts at 5, while the single-argument form gives 1.
        /// </summary>
        public VoxelStackItem(VoxelType type, int amount)
            : this(ItemFactory.GetName(type), type)
        {
            Amount = amount;
        }

        #region -
        public VoxelStackItem(string name, VoxelType type)
            : base(name, type)
        {
            CanStack = true;

            HotbarItem = true;                 
        }

        #endregion

        public override void Initialize()
        {
            // Sets only HasModelIcon.
            HasModelIcon = true;
        }

        public override int ExpirationMinutes
        {
            get
            {
                int expMins;
                if (!_expirationTimeCodex.TryGetValue((int) VoxType, out expMins))
                {
                    expMins = base.ExpirationMinutes;
                }

                return expMins;
            }
        }

        protected override BaseItem Clone()
        {
            // Clone gives a one-item stack of the same type because Amount is not passed on, so a
            // stack of 40 clones to 1.
            return new VoxelStackItem(VoxType);
        }

        public override string ToString()
        {
            return string.Format("{0} : {1} of {2}", Name, Amount, MaxAmount);
        }

        public override string GetInformation(bool withName)
        {
            // When withName is false the text is empty; otherwise the base text runs straight into
            // the density line, read from the codex by voxel type.
            return !withName 
                ? string.Empty 
                : string.Format("{0}Density: {1}", base.GetInformation(true), VET_TerrainSystem._voxelCodex.Density[(int)VoxType]);
        }

        public VoxelStackItem()
        {
            // The parameterless form sets only CanStack, leaving HotbarItem at whatever the base
            // class gives.
            CanStack = true;
        }
    }
}
