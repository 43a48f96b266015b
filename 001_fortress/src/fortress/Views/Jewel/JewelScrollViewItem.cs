/*
 * Shows one jewel entry in a scrollable item list. OnDataChanged casts the base class's itemData
 * to a JewelViewObject, keeps it and calls RefreshView, which fills the icon, count and level
 * labels and toggles the max-level marker and dark mask using JewelCommonLogic. CompareTo hands
 * ordering to JewelViewObjectComparator, while IsItemDataEqual and GetUniqueId identify an entry
 * by its jewel id alone. SetButtonStatus sets the button's localize key to the status name and
 * disables the button only for MaxLevel. RefreshView, GetUniqueId and IsItemDataEqual read the
 * stored jewel data, so data must be set before they run.
 */
using UnityEngine;
using fortress.Models.Jewel;
using Constant;

namespace fortress.Views.Jewel
{	
	public class JewelScrollViewItem : fortress.Views.Common.ItemSelectScrollViewItem
	{	
		[SerializeField]
		private UILabel		count;
		[SerializeField]
		private UILabel		level;
		[SerializeField]
		private UIWidget	maxLevel;
		[SerializeField]
		private UIWidget	darkMask;
		[SerializeField]
		private Color		textColorMaxLevel;
		[SerializeField]
		private Color		textColorUnavailable;
		[SerializeField]
		private Color		textColorAvailable;
		[SerializeField]
		private JewelIconWidget iconWidget;
		
		private JewelViewObject jewelViewObject;
		private ButtonStatus testStatus;
		public enum ButtonStatus {
			Normal,
			Cancel,
			MaxLevel
		}
		
		public JewelViewObject viewObject {
			get {return jewelViewObject;}
		}
		
		public override int CompareTo(fortress.Views.Common.NGUIScrollViewItem other)
		{	
			JewelScrollViewItem compare = other as JewelScrollViewItem;
			
			if(compare == null)
			{
				// Any other item type, including null, gets -1, so this entry sorts before it.
				return -1;
			}
			else
			{
				JewelViewObject rhs = compare.jewelViewObject;
				
				return JewelViewObjectComparator.Compare(jewelViewObject, rhs);
			}
		}
		
		protected override void OnDataChanged()
		{
			// The explicit cast throws if itemData is a non-null object of another type.
			jewelViewObject = (JewelViewObject)itemData;
			
			this.RefreshView();
		}
		
		public override bool IsItemDataEqual(object newItemData)
		{
			JewelViewObject newData = newItemData as JewelViewObject;
			
			// Only the jewel id is compared, so the same jewel with a changed count or level still
			// counts as equal data.
			if(newData != null && newData.jewelData != null && newData.jewelData.id == viewObject.jewelData.id)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public override int GetUniqueId()
		{
			return viewObject.jewelData.id;
		}
		
		public void SetButtonStatus(ButtonStatus status)
		{
			testStatus = status;
			
			NGUILocalize localize = this.button.gameObject.GetComponentInChildren<NGUILocalize>();
			if(localize != null)
			{
				// The key becomes the enum name, for example "Cancel" or "MaxLevel".
				localize.mapKey = status.ToString();
			}
			
			// MaxLevel disables the button. Other statuses enable it again, since entries are
			// reused.
			button.isEnabled = status != ButtonStatus.MaxLevel;
			// Refits the button's collider to its widgets after the state change.
			NGUITools.UpdateWidgetCollider(button.gameObject);
		}
		
		public override void RefreshView()
		{
			if(this.iconWidget != null)
			{
				iconWidget.InitWithJewelData(jewelViewObject.jewelData);
			}

			if(count != null)
			{
				count.text = System.Convert.ToString(viewObject.count);
				count.color = GetTextColor();
			}
			
			// Computed once here and shared by the max-level marker and the mask check below.
			bool isMaxLevel = JewelCommonLogic.IsJewelMaxLevel(jewelViewObject.jewelData);
			
			if(level != null)
			{
				level.text = System.Convert.ToString(viewObject.jewelData.level);
	
				if(maxLevel != null)
				{
					// The max-level marker is only updated when a level label is assigned.
					maxLevel.gameObject.SetActive(isMaxLevel);
				}
			}
			
			if(darkMask != null)
			{
				// The mask shows only when the jewel can neither be upgraded nor is at max level,
				// so a max-level jewel stays undimmed even though it cannot be upgraded.
				darkMask.gameObject.SetActive(!(JewelCommonLogic.CanJewelBeUpgraded(jewelViewObject) || isMaxLevel));
				darkMask.Invalidate(true);
			}
		}
		

		/// <summary>
		/// Max level is checked first, so a max-level jewel always gets the max-level colour
		/// whatever CanJewelBeUpgraded returns.
		/// </summary>
		private Color GetTextColor()
		{
			if(JewelCommonLogic.IsJewelMaxLevel(jewelViewObject.jewelData))
			{
				return textColorMaxLevel;
			}
			else if(!JewelCommonLogic.CanJewelBeUpgraded(jewelViewObject))
			{
				return textColorUnavailable;
			}
			else
			{
				return textColorAvailable;
			}
		}
	}
}
