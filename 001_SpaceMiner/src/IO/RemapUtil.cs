/*
 * Updates loaded items to match the ItemFactory master entries when the save's version string
 * differs from the running assembly's. Each item found by name gets its VoxType and ItemId copied
 * from the master, and containers are searched recursively. The return value reports whether any
 * item changed.
 */
using System;
using System.Linq;
using System.Reflection;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using System.Collections.Generic;
using ZalbeTo;


namespace SpaceMiner.IO
{
    public static class RemapUtil
    {
        private static string _assemblyVersion;
        public static string AssemblyVersion
        {
            get
            {
                if (_assemblyVersion == null)
                {
                    var version = Assembly.GetExecutingAssembly().GetName().Version;
                    _assemblyVersion = String.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
                }
                return _assemblyVersion;
            }
        }

        public static bool RemapItems(IList<BaseItem> items, string version)
        {
            // An exact string match skips the walk entirely and returns false.
            if (version == AssemblyVersion)
                return false;

            return RemapItemsInternal(items);
        }

        private static bool RemapItemsInternal(IList<BaseItem> items)
        {
            bool remapped = false;

            foreach (BaseItem item in items)
            {
                // Items with unknown names are left unchanged, and their contents are not visited
                // either.
                if (ItemFactory.dictionary.ContainsKey(item.Name))
                {
                    BaseItem master = ItemFactory.dictionary[item.Name];
                    VoxelType type = master.VoxType;
                    short id = master.ItemId;

                    if (item.VoxType != type || item.ItemId != id)
                    {
                        remapped = true;
                        item.VoxType = type;
                        item.ItemId = id;
                    }

                    Containment items2 = item as Containment;
                    if (items2 != null)
                    {
                        // ToList copies only the sequence; its entries are the container's own
                        // item objects, so the edits reach them.
                        remapped |= RemapItemsInternal(items2.Items.ToList());
                    }
                }
            }
            return remapped;
        }
    }
}
