/*
 * Holds items read from a save in static lists until a game world exists, then hands them to that
 * world's item manager in one pass. SyncWorldItems does nothing while WorldItems is null or no
 * world is present, so callers can retry later. After a successful pass both lists are set to
 * null, so the items are loaded only once.
 */
using System.Collections.Generic;
using SpaceMiner.GameObjects;
using Prilerel.Primitive;

namespace SpaceMiner
{
    public static class WorldData
    {
        private static List<BaseItem> mWorldItems;
        private static bool mChangedItems;
        private static List<BaseItem> mWorldItems_Dropped;

        public static List<BaseItem> WorldItems
        {
            get { return mWorldItems; }
            set { mWorldItems = value; }
        }

        public static bool ChangedItems
        {
            get { return mChangedItems; }
            set { mChangedItems = value; }
        }

        public static List<BaseItem> WorldItems_Dropped
        {
            get { return mWorldItems_Dropped; }
            set { mWorldItems_Dropped = value; }
        }

        public static void SyncWorldItems()
        {
            // When WorldItems is null the dropped list is skipped as well, even if it has been
            // set.
            if (WorldItems == null) return;
            if( GameWorld.GAMEWORLD != null )
            {
                foreach ( BaseItem item in WorldItems )
                {
                    GameWorld.GAMEWORLD.WorldItems.LoadItem_FromDeserializedList( item );
                    
                }
                if( WorldItems_Dropped != null )
                {
                    foreach( BaseItem item in WorldItems_Dropped )
                    {
                        // Each dropped item gets its integer grid Position from the stored float
                        // position before it is loaded.
                        item.Position = new Vector3i( item.fPosition );
                        GameWorld.GAMEWORLD.WorldItems.LoadDroppedItem_FromDeserializeList( item );
                    }
                }

                // Clearing both lists makes any later call return immediately.
                WorldItems = null;
                WorldItems_Dropped = null;
            }
        }
    }
}
