/*
 * Holds jewel stacks in a map keyed by jewel id and tells registered observers about each
 * addition, count change and removal. The public AddJewel and DestoryJewel forward to virtual
 * hooks that subclasses can replace. ReloadJewelMap lazily creates the map before first use, and
 * subclasses may fill it with their own data. Counts must be positive: adding or destroying zero
 * or less throws NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace fortress.Models.Jewel
{
	public class JewelContainerModel : IJewelContainerModel
	{
		private List<IJewelContainerModelObserver> observerList = new List<IJewelContainerModelObserver>();

		protected Dictionary<int, JewelUserData> jewelMap;

		protected JewelContainerModel()
		{
		}

		protected virtual void Init()
		{
		}

		public IEnumerable<JewelUserData> GetJewelUserDataList()
		{
			if (jewelMap == null)
			{
				ReloadJewelMap();
			}
			return jewelMap.Values;
		}

		public void RegisterObserver(IJewelContainerModelObserver observer)
		{
			// Duplicate registrations are ignored, so an observer hears each change once.
			if (!observerList.Contains(observer))
			{
				observerList.Add(observer);
			}
		}

		public void RemoveObserver(IJewelContainerModelObserver observer)
		{
			observerList.Remove(observer);
		}

		public JewelUserData AddJewel(int jewelId, int count)
		{
			return DoAddJewel(jewelId, count);
		}

		public bool DestoryJewel(int jewelId, int count)
		{
			return DoDestoryJewel(jewelId, count);
		}

		protected virtual void ReloadJewelMap()
		{
			if (jewelMap == null)
			{
				jewelMap = new Dictionary<int, JewelUserData>();
			}
		}

		protected virtual JewelUserData DoAddJewel(int jewelId, int count)
		{
			if (count > 0)
			{
				if (jewelMap == null)
				{
					ReloadJewelMap();
				}
				if (jewelMap.ContainsKey(jewelId))
				{
					jewelMap[jewelId].count += count;
					NotifyUpdateJewelUserData(jewelMap[jewelId]);
				}
				else
				{
					// For a new id, the definition comes from the jewel data store; if that lookup
					// returns null, nothing is stored.
					JewelData jewelData = GDS.JewelGDS.Instance().GetJewelData(jewelId);
					if (jewelData != null)
					{
						jewelMap[jewelId] = new JewelUserData(jewelData, count);
						NotifyAddJewelUserData(jewelMap[jewelId]);
					}
				}
				// If no entry was stored above, this indexer throws KeyNotFoundException.
				return jewelMap[jewelId];
			}
			throw new NotSupportedException("Use DestoryJewel to substract item");
		}

		protected virtual bool DoDestoryJewel(int jewelId, int count)
		{
			if (count > 0)
			{
				if (jewelMap == null)
				{
					ReloadJewelMap();
				}
				if (jewelMap.ContainsKey(jewelId))
				{
					// For example, holding 5 and destroying 7 gives remaining -2. The whole stack
					// is removed and observers receive only the id.
					int remaining = jewelMap[jewelId].count - count;
					if (remaining <= 0)
					{
						jewelMap.Remove(jewelId);
						NotifyDestoryJewelUserData(jewelId);
					}
					else
					{
						jewelMap[jewelId].count = remaining;
						NotifyUpdateJewelUserData(jewelMap[jewelId]);
					}
					// Returns true whenever the id was held, even if fewer than count were
					// available.
					return true;
				}
			}
			else
			{
				throw new NotSupportedException("Use AddJewel to add item");
			}
			// Reached only when the id is not in the map.
			return false;
		}

		protected void NotifyAddJewelUserData(JewelUserData newData)
		{
			foreach (IJewelContainerModelObserver observer in observerList)
			{
				observer.OnAddJewelUserData(newData);
			}
		}

		protected void NotifyUpdateJewelUserData(JewelUserData newData)
		{
			foreach (IJewelContainerModelObserver observer in observerList)
			{
				observer.OnUpdateJewelUserData(newData);
			}
		}

		protected void NotifyDestoryJewelUserData(int id)
		{
			foreach (IJewelContainerModelObserver observer in observerList)
			{
				observer.OnDestoryJewelUserData(id);
			}
		}
	}
}
