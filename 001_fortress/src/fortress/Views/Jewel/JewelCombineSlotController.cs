/*
 * Groups the combine-slot widgets into arrays, one layout per required jewel count, plus a result
 * slot. Start collects every slot into one set, deactivates each slot and hides the result icon.
 * Callers then fetch the layout whose length equals the required count, or the slots outside it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace fortress.Views.Jewel
{
	public class JewelCombineSlotController : MonoBehaviour
	{
		#region Slot Array
		[System.Serializable]
		protected class SlotArray
    	{
        	[SerializeField]
        	public UIWidget[] slots;
    	}
		#endregion

		[SerializeField]
	    protected SlotArray[] slotsByRequriedNumber;
		
		[SerializeField]
		protected JewelCombineSlot resultSlot;
		
		private HashSet<UIWidget> allSlotsSet;

		/// <summary>
		/// Returns the first array whose length equals count, or null if no array matches.
		/// </summary>
		public UIWidget[] GetSlotsByCount(int count)
		{
			foreach(SlotArray sa in slotsByRequriedNumber)
			{
				if(sa.slots.Length == count)
				{
					return sa.slots;
				}
			}
			return null;
		}

		/// <summary>
		/// Needs Start to have built allSlotsSet. It returns a new set each call: every slot except
		/// those in the matching layout. For example, with layouts of 2 and 3 distinct slots, count
		/// 2 yields the 3 others. It returns null if no layout matches.
		/// </summary>
		public IEnumerable<UIWidget> GetInvisibleSlotsByCount(int count)
		{
			foreach(SlotArray sa in slotsByRequriedNumber)
			{
				if(sa.slots.Length == count)
				{
					HashSet<UIWidget> hashSetResult = new HashSet<UIWidget>(allSlotsSet);
					foreach(UIWidget widget in sa.slots)
					{
						hashSetResult.Remove(widget);
					}
					
					return hashSetResult;
				}
			}
			return null;
		}
		
		public void HideAllSlots()
		{
			if(allSlotsSet != null)
			{
				foreach(UIWidget widget in allSlotsSet)
				{
					widget.gameObject.SetActive(false);
				}
			}
		}
		
		public IEnumerable<UIWidget> GetAllSlots()
		{
			// Null until Start has run.
			return allSlotsSet;
		}
		
		public JewelCombineSlot GetResultSlot()
		{
			return resultSlot;
		}
		
		void Start ()
		{
			allSlotsSet = new HashSet<UIWidget>();
			foreach(SlotArray sa in slotsByRequriedNumber)
			{
				// Null entries are skipped; a widget listed in several layouts is kept once by the
				// set.
				if(sa == null)
					continue;
				foreach(UIWidget widget in sa.slots)
				{
					allSlotsSet.Add(widget);
					widget.gameObject.SetActive(false);
				}
			}

			if(resultSlot != null)
			{
				resultSlot.HideJewelIcon();
			}
		}
	}
}
