/*
 * Lists knight skills by rarity, with four tab buttons for common, advance, rare and epic. Show
 * registers the pane with the controller and requests library data. The controller calls back
 * OnReqKnightSkillLibraryInfo, which shows the pane and selects either the first-time skill's
 * rarity tab or the current tab. Selecting a tab recycles the grid rows and refills them from
 * pooled items, with the FteSkillItem skill placed first. Clicking a row opens the unlock pane and
 * remembers that row, so an unlock result from the controller can update it. Every hide and clean
 * override unregisters from the controller, and the cleaning ones also clear the row cache.
 */
using System;
using System.Collections.Generic;
using static fortress.Constant;
using fortress.Controllers.KnightSkillLib;
using fortress.DataClasses.KnightSkillLib;
using fortress.Views.Common;
using UnityEngine;

namespace fortress.Views.KnightSkillLib
{
	public class KnightSkillLibraryTabPane : NGUIPaneBase, IKnightSkillLibView
	{
		[SerializeField]
		protected KnightSkillLibController KnightSkillController;

		[SerializeField]
		private TabViewBtnCtrl showCommonBtn;

		[SerializeField]
		private TabViewBtnCtrl showAdvanceBtn;

		[SerializeField]
		private TabViewBtnCtrl showRareBtn;

		[SerializeField]
		private TabViewBtnCtrl showEpicBtn;

		[SerializeField]
		private UILabel totalPointLab;

		[SerializeField]
		private NGUIScrollViewExt scrollviewCom;

		[SerializeField]
		private Transform uiGridTf;

		/// <summary>
		/// The highlighted tab; Init sets it to the common tab, so ForceFreshCurList has a tab to
		/// use.
		/// </summary>
		private TabViewBtnCtrl mCurSelectTabBtn;

		/// <summary>
		/// The row whose unlock pane was opened last; OnReqUnlockKnightSkill updates it.
		/// </summary>
		private ItemKnightSkillLib mCurUnlockItem;

		#region Logic

		private void ReqKnightSkillLibraryInfo()
		{
			if (null != this.KnightSkillController) {
				this.KnightSkillController.ReqKnightSkillLibraryInfo ();
			}
		}

		public void OnReqKnightSkillLibraryInfo()
		{
			// base.Show runs here rather than in the Show override, so the pane appears only after
			// the library data has arrived.
			base.Show ();
			//show first
			if (this.KnightSkillController.IsKNSkillFteNotDone() && this.KnightSkillController.FteSkillItem != null) {
				this.ForceShowList ((RareLevel)this.KnightSkillController.FteSkillItem.fteItemRare);
			} else {
				this.ForceFreshCurList ();
			}
		}

		private void ReqUnlockKnightSkill(KnightSkillData skill)
		{
			if (null != this.KnightSkillController) {
				this.KnightSkillController.ReqUnlocknightSkill (skill.gdsData.skillType, skill.gdsData.costSkillPoint);
			}
		}

		public void OnReqUnlockKnightSkill (KNSkillUnlockNetReqData data)
		{
			// Acts only on a successful unlock with a remembered row.
			if (data.isUnlock && this.mCurUnlockItem != null) {
				this.mCurUnlockItem.OnUnlock ();
			}
		}
		#endregion
		#region UI Method
		public override void Init ()
		{
			base.Init ();
			this.InitTabBtnEvt ();
			this.mCurSelectTabBtn = showCommonBtn;
		}

		private void InitTabBtnEvt()
		{
			// Each handler binds its own rarity, so one OnClickTabBtn serves all four tabs.
			this.showCommonBtn.clickAction += (TabViewBtnCtrl clickbtn) => {
				OnClickTabBtn(clickbtn, RareLevel.common);
			};
			this.showAdvanceBtn.clickAction += (TabViewBtnCtrl clickbtn) => {
				OnClickTabBtn(clickbtn, RareLevel.advance);
			};
			this.showRareBtn.clickAction += (TabViewBtnCtrl clickbtn) => {
				OnClickTabBtn(clickbtn, RareLevel.rare);
			};
			this.showEpicBtn.clickAction += (TabViewBtnCtrl clickbtn) => {
				OnClickTabBtn(clickbtn, RareLevel.epic);
			};
		}

		private void ForceShowList(RareLevel rareLv)
		{
			// Deselects the old tab before switching, so only one tab stays highlighted.
			if (this.mCurSelectTabBtn != null) {
				this.mCurSelectTabBtn.IsSelect = false;
			}
			switch (rareLv) {
				case RareLevel.advance:
				mCurSelectTabBtn = showAdvanceBtn;
					break;
				case RareLevel.epic:
				mCurSelectTabBtn = showEpicBtn;
					break;
				case RareLevel.rare:
				mCurSelectTabBtn = showRareBtn;
					break;
			// Covers common and any rarity value not listed above.
			default:
				mCurSelectTabBtn = showCommonBtn;
					break;
			}
			this.mCurSelectTabBtn.IsSelect = true;
			this.mCurSelectTabBtn.ForceClick ();
		}

		private void ForceFreshCurList()
		{
			this.mCurSelectTabBtn.IsSelect = true;
			this.mCurSelectTabBtn.ForceClick ();
		}

		private void OnClickTabBtn(TabViewBtnCtrl clickBtn, RareLevel rareLev)
		{
			if (this.mCurSelectTabBtn != null) {
				this.mCurSelectTabBtn.IsSelect = false;
			} else {
				showAdvanceBtn.IsSelect = false;
				showEpicBtn.IsSelect = false;
				showRareBtn.IsSelect = false;
				showCommonBtn.IsSelect = false;
			}

			this.mCurSelectTabBtn = clickBtn;
			this.mCurSelectTabBtn.IsSelect = true;
			this.ShowSkillLibraryList (rareLev);
		}
		#endregion
		#region UI Event
		private void OnClickUnlockBtn(ItemKnightSkillLib itemCom)
		{
			// Storing the row first lets the later unlock result reach it.
			this.mCurUnlockItem = itemCom;
			this.ShowSkillUnlockPane (itemCom.SkillData);
		}

		private void OnSkillUnlockEnd()
		{
			// Refreshes the point total and rebinds every row from the controller's current data.
			this.totalPointLab.text = this.KnightSkillController.GetTotalPoint().ToString();
			this.RefreshCurListData ();
		}

		private void OnClickSkillItem(ItemKnightSkillLib itemCom)
		{
			this.mCurUnlockItem = itemCom;
			this.ShowSkillUnlockPane (itemCom.SkillData);
		}

		private void EnableUIInput(bool enable)
		{
			// DontRequireReceiver keeps SendMessage from logging an error when no component
			// handles the menu message.
			NGUIMediator.EnableNGUIInput(enable);

			if(null == gameObject)
				return;

			if(enable)
				gameObject.SendMessage("EnableGUIMenu", SendMessageOptions.DontRequireReceiver);
			else
				gameObject.SendMessage("DisableGUIMenu", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Rows come from a shared pool and are reused, so all four delegates are set again on each
		/// add.
		/// </summary>
		private void AddSkillItemToScroll(KnightSkillData skill, bool isFteItem)
		{
			ItemKnightSkillLib item = NGUIItemCacheManager.Instance.GetItem (NGUIItemCacheManager.CacheType.ItemKnightSkillLib, uiGridTf) as ItemKnightSkillLib;
			NGUITools.SetActive (item.gameObject, true);
			item.Init (skill, isFteItem);
			item.OnUnlockDelegate = this.OnClickUnlockBtn;
			item.OnUnlockEndDelegate = this.OnSkillUnlockEnd;
			item.OnClickItemDelegate = this.OnClickSkillItem;
			item.enableUIInputDelegate = this.EnableUIInput;
		}

		private bool TryAddFteItem(RareLevel showingRareLv, out int fteSkillType)
		{
			// fteSkillType stays -1 unless the first-time flow is unfinished, its item exists and
			// its rarity matches the tab; it is set even if GetSkill then fails.
			fteSkillType = -1;
			if (this.KnightSkillController.IsKNSkillFteNotDone() && this.KnightSkillController.FteSkillItem != null && this.KnightSkillController.FteSkillItem.fteItemRare == (int)showingRareLv) {
				fteSkillType = this.KnightSkillController.FteSkillItem.fteItemSkillType;
				KnightSkillData data;
				if (this.KnightSkillController.GetSkill (fteSkillType, out data)) {
					//show fte item
					this.AddSkillItemToScroll (data, true);
				}
			}
			return false;
		}

		/// <summary>
		/// Rows are built in this order: recycle old rows, add the first-time skill, then add the
		/// sorted rest while skipping that type so it shows only once.
		/// </summary>
		private void ShowSkillLibraryList(RareLevel rareLev)
		{
			if (null == this.KnightSkillController) {
				return;
			}
				
			this.RecycleSkillItem ();
			int fteType = -1;
			TryAddFteItem (rareLev, out fteType);
			List<KnightSkillData> skills;
			if (this.KnightSkillController.GetSkillsByRare (rareLev, out skills)) {
				skills.Sort ((KnightSkillData item1, KnightSkillData item2) => {
					// Sorts by ascending skillType; for example, types 7, 3, 5 become 3, 5, 7.
					return item1.gdsData.skillType < item2.gdsData.skillType ? -1 : 1;
				});
				foreach (var skill in skills) {
					if (skill.gdsData.skillType == fteType) {
						continue;
					}
					this.AddSkillItemToScroll (skill, false);
				}
			}

			// Scrolls back to the start for the new list.
			scrollviewCom.ResetPosition ();

			this.totalPointLab.text = this.KnightSkillController.GetTotalPoint().ToString();
			} 

		public void RefreshCurListData()
		{
			// A row whose skill the controller no longer finds keeps its old data; rebound rows
			// are marked as not first-time rows.
			for (int i = uiGridTf.childCount - 1; i >= 0; i--) {
				ItemKnightSkillLib item = uiGridTf.GetChild (i).GetComponent<ItemKnightSkillLib> ();
				KnightSkillData data;
				if (this.KnightSkillController.GetSkill (item.SkillData.gdsData.skillType, out data)) {
					item.Init (data, false);
				}
			}
		}

		private void RecycleSkillItem()
		{
			// Walks from the last child down, so indices stay valid if recycling detaches
			// children.
			for (int i = uiGridTf.childCount - 1; i >= 0; i--) {
				NGUIItemCacheManager.Instance.RecycleItem (NGUIItemCacheManager.CacheType.ItemKnightSkillLib, uiGridTf.GetChild (i).GetComponent<NGUIItem> ());
			}
		}

		public void ShowSkillUnlockPane(KnightSkillData skillData)
		{
			// The point total falls back to 0 when no controller is set.
			KNSkillUnLockPaneInitData unlockData = new KNSkillUnLockPaneInitData () {
				totalPoint = this.KnightSkillController == null ? 0 : this.KnightSkillController.GetTotalPoint (),
				skill = skillData,
				knightSkillLibController = KnightSkillController
			};
			NGUIMenuPane unlockedPane = MenuMgrCS.getInstance ().GetCurNGUIMenu ();
			// If the unlock pane is already on top, it is reinitialized in place instead of being
			// pushed a second time.
			if (unlockedPane != null && unlockedPane.MenuName == "KnightSkillUnlockPane") {
				unlockedPane.HideImmediately ();
				unlockedPane.InitWithObject (unlockData);
				unlockedPane.Show ();
			} else {
				MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.KnightSkillUnlockPane, unlockData);
			}
		}
		#endregion
		#region Override parent Method
		public override void Show ()
		{
			// base.Show is not called here; OnReqKnightSkillLibraryInfo calls it once the data
			// returns.
			this.KnightSkillController.RegistView (this);
			this.ReqKnightSkillLibraryInfo ();
		}

		public override void Hide ()
		{
			this.KnightSkillController.UnRegistView (this);

			base.Hide ();
		}

		public override void HideImmediately ()
		{
			this.KnightSkillController.UnRegistView (this);

			base.HideImmediately ();
		}

		public override void HideAndClean ()
		{
			// Clears the pooled rows before unregistering, so a later open builds fresh rows.
			NGUIItemCacheManager.Instance.ClearCache (NGUIItemCacheManager.CacheType.ItemKnightSkillLib);
			this.KnightSkillController.UnRegistView (this);

			base.HideAndClean ();
		}

		public override void CleanImmediately ()
		{
			NGUIItemCacheManager.Instance.ClearCache (NGUIItemCacheManager.CacheType.ItemKnightSkillLib);
			this.KnightSkillController.UnRegistView (this);

			base.CleanImmediately ();
		}
		#endregion
	}
}
