/*
 * Keeps one global MapPointSystem in a static field; Flush replaces it with a new instance whose
 * id counter starts at zero, then calls the flush methods on MapPointListSnapShot and
 * MapPointList.
 */
using Prilerel;

namespace Prilerel.MiniMapBase
{
    public class MapPointSystem
    {
        //Contains a unique ID for the Trackers.
        protected int _mpUniqueID;

        public MapPointSystem()
        {
            this._mpUniqueID = 0;
        }

        public static MapPointSystem MapPointManager = new MapPointSystem();


        public static void Flush()
        {
            MapPointManager = new MapPointSystem();
            MapPointListSnapShot.Flush_SnapShot();
            MapPointList.Flush();
        }
    }
}
