/*
 * Describes a pending change to one voxel and tracks it until two flags allow the voxel's lock to
 * be released. AllocateCommand takes a recycled instance from a shared pool or makes a new one,
 * fills it and adds it to a shared in-process list. FinalizeCommand marks the world side done and
 * ClearACK marks every command at a position acknowledged. FinalizeCommands then removes each
 * command with both flags set, reports its position, unlocks the voxel through VoxelLock and
 * returns the command to the pool. Both static lists are shared across threads and guarded by
 * locking the lists themselves.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    public class SetVoxelCommand
    {
        public Vector3i Position;
        public byte VType;
        public bool UnlockedOnACK;
        public bool UnlockedFromWorld;
        public Vector3b Color;

        public bool isChangeLightOnly;  // strictly relighting, no voxeldata change
        public bool isInsertLight;      // true=insert, false=remove

        public void FinalizeCommand()
        {
            UnlockedFromWorld = true;
        }

        #region "Command Allocation - Garbage reduction"
        static List<SetVoxelCommand> pool = new List<SetVoxelCommand>();
        public void ReleaseCommand()
        {
            lock (pool)
            {
                pool.Add(this);
            }
        }

        static List<SetVoxelCommand> inProcessList = new List<SetVoxelCommand>();
        public static SetVoxelCommand AllocateCommand(Vector3i position, byte vtype, IVoxelItem vitem, bool unlockOnACK)
        {
            SetVoxelCommand newCommand = null;
            lock (pool)
            {
                if (pool.Count > 0)
                {
                    // Takes the oldest pooled instance from the front of the list.
                    newCommand = pool[0];
                    pool.RemoveAt(0);
                }
            }

            if (newCommand == null)
                newCommand = new SetVoxelCommand();

            // Color is set only for light items, and isInsertLight is not reset here, so a
            // recycled instance keeps its previous values for these unless the caller sets them.
            if (vitem != null)
            {
                vitem.Position = position;

                if (vitem is ILightItem)
                {
                    ILightItem lItem = (ILightItem)vitem;
                    newCommand.Color = lItem.Color;
                }
            }

            newCommand.Position = position;
            newCommand.VType = vtype;
            // Stored inverted: with unlockOnACK false the flag is already true, so only
            // FinalizeCommand is still needed; with unlockOnACK true the command also waits for
            // ClearACK.
            newCommand.UnlockedOnACK = !unlockOnACK;
            newCommand.UnlockedFromWorld = false;
            newCommand.isChangeLightOnly = false;
            lock (inProcessList)
            {
                inProcessList.Add(newCommand);
            }
            return newCommand;
        }

        public static void FinalizeCommands(List<Vector3i> updatedVoxelPositions)
        {
            // Count is read before taking the lock only to skip locking when the list looks empty.
            int count = inProcessList.Count;
            if (count > 0)
            {
                lock (inProcessList)
                {
                    for (int i = 0; i < inProcessList.Count; i++)
                    {
                        SetVoxelCommand cmd = inProcessList[i];
                        if (cmd.UnlockedOnACK && cmd.UnlockedFromWorld)
                        {
                            updatedVoxelPositions.Add(cmd.Position);            
                            long checkLockValue = VoxelLock.GetLockKey(cmd.Position);
                            VoxelLock.UnLockVoxel(checkLockValue);

                            // Removing at i and then stepping i back keeps the element that moves
                            // into slot i from being skipped.
                            inProcessList.RemoveAt(i);
                            i--;
                            cmd.ReleaseCommand();
                        }
                    }
                }
            }
        }

        public static void ClearACK(Vector3i position)
        {
            lock (inProcessList)
            {
                foreach (var cmd in inProcessList)
                {
                    if (cmd.Position == position)
                    {
                        // Every command at that position is marked, not only the oldest.
                        cmd.UnlockedOnACK = true;
                    }
                }
            }
        }

        public static int InProcess()
        {
            return inProcessList.Count;
        }
        #endregion
    }
}
