/*
 * Pop-up pane for one knight skill: its icon, name, description and unlock state. It also shows
 * the requirements, as rows of prerequisite skills and needed technologies, plus a skill-point
 * line. OnInitWithData passes KNSkillUnLockPaneInitData to InitData, which fills the fields and
 * builds the condition rows from pooled items. InitData must come before Show, because Show uses
 * the controller it stores. Show registers the view, sizes each requirement block to its rows,
 * moves the unlock button below them and sets the pop-up height. The unlock button asks the
 * controller to unlock the skill; a successful result marks the skill unlocked and closes the
 * pop-up.
 */
using System.Collections.Generic;
using static fortress.Constant;
using fortress.DataClasses.KnightSkillLib;
using fortress.Controllers.KnightSkillLib;
using fortress.Views.Common;
using fortress.Views.CommonVO;
using fortress.Views.GameCommonWidgets;
using UnityEngine;

namespace fortress.Views.KnightSkillLib
{
	public class KnightSkillUnlockPane : NGUIPaneBase, IKnightSkillLibView
	{
		[SerializeField]
		private UILabel titleLab;
		[SerializeField]
		private UILabel skillNameLab;
		[SerializeField]
		private UILabel skillDescLab;

		[SerializeField]
		private UIButton unlockBtn;
		[SerializeField]
		private GameObject unlockedGo;
		[SerializeField]
		private UILabel costPointLab;
		[SerializeField]
		private UILabel totalPointLab;
		[SerializeField]
		private GameObject skillPointInfoGo;

		[SerializeField]
		private Transform preSkillsTf;
		[SerializeField]
		private UIGrid preSkillsGrid;
		[SerializeField]
		private UISprite preSkillsBg;
		[SerializeField]
		private Transform needTechsTf;
		[SerializeField]
		private UIGrid needTechsGrid;
		[SerializeField]
		private UISprite needTechsBg;
		[SerializeField]
		private UITable conditionsTable;

		[SerializeField]
		private GameObject isUniqueDecoGo;
		[SerializeField]
		private GameObject notUniqueDecoGo;

		[SerializeField]
		private Transform panePosOffsetTf;
		[SerializeField]
		private NGUIPopMenuPane popMenuPane;

		[SerializeField]
		private GameObject skillIconPrefab;
		private SkillIcon mSkillIcon;

		private KnightSkillData mSkill;
		private KnightSkillLibController mKnightSkillController;

		private bool mIsUnlocked = false;
		private bool mIsUnique = false;

		/// <summary>
		/// Swaps the unlock button and point info for the unlocked marker, or the other way round.
		/// </summary>
		private bool IsUnlocked {
			set {
				mIsUnlocked = value;
				if (mIsUnlocked) {
					NGUITools.SetActive (this.unlockBtn.gameObject, false);
					NGUITools.SetActive (this.skillPointInfoGo, false);
					NGUITools.SetActive (this.unlockedGo, true);
				} else {
					NGUITools.SetActive (this.unlockBtn.gameObject, true);
					NGUITools.SetActive (this.skillPointInfoGo, true);
					NGUITools.SetActive (this.unlockedGo, false);
				}
			}
		}

		/// <summary>
		/// Unique skills show their own decoration and move the title to -42, against -48
		/// otherwise.
		/// </summary>
		private bool IsUnique {
			get {
				return mIsUnique;
			}
			set {
				mIsUnique = value;
				if (mIsUnique) {
					NGUITools.SetActive (this.isUniqueDecoGo, true);
					NGUITools.SetActive (this.notUniqueDecoGo, false);
					this.titleLab.transform.localPosition = new Vector3 (0, -42, 0);
				} else {
					NGUITools.SetActive (this.isUniqueDecoGo, false);
					NGUITools.SetActive (this.notUniqueDecoGo, true);
					this.titleLab.transform.localPosition = new Vector3 (0, -48, 0);
				}
			}
		}

		#region Logic
		public void OnReqKnightSkillLibraryInfo()
		{
			
		}

		private void ReqUnlockKnightSkill(KnightSkillData skill)
		{
			if (null != this.mKnightSkillController) {
				this.mKnightSkillController.ReqUnlocknightSkill (skill.gdsData.skillType, skill.gdsData.costSkillPoint);
			}
		}

		public void OnReqUnlockKnightSkill (KNSkillUnlockNetReqData data)
		{
			// Only a successful unlock changes state and closes the pop-up.
			if (data.isUnlock) {
				this.IsUnlocked = true;
				this.popMenuPane.HideAndClean ();
			}
		}
		#endregion
		#region UI Method
		protected override void OnInitWithData (object param)
		{
			// InitData runs before the base call.
			this.InitData (param as KNSkillUnLockPaneInitData);
			base.OnInitWithData (param);
		}

		private void SetSkillNameColor(RareLevel rareLv)
		{
			// Any other rarity value leaves the name color as it was.
			switch (rareLv) {
			case RareLevel.common:
				this.skillNameLab.color = RareLevColor.common;
				break;
			case RareLevel.advance:
				this.skillNameLab.color = RareLevColor.advance;
				break;
			case RareLevel.rare:
				this.skillNameLab.color = RareLevColor.rare;
				break;
			case RareLevel.epic:
				this.skillNameLab.color = RareLevColor.epic;
				break;
			}
		}

		public void InitData(KNSkillUnLockPaneInitData data)
		{ 
			this.mSkill = data.skill;

			InitSkillIcon (new SkillInfoViewObject () {
				skillID = (GeneralSkillState)mSkill.gdsData.skillType,
				skillLevel = -1,
				skillRare = mSkill.gdsData.rare,
				isCanUnlock = true
			});

			this.IsUnlocked = data.skill.isUnlocked;
			this.IsUnique = data.skill.gdsData.isUniq;
			// Stores the controller that Show and the hide overrides use.
			this.mKnightSkillController = data.knightSkillLibController;

			this.skillNameLab.text = NGUIMediator.GetLocalizedString ("KSkill.SkillName_" + data.skill.gdsData.skillType);
			this.SetSkillNameColor ((RareLevel)mSkill.gdsData.rare);
			this.skillDescLab.text = NGUIMediator.GetLocalizedString ("KSkill.SkillDesc_" + data.skill.gdsData.skillType);
			// Recycles the old rows first, so requirements from a previously shown skill do not
			// remain.
			this.RecyItemConditions ();
			bool isEvenRow = false;
			//build condition items
			foreach (var condition in data.skill.conditions) {
				ItemUnlockCondition item = null;
				if (condition.type == UnlockConditionType.KNSkill) {
					item = NGUIItemCacheManager.Instance.GetItem (NGUIItemCacheManager.CacheType.ItemKNSkillUnlockCondition, preSkillsTf) as ItemUnlockCondition;
				} else if (condition.type == UnlockConditionType.Technology) {
					item = NGUIItemCacheManager.Instance.GetItem (NGUIItemCacheManager.CacheType.ItemKNSkillUnlockCondition, needTechsTf) as ItemUnlockCondition;
				}
				if (null != item) {
					NGUITools.SetActive (item.gameObject, true);
					item.Init (condition, isEvenRow);
					isEvenRow = !isEvenRow;
				}
				if (condition.type == UnlockConditionType.skillPoint) {
					// Uses one color tag when the points are enough and another when short; for
					// example, reqValue[0] 5 and totalPoint 3 give the short tag with "3", and the
					// cost label shows "/5".
					totalPointLab.text = (condition.reqValue[0] <= data.totalPoint ? "[265500]" : "[9e0000]") + data.totalPoint;
					costPointLab.text = "/" + condition.reqValue[0];
				}
			}

			InitUIEvt();
		}

		private void InitSkillIcon(SkillInfoViewObject skillInfo)
		{
			//this part is used to set skill icon.
			if (mSkillIcon == null) {
				GameObject iconObj = NGUITools.AddChild (skillDescLab.transform.parent.gameObject, this.skillIconPrefab);
				iconObj.transform.localPosition = new Vector3 (-198f, 0, 0);
				mSkillIcon = iconObj.GetComponent<SkillIcon> ();
				TweenAlpha ta = iconObj.GetComponent<TweenAlpha> ();
				if (ta != null) {
					ta.enabled = false;
				}
			}

			mSkillIcon.Init (skillInfo);
		}

		private void InitUIEvt()
		{
			// Assigns a new list rather than adding to it, so repeated InitData calls do not stack
			// click handlers.
			this.unlockBtn.onClick = new List<EventDelegate> () {
				new EventDelegate (() => {
					if(mSkill != null)
						{
							this.ReqUnlockKnightSkill(mSkill);
						}
				})
			};
			// The button is enabled only when the skill data says it can be unlocked.
			this.unlockBtn.isEnabled = mSkill.isCanUnlock;
		}

		private void RecyItemConditions()
		{
			for (int i = preSkillsTf.childCount - 1; i >= 0; i--) {
				NGUIItemCacheManager.Instance.RecycleItem (NGUIItemCacheManager.CacheType.ItemKNSkillUnlockCondition, preSkillsTf.GetChild (i).GetComponent<NGUIItem> ());
			}
			for (int i = needTechsTf.childCount - 1; i >= 0; i--) {
				NGUIItemCacheManager.Instance.RecycleItem (NGUIItemCacheManager.CacheType.ItemKNSkillUnlockCondition, needTechsTf.GetChild (i).GetComponent<NGUIItem> ());
			}
		}
		#endregion
		#region Override parent Method
		public override void Show ()
		{
			this.mKnightSkillController.RegistView (this);

			base.Show ();
			int bgHeightChange = 0;

			// Each visible block's background is its rows' height plus 8, and it adds that height
			// plus 56 to the offset; for example, rows 100 high give a 108 background and an
			// offset of 164.
			if (preSkillsTf.childCount > 0) {
				NGUITools.SetActive (preSkillsTf.parent.gameObject, true);
				preSkillsGrid.Reposition ();
				preSkillsBg.height = (int)(NGUIMath.CalculateRelativeWidgetBounds (preSkillsBg.transform.parent, preSkillsTf).size.y) + 8;
				bgHeightChange += preSkillsBg.height + 56;
			} else {
				// Empty blocks are hidden, so they add nothing to the offset.
				NGUITools.SetActive (preSkillsTf.parent.gameObject, false);
			}
			if (needTechsTf.childCount > 0) {
				NGUITools.SetActive (needTechsTf.parent.gameObject, true);
				needTechsGrid.Reposition ();
				needTechsBg.height = (int)(NGUIMath.CalculateRelativeWidgetBounds (needTechsBg.transform.parent, needTechsTf).size.y) + 8;
				bgHeightChange += needTechsBg.height + 56;
			} else {
				NGUITools.SetActive (needTechsTf.parent.gameObject, false);
			}
			// Repositions the table after blocks are shown or hidden, so its layout matches the
			// visible blocks.
			conditionsTable.Reposition ();
			Vector3 btnPos = unlockBtn.transform.parent.localPosition;
			// Example: table y -200 with offset 164 puts the button at y -474.
			btnPos.y = conditionsTable.transform.localPosition.y - bgHeightChange - 110;
			unlockBtn.transform.parent.localPosition = btnPos;
			unlockedGo.transform.localPosition = btnPos;
			// Continuing the example: the height is 474 + 110 = 584, and the offset y is 584 / 2 -
			// 14 = 278, using integer division.
			int paneHeightChange = (int)(-btnPos.y + 110);
			panePosOffsetTf.localPosition = new Vector3 (0, paneHeightChange / 2 - 14, 0);
			popMenuPane.SetPopMenuHeigth (paneHeightChange);

			Vector3 pointPos = skillPointInfoGo.transform.localPosition;
			// Centers the point labels: half of their combined printed width plus a 20 gap, moved
			// to the left.
			pointPos.x = -(totalPointLab.printedSize.x + costPointLab.printedSize.x + 20) / 2;
			skillPointInfoGo.transform.localPosition = pointPos;
		}

		public override void Hide ()
		{
			this.mKnightSkillController.UnRegistView (this);

			base.Hide ();
		}

		public override void HideImmediately ()
		{
			this.mKnightSkillController.UnRegistView (this);

			base.HideImmediately ();
		}

		public override void HideAndClean ()
		{
			// Clears the condition row pool before unregistering from the controller.
			NGUIItemCacheManager.Instance.ClearCache (NGUIItemCacheManager.CacheType.ItemKNSkillUnlockCondition);
			this.mKnightSkillController.UnRegistView (this);

			base.HideAndClean ();
		}

		public override void CleanImmediately ()
		{
			NGUIItemCacheManager.Instance.ClearCache (NGUIItemCacheManager.CacheType.ItemKNSkillUnlockCondition);
			this.mKnightSkillController.UnRegistView (this);

			base.CleanImmediately ();
		}
		#endregion
	}
}
