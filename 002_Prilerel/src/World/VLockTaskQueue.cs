/*
 * A FIFO of VLockData records that locks its inner list for each locked operation and doubles as a
 * recycle pool. DeQueueOrAllocate hands out a queued record or a new one, while Flush and
 * SwapAndFlush clear records as they drop or move them. Length is updated to the list count on
 * each change that goes through these methods, so it can be read without the lock.
 */
using System.Collections.Generic;
using Prilerel.Primitive;

namespace Prilerel.World
{
    public class VLockTaskQueue
    {
        private List<VLockData> list = new List<VLockData>();
        public int Length { get; private set; }

        public VLockData DeQueueTask()
        {
            VLockData result = null;
            lock (list)
            {
                if (list.Count != 0)
                {
                    result = list[0];
                    list.RemoveAt(0);
                }
                this.Length = list.Count;
            }
            return result;
        }

        public void QueueTask(VLockData vd)
        {
            lock (list)
            {
                list.Add(vd);
                this.Length = list.Count;
            }
        }

        public void QueueTaskFront(VLockData vd)
        {
            lock (list)
            {
                list.Insert(0, vd);
                this.Length = list.Count;
            }
        }

        public VLockData DeQueueOrAllocate()
        {
            lock (list)
            {
                if (list.Count != 0)
                {
                    VLockData item = list[0];
                    list.RemoveAt(0);
                    this.Length = list.Count;
                    return item;
                }
                // An empty queue allocates a new record instead of returning null, unlike
                // DeQueueTask.
                return new VLockData();
            }
        }

        public void SwapAndFlush(VLockTaskQueue toEmpty)
        {
            // Takes this queue's lock first, then the source's; each moved record is cleared
            // before it is appended to this queue.
            lock (list)
            {
                lock (toEmpty.list)
                {
                    foreach (VLockData li in toEmpty.list)
                    {
                        li.Clear();
                        list.Add(li);
                    }
                    toEmpty.list.Clear();
                    this.Length = list.Count;
                    toEmpty.Length = 0;
                }
            }
        }

        public void Flush(int keepCount)
        {
            lock (list)
            {
                // Drops the oldest first: 5 items with keepCount 2 removes and clears the first 3,
                // and keepCount 0 or less empties the queue.
                while (list.Count > keepCount)
                {
                    VLockData li = list[0];
                    list.RemoveAt(0);
                    li.Clear();
                }
                this.Length = list.Count;
            }
        }

        public VLockData UnLockedAccess(int index)
        {
            // Reads by index without taking the lock; an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            return list[index];
        }

        public VLockData UnLockedRemove(int index)
        {
            VLockData item = list[index];
            list.RemoveAt(index);
            Length = list.Count;
            return item;
        }

        public bool LockedRemove(VLockData vd)
        {
            lock (list)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Compares by reference and removes only the first match.
                    if (list[i] == vd)
                    {
                        list.RemoveAt(i);
                        this.Length = list.Count;
                        return true;
                    }
                }
            }
            return false;
        }

        public long RAMUsage()
        {
            long fileSize = 0;
            lock (list)
            {
                foreach (VLockData item in list)
                {
                    // Sums each record's own estimate while the lock is held.
                    fileSize += item.GetRAMUsage();
                }
            }
            return fileSize;
        }
    }
}
