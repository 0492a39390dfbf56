/*
 * Stores items in a two-level dictionary keyed by position. The outer long key comes from
 * VLockChangeLog.GenerateVLockHashKey and the inner ushort key from GenVLockInternalKey, so one
 * position holds at most one item. Insert, find and remove all derive both keys from a position in
 * the same way.
 */
using System.Collections.Generic;
using SpaceMiner.GameObjects;
using Prilerel.Primitive;

namespace SpaceMiner
{
	public class ItemGrid
	{
		protected Dictionary<long, Dictionary<ushort, BaseItem>> _itemGrid = new Dictionary<long, Dictionary<ushort, BaseItem>>();
		/// <summary>
		/// An item inserted at an occupied position replaces the earlier one. Inner dictionaries
		/// are created on demand.
		/// </summary>
		public virtual void InsertItem(BaseItem item)
		{
			long key = VLockChangeLog.GenerateVLockHashKey(item.Position);
			ushort internalKey = VLockChangeLog.GenVLockInternalKey(item.Position);

			Dictionary<ushort, BaseItem> items;
			if (_itemGrid.TryGetValue(key, out items) == false)
			{
				items = new Dictionary<ushort, BaseItem>();
				_itemGrid[key] = items;
			}

			(items)[internalKey] = item;
		}

		public virtual BaseItem FindItem(Vector3i position)
		{
			BaseItem item;
			long key = VLockChangeLog.GenerateVLockHashKey(position);
			Dictionary<ushort, BaseItem> items;
			if (_itemGrid.TryGetValue(key, out items) == false)
				return null;
			ushort internalKey = VLockChangeLog.GenVLockInternalKey(position);
			items.TryGetValue(internalKey, out item);
			return item;
		}

		/// <summary>
		/// Removes whatever sits at the item's current position, not the item by reference. Inner
		/// dictionaries stay in place even when empty.
		/// </summary>
		public virtual bool RemoveItem(BaseItem item)
		{
			long key = VLockChangeLog.GenerateVLockHashKey(item.Position);
			Dictionary<ushort, BaseItem> items;
			if (_itemGrid.TryGetValue(key, out items))
			{
				ushort internalKey = VLockChangeLog.GenVLockInternalKey(item.Position);
				return items.Remove(internalKey);
			}
			return false;
		}

		/// <summary>
		/// The order follows dictionary enumeration, so no order is guaranteed.
		/// </summary>
		public virtual List<BaseItem> GetAllItemsAsList()
		{
			List<BaseItem> result = new List<BaseItem>();
			foreach (Dictionary<ushort, BaseItem> items in _itemGrid.Values)
				foreach (BaseItem item in items.Values)
					result.Add(item);
			return result;
		}

		/// <summary>
		/// Matches the exact runtime type, so subclasses of type are left out.
		/// </summary>
		public virtual List<BaseItem> GetAllItemsAsList(System.Type type)
		{
			List<BaseItem> result = new List<BaseItem>();
			foreach (Dictionary<ushort, BaseItem> items in _itemGrid.Values)
				foreach (BaseItem item in items.Values)
					if (item.GetType() == type)
						result.Add(item);
			return result;
		}

		public virtual void Clear()
		{
			// Replaces the dictionary instead of emptying it.
			_itemGrid = new Dictionary<long, Dictionary<ushort, BaseItem>>();
		}
	}
}
