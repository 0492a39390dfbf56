/*
 * Keeps a growable array of map points with a count of used slots, guarded by a lock on that
 * array. Points are appended, removed by unique ID, looked up, or copied in bulk by CopyList into
 * another list, such as the snapshot subclass that is then read through Length and UnsafeAccess.
 * The static Flush methods replace the shared instances with empty ones, while Clear empties the
 * shared list in place.
 */
using System;

namespace Prilerel.MiniMapBase
{
    public class MapPointList
    {
        public static MapPointList MapPoints = new MapPointList();
        protected MapPoint[] _mapPoints = new MapPoint[64];
        protected int _position = 0;

        public static void Flush()
        {
            MapPoints = new MapPointList();
        }

        public void AddMapPoint(MapPoint mapPoint)
        {
            lock (_mapPoints)
            {
                // Dynamic array append
                if (_position == _mapPoints.Length)
                {
                    // Grows by 64 slots at a time: adding the 65th point to a new list copies the
                    // 64 existing entries into a 128-slot array.
                    var newArray = new MapPoint[_mapPoints.Length + 64];
                    Array.Copy(_mapPoints, newArray, _mapPoints.Length);
                    _mapPoints = newArray;
                }

                _mapPoints[_position] = mapPoint;

                _position++;

            }
        }

        public void RemoveMapPoint(MapPoint mapPoint)
        {
            lock (_mapPoints)
            {
                for (int i = 0; i < _position; i++)
                {
                    if (_mapPoints[i].UniqueID == mapPoint.UniqueID)
                    {
                        // Moves the last used entry into the matched slot and nulls the old last
                        // slot, so removal needs no shifting but does not keep insertion order.
                        _mapPoints[i] = _mapPoints[_position - 1];
                        _mapPoints[_position - 1] = null;
                        _position--;
                    }
                }
            }
        }

        public void CopyList(MapPointList targetList)
        {
            lock (_mapPoints)
            {
                // The target array is replaced only when it is smaller than the live count; in a
                // larger target, slots past _position keep their old references.
                if (targetList._mapPoints.Length < _position)
                    targetList._mapPoints = new MapPoint[_mapPoints.Length];
                targetList._position = _position;
                Array.Copy(_mapPoints, targetList._mapPoints, _position);
            }
        }

        public MapPoint FindMapPoint(int uniqueID)
        {
            lock (_mapPoints)
            {
                for (int i = 0; i < _position; i++)
                {
                    if (_mapPoints[i].UniqueID == uniqueID)
                        return _mapPoints[i];
                }

                // Returns the first entry whose ID matches, or null when none does.
                return null;
            }
        }

        public static void Clear()
        {
            MapPoints.InternalClear();
        }

        void InternalClear()
        {
            for (int i = 0; i < _mapPoints.Length; i++)
            {
                _mapPoints[i] = null;
            }

            _position = 0;
        }
    }

    // This MapPoint class is used to provide a snapshot which is used in the main thread
    public class MapPointListSnapShot : MapPointList
    {
        public static MapPointListSnapShot _mapPointSnapshot_MainThread = new MapPointListSnapShot();

        public int Length => _position;

        /// <summary>
        /// Reads the array directly, without the lock or a check against Length; only indexes 0 to
        /// Length minus 1 hold copied points.
        /// </summary>
        public MapPoint UnsafeAccess(int index)
        {
            return _mapPoints[index];
        }

        public static void Flush_SnapShot()
        {
            _mapPointSnapshot_MainThread = new MapPointListSnapShot();
        }
    }
}
