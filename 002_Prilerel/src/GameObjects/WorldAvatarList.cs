/*
 * Keeps a shared, fixed-size list of world avatars that callers add to, remove from and search
 * while holding a lock on the backing array. The static instance is the shared list. Flush
 * replaces it, and Clear empties it in place. CopyList copies the live entries into another list,
 * such as the snapshot subclass, which exposes the count and indexed reads.
 */
using System;

namespace Prilerel.GameObjects
{
    public class WorldAvatarList
    {
        public static WorldAvatarList WorldAvatars = new WorldAvatarList();

        /// <summary>
        /// Live entries fill indexes 0 to _position-1, and later slots hold null.
        /// </summary>
        protected WorldAvatar[] _worldAvatars = new WorldAvatar[64];
        protected int _position;

        protected byte _playerDown = 5;

        public static void Flush()
        {
            WorldAvatars = new WorldAvatarList();
        }

        public void AddWorldAvatar(WorldAvatar avatar)
        {
            lock (_worldAvatars)
            {
                for (int i = 0; i < _position; i++)
                {
                    // A matching UniqueId means the avatar is already listed, so nothing is added.
                    if (_worldAvatars[i].UniqueId == avatar.UniqueId)
                    {
                        if (avatar.UniqueId != 0 || avatar.Gamer.IsBot != _worldAvatars[i].Gamer.IsBot)
                            return;
                        else
                            return;
                    }
                    else if (avatar.StringTag != null && _worldAvatars[i].StringTag == avatar.StringTag)
                    {
                        // An entry with the same non-null StringTag is replaced in place, so the
                        // count stays the same.
                        _worldAvatars[i] = avatar;
                        return;
                    }
                }

                _worldAvatars[_position] = avatar;
                _position++;
            }
        }

        public void RemoveWorldAvatar(WorldAvatar avatar)
        {
            lock (_worldAvatars)
            {
                for (int i = 0; i < _position; i++)
                {
                    if (_worldAvatars[i].UniqueId == avatar.UniqueId)
                    {
                        if (avatar.UniqueId != 0 || avatar.Gamer.IsBot == _worldAvatars[i].Gamer.IsBot)
                        {
                            // The last live entry moves into the freed slot, which keeps the live
                            // range contiguous but not in order. For example, with three entries,
                            // removing index 0 moves index 2 to index 0 and leaves a count of 2.
                            _worldAvatars[i] = _worldAvatars[_position - 1];
                            _worldAvatars[_position - 1] = null;
                            _position--;
                        }
                    }
                }
            }
        }

        public void CopyList(WorldAvatarList targetList)
        {
            lock (_worldAvatars)
            {
                // Only references in the live range are copied, and target slots past it keep
                // their old contents.
                targetList._position = _position;
                Array.Copy(_worldAvatars, targetList._worldAvatars, _position);
            }
        }

        public WorldAvatar FindAvatar(string stringTag)
        {
            lock (_worldAvatars)
            {
                for (int i = 0; i < _position; i++)
                {
                    if (_worldAvatars[i].StringTag == stringTag)
                        return _worldAvatars[i];
                }
            }

            return null;
        }

        public static void Clear()
        {
            WorldAvatars.ClearAll();
        }

        private void ClearAll()
        {
            for (int i = 0; i < _worldAvatars.Length; i++)
                _worldAvatars[i] = null;

            _position = 0;
        }
    }

    public class WorldAvatarListSnapShot : WorldAvatarList
    {
        public int Length
        {
            get { return this._position; }
        }

        /// <summary>
        /// Reads without taking the lock. The index should be below Length.
        /// </summary>
        public WorldAvatar UnsafeAccess(int index)
        {
            return this._worldAvatars[index];
        }
    }

}
