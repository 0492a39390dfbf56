/*
 * Keeps a static set of packed voxel keys, each holding a byte type, so a voxel can be claimed by
 * one caller until it is released. Callers pack a position with GetLockKey, claim it with
 * LockVoxel, read the stored byte with GetLockedValue and release it with UnLockVoxel. Those lock,
 * read and unlock methods take a lock on the shared dictionary, while Flush replaces it with an
 * empty one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;

namespace Prilerel.Primitive
{
    //Класс для блокирования изменения типа вокселей во время перестройки позиции движущегося объекта
    public class VoxelLock
    {
        //Вокселы и их типы на начало расчета трансфомации
        private static Dictionary<long, byte> _lockDictionary = new Dictionary<long, byte>();

        //Получение ключа 
        public static long GetLockKey(Vector3i vox)
        {
            // X>>4 goes into bits 40-55, Z>>4 into bits 24-39, Y's low 8 bits into bits 8-15, X's
            // low nibble into bits 4-7 and Z's low nibble into bits 0-3. Example: (X 35, Y 10, Z
            // 18) gives 2<<40 + 1<<24 + 2560 + 48 + 2.
            long key = (((((long)vox.X >> 4) & 0xFFFF) << 40) + ((((long)vox.Z >> 4) & 0xFFFF) << 24) + ((((long)vox.Y & 0x000000FF) << 8)) + (((vox.X & 0x0f) << 4)) + ((vox.Z & 0x0f)));
            return key;
        }

        public static Vector3i UnpackLockKey(long key)
        {
            Vector3i vox =new Vector3i();
            // Reverses GetLockKey: the example key yields X 2*16+3 = 35, Z 1*16+2 = 18 and Y 10. A
            // Y outside 0-255 does not come back unchanged.
            vox.X = (int)(((key >> 40) << 4) + ((key & 0xF0) >> 4));
            vox.Z = (int)((((key >> 24) & 0xFFFF) << 4) + ((key & 0x0f)));
            vox.Y = (int)((key >> 8) & 0xFF);
            return vox;
        }

        public static bool LockVoxel(long voxKey)
        {
            lock (VoxelLock._lockDictionary)
            {
                byte t;
                if (_lockDictionary.TryGetValue(voxKey, out t))
                {
                    return false;
                }
                // A voxel that is already held returns false. Otherwise the stored type is the
                // default 0 left in t by the failed lookup.
                _lockDictionary[voxKey] = t;
            }
            return true;
        }

        public static bool LockVoxel(long voxKey, byte oldType)
        {
            lock (VoxelLock._lockDictionary)
            {
                byte t;
                if (_lockDictionary.TryGetValue(voxKey, out t))
                {
                    return false;
                }
                _lockDictionary[voxKey] = oldType;
            }
            return true;
        }

        public static bool GetLockedValue(long voxKey, out byte oldType)
        {
            bool result;
            lock (VoxelLock._lockDictionary)
            {
                result = _lockDictionary.TryGetValue(voxKey, out oldType);
            }
            return result;
        }

        public static void UnLockVoxel(long voxKey)
        {
            lock (VoxelLock._lockDictionary)
            {
                byte t;
                if (_lockDictionary.TryGetValue(voxKey, out t))
                {
                    _lockDictionary.Remove(voxKey);
                }
            }
        }

        public static void Flush()
        {
            VoxelLock._lockDictionary = new Dictionary<long, byte>();
        }
    }

}
