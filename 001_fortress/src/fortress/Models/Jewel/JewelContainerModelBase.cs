/*
 * Keeps the player's jewel stacks in a map from jewel ID to stack, created lazily through the
 * overridable ReloadJewelMap, and tells observers when a stack is added, changed or removed. The
 * public AddJewel and DestoryJewel only forward to virtual Do methods, so a subclass can change
 * the bookkeeping while reusing the notify helpers.
 */
using System;
using System.Collections.Generic;
using fortress.Models.Jewel.GDS;

namespace fortress.Models.Jewel
{
	public class JewelContainerModelBase : IJewelContainerModel
	{
		/// <summary>
		/// Returns the map's live Values view, not a copy, so later adds and removals show through
		/// it.
		/// </summary>
		public IEnumerable<JewelUserData> GetJewelUserDataList()
		{
			if (jewelMap == null)
				ReloadJewelMap();
			return jewelMap.Values;
		}

		protected Dictionary<int, JewelUserData> jewelMap;

		List<IJewelContainerModelObserver> observerList=new List<IJewelContainerModelObserver>();

		protected JewelContainerModelBase()
		{
		}

		protected virtual void Init()
		{
		}

		public void RegisterObserver(IJewelContainerModelObserver observer)
		{
			if (!observerList.Contains(observer))
				observerList.Add(observer);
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
				jewelMap=new Dictionary<int, JewelUserData>();
		}

		protected virtual JewelUserData DoAddJewel(int jewelId, int count)
		{
			if (count > 0) {
				if (jewelMap == null)
					ReloadJewelMap();
				if (jewelMap.ContainsKey(jewelId)) {
					jewelMap[jewelId].count+=count;
					NotifyUpdateJewelUserData(jewelMap[jewelId]);
				} else {
					var jewelData=JewelGDS.Instance().GetJewelData(jewelId);
					if (jewelData != null) {
						jewelMap[jewelId]=new JewelUserData(jewelData, count);
						NotifyAddJewelUserData(jewelMap[jewelId]);
					}
				}
				// Returns a copy so callers cannot change the stored count; the copy still shares
				// the same JewelData. Example: holding 3 and adding 2 stores 5, notifies an update
				// and returns a copy with count 5.
				return jewelMap[jewelId].Clone() as JewelUserData;
			} else {
				throw new NotSupportedException("Use DestoryJewel to substract item");
			}
		}

		protected virtual bool DoDestoryJewel(int jewelId, int count)
		{
			if (count > 0) {
				if (jewelMap == null)
					ReloadJewelMap();
				if (jewelMap.ContainsKey(jewelId)) {
					var countLeft=jewelMap[jewelId].count - count;
					// Any count at or below zero removes the stack: holding 3 and destroying 5
					// removes it and notifies by ID, while holding 5 and destroying 2 leaves 3 and
					// notifies an update.
					if (countLeft <= 0) {
						jewelMap.Remove(jewelId);
						NotifyDestoryJewelUserData(jewelId);
					} else {
						jewelMap[jewelId].count=countLeft;
						NotifyUpdateJewelUserData(jewelMap[jewelId]);
					}
					return true;
				}
			} else {
				throw new NotSupportedException("Use AddJewel to add item");
			}
			return false;
		}

		protected void NotifyAddJewelUserData(JewelUserData newData)
		{
			foreach (var observer in observerList)
				observer.OnAddJewelUserData(newData);
		}

		protected void NotifyUpdateJewelUserData(JewelUserData newData)
		{
			foreach (var observer in observerList)
				observer.OnUpdateJewelUserData(newData);
		}

		protected void NotifyDestoryJewelUserData(int id)
		{
			foreach (var observer in observerList)
				observer.OnDestoryJewelUserData(id);
		}
	}
}
