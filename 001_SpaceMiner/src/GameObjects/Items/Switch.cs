/*
 * Player-operated switch whose signal floods outward through face-adjacent voxels, opening doors
 * along the way. PlayerInteract enforces a cooldown, and ActivateSwitch then visits the six
 * neighbours of the switch. For each neighbour, CentralDoSwitchWork acts only on a Door or
 * Generator_OxygenMax voxel that is not yet in the world's switchVoxelList; it records the
 * position there and calls the caller's ActivateSwitch on it, so the walk continues from every
 * conductor it reaches. The shared list is what ends the recursion and limits each voxel to one
 * visit per press.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using Prilerel.Audio;
using Prilerel.World;
using SpaceMiner.GameObjects.GridItems.Signals;


namespace SpaceMiner.GameObjects.Items
{
    public class Switch : VoxelTypeGear, IInteractive, ISwitchable
    {
        /// <summary>
        /// Cooldown in milliseconds between accepted presses of one switch; it is static, so every
        /// Switch uses the same value.
        /// </summary>
        protected static float MIN_SWITCH_TIME = 4000f;
        protected float _lastSignalMS;

        public Switch(string name)
            : base(name, ZalbeTo.VoxelType.Switch_GteZero_LteOne)
        {
        }

        public override void Initialize()
        {
            this.Scale = 0.1f;
            this.CanStack = true;
            this.HotbarItem = true;
        }

        protected override BaseItem Clone()
        {
            return new Switch(this.Name);
        }

        public override Prilerel.Primitive.BaseModel Model
        {
            get
            {
                return BaseModel.GetModel("SWITCH");
            }
        }

        public Switch()
        {
        }

        public void DoSwitchWork(Vector3i position)
        {
            CentralDoSwitchWork(position, this);
        }

        /// <summary>
        /// Shared by Switch and Repeater: the caller decides what happens after a conductor is
        /// reached, because its own ActivateSwitch is called back.
        /// </summary>
        public static void CentralDoSwitchWork(Vector3i position, ISwitchable caller)
        {
            byte tpTileType = Prilerel.World.World.WORLD.VoxelAt(position);
            ZalbeTo.VoxelType tpVoxelType = (ZalbeTo.VoxelType)tpTileType;
            // Only these two voxel types carry the signal; any other voxel ends that branch.
            if (tpVoxelType == ZalbeTo.VoxelType.Door || tpVoxelType == ZalbeTo.VoxelType.Generator_OxygenMax)
            {
                // Skipping positions already in the list stops two adjacent conductors from
                // re-triggering each other endlessly.
                if (!GameWorld.GAMEWORLD.WorldItems.switchVoxelList.Contains(position))
                {
                    BaseItem tGear;
                    switch (tpVoxelType)
                    {
                        // The world item at a Door voxel is cast directly to DoorFrame and
                        // operated; generators fall to the default case and only relay.
                        case ZalbeTo.VoxelType.Door:
                            tGear = GameWorld.GAMEWORLD.WorldItems.ItemsInWorld.FindItem(position);
                            ((DoorFrame)tGear).OperateDoor(position, true);
                            break;
                        default:
                            break;
                    }
                    // The position is recorded before the callback so the recursive neighbour
                    // visits already treat it as done.
                    GameWorld.GAMEWORLD.WorldItems.switchVoxelList.Add(position);

                    caller.ActivateSwitch(position);
                }
            }
        }

        public void ActivateSwitch(Vector3i v3i)
        {
            // Visits +X, -X, +Y, -Y, +Z and -Z in that order; diagonal neighbours are never
            // reached.
            Vector3i tpPosition = new Vector3i(v3i.X + 1, v3i.Y, v3i.Z);
            this.DoSwitchWork(tpPosition);
            tpPosition = new Vector3i(v3i.X - 1, v3i.Y, v3i.Z);
            this.DoSwitchWork(tpPosition);
            tpPosition = new Vector3i(v3i.X, v3i.Y + 1, v3i.Z);
            this.DoSwitchWork(tpPosition);
            tpPosition = new Vector3i(v3i.X, v3i.Y - 1, v3i.Z);
            this.DoSwitchWork(tpPosition);
            tpPosition = new Vector3i(v3i.X, v3i.Y, v3i.Z + 1);
            this.DoSwitchWork(tpPosition);
            tpPosition = new Vector3i(v3i.X, v3i.Y, v3i.Z - 1);
            this.DoSwitchWork(tpPosition);
        }

        public void PlayerInteract(Player player, bool interact)
        {
            if (! interact) return;

            TimeSpan gameTime = GameWorld.GAMEWORLD.gameWorldGameTime.TotalGameTime;

            // _lastSignalMS starts at 0, so the first press is accepted only once total game time
            // reaches 4000 ms. Example: with the last press at 10000 ms and now at 12500 ms, the
            // difference of 2500 is below 4000 and the press is ignored.
            if ((gameTime.TotalMilliseconds - this._lastSignalMS) >= Switch.MIN_SWITCH_TIME)
            {
                this._lastSignalMS = (float)GameWorld.GAMEWORLD.gameWorldGameTime.TotalGameTime.TotalMilliseconds;
                AudioManager.PlaySound(SoundType.Interact_DoorOpen);
                this.ActivateSwitch(this.Position);
                // Runs only after the whole recursive spread has returned, so the visited list
                // stays intact for the entire press.
                this.GameWorld.ClearSwitchList();
            }
        }

        public bool IsInteractType(InteractionType type)
        {
            return (type == InteractionType.XInteract);
        }
    }
}
