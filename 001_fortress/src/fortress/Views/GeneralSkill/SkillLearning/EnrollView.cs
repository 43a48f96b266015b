/*
 * Shows the enrollment choice for skill learning: how many free attempts remain, or the option of
 * using an owned item. Two toggles pick between the free way and the item way. Init must run
 * before SetViewData, because SetViewData initializes the item icon that Init creates. SetViewData
 * fills the labels from the view object and then refreshes the toggles and the enroll button. The
 * chosen option lives in a static field, so it is shared by every instance and stays when new data
 * arrives.
 */
using UnityEngine;
using static fortress.Constant;
using fortress.Views.GeneralSkill.SkillLearning.VO;
using fortress.Views.Common;

namespace fortress.Views.GeneralSkill.SkillLearning
{
	public class EnrollView : MonoBehaviour
	{
		#region attribute
		[SerializeField]
		private UILabel lblFreeTime;
		[SerializeField]
		private UILabel lblFreeTimeReg;
		[SerializeField]
		private UILabel lblItemOwned;

		[SerializeField]
		private UILabel lblItemName;
		[SerializeField]
		private UILabel lblItemDesc;
		[SerializeField]
		private UILabel lblItemCost;

		[SerializeField]
		private UIButton btnBuyItem;
		[SerializeField]
		private UIButton btnEnroll;
		[SerializeField]
		private UIButton btnOpenBook;
		[SerializeField]
		private UIToggle ratio1;

		[SerializeField]
		private UIToggle ratio2;

		public GameObject iconParent;
		public GameObject ItemIconPrefab;
		private ItemIconWidget mItemIcon;

		private SkillEnrollViewObject mObject;

		private SkillLearningController mController;

		public NGUIToogles uiToogles;

		#endregion

		
		/// <summary>
		/// Creates the item icon under iconParent at a fixed position and 0.8 scale, and clears the
		/// controller so that SetController can bind a new one.
		/// </summary>
		public void Init()
		{
			GameObject itemIcon = NGUITools.AddChild (iconParent.gameObject, ItemIconPrefab);
			itemIcon.transform.localPosition = new Vector3 (-166, 328, 0);
			itemIcon.transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
			mItemIcon = itemIcon.GetComponent<ItemIconWidget> ();
			mController = null;
		}

		/// <summary>
		/// Only the first controller after Init is kept; later calls are ignored until Init clears
		/// it again.
		/// </summary>
		public void SetController(SkillLearningController controll)
		{
			if(mController == null)
			{
				mController = controll;
			}
		}

		/// <summary>
		/// Reads the data from the last SetViewData call; mObject is null before that call.
		/// </summary>
		public int GetUseItemID()
		{
			return mObject.itemID;
		}

		/// <summary>
		/// A null object is ignored, so the previous data stays on screen.
		/// </summary>
		public void SetViewData(SkillEnrollViewObject obj)
		{
			if(obj != null)
			{
				mObject = obj;

				string text = NGUIMediator.GetLocalizedString("KSkill.EnrollFreeTime");
				lblFreeTime.text =  string.Format(text, obj.freeTime, obj.totalFreeTime);

				text = NGUIMediator.GetLocalizedString("KSkill.EnrollFreeRecover");
				lblFreeTimeReg.text = string.Format(text, obj.totalFreeTime);

				lblItemOwned.text = Data.getArString("Common.Owned") + ": " + obj.itemOwned;

				lblItemDesc.text = obj.itemDesc;
				// The item name key is built from the ID; for example, itemID 1201 gives
				// "itemName.i1201".
				lblItemName.text = Data.getArString("itemName.i" + obj.itemID);
				lblItemCost.text = obj.itemCost.ToString();
				mItemIcon.init (obj.itemID);
				RefreshRatioBtn ();
				RefreshButton ();
			}
		}

		/// <summary>
		/// Static, so every EnrollView shares it; -1 means no option has been picked yet.
		/// </summary>
		private static int m_curSelect =-1;

		/// <summary>
		/// If neither toggle is on, the previous choice is kept.
		/// </summary>
		public void OnValueChanged()
		{
			if (ratio1.value)
				m_curSelect = 0;
			else if (ratio2.value)
				m_curSelect = 1;
			RefreshButton();
		}


		//GetSkillLearnFlag
		public Constant.LearnFlag GetLearnFlag()
		{
			// Reads the toggles directly rather than m_curSelect; ratio1 wins if both are checked.
			if (this.ratio1.isChecked)
				return LearnFlag.byFree;
			else if(this.ratio2.isChecked)
				return LearnFlag.byMithri;
			else
				return LearnFlag.None;
		}

		public void RefreshRatioBtn()
		{
			// Forces the item option when it was chosen before or no free attempts are left; with
			// freeTime 0 the free toggle's button is also disabled and its label grayed.
			if (m_curSelect == 1 || mObject.freeTime <= 0)
			{
				ratio2.value = true;
				ratio2.isChecked = true;
				ratio1.value = false;
				ratio1.isChecked = false;
				if (mObject.freeTime <= 0)
				{
					UIButton k = ratio1.GetComponent<UIButton>();
					k.isEnabled = false;
					lblFreeTime.color = Color.gray;
				}
			}
			else
			{
				UIButton t = ratio1.GetComponent<UIButton>();
				t.isEnabled = true;
				ratio1.value = true;
				ratio1.isChecked = true;
				ratio2.value = false;
				ratio2.isChecked = false;
			}
		}

		public void RefreshButton()
		{
			// Example: freeTime 2 with choice 0 enables the button; choice 1 with itemOwned 0
			// disables it; choice -1 always disables it.
			if ((mObject.freeTime > 0 && m_curSelect == 0) 
				|| (m_curSelect == 1 && mObject.itemOwned > 0))
			{
				btnEnroll.SetState(UIButtonColor.State.Normal, false);
				btnEnroll.isEnabled = true;
			}
			else
			{
				btnEnroll.SetState(UIButtonColor.State.Disabled, false);
				btnEnroll.isEnabled = false;
			}
		}

		public void OpenBuyItem()
		{
			// Does nothing when no controller has been set.
			if (mController != null)
			{
				mController.BuyItem(mObject.itemID, mObject.itemCost, 1, 0);
			}
		}
	}
}
