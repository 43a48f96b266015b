/*
 * Controls the general skill-learning pane and sits between SkillLearningModel and
 * SkillLearningView, turning model data and KnightSkillGDS static entries into view objects with
 * localized text. Init registers the model's result callbacks and then calls Initialize. The view
 * stays hidden until the model reports init success, and a failed init hides it again. Request
 * methods pass player actions straight to the model, and the matching OK callbacks tell the view
 * to refresh. BuyItem records which sub-view asked, so OnBuyItemOk refreshes the right one. The
 * Build methods read the model's current lists each time they are called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress.Models.GeneralSkill.SkillLearning;
using fortress.Views.GeneralSkill.SkillLearning.VO;
using fortress.Views.GeneralSkill;
using fortress.Views.Common;
using fortress.Views.GeneralSkill.SkillLearning;
using GDS_KnightSkill_Protocol;

namespace fortress.Views.GeneralSkill.SkillLearning {
	public class SkillLearningController : NGUIPaneBase {

		[SerializeField]
		private SkillLearningModel model;
		[SerializeField]
		private SkillLearningView view;

		/// <summary>
		/// Set only by the model's init callbacks; Show uses it to keep the view hidden until data
		/// has arrived.
		/// </summary>
		private bool isModelInitOK = false;

		/// <summary>
		/// Set by BuyItem and read by OnBuyItemOk: 0 refreshes the enroll view, 1 refreshes the
		/// upgrade view, and any other value refreshes nothing.
		/// </summary>
		private int curViewID = 0;

		private GeneralViewObject viewObject;

		private void Awake() {
			// Uses the inherited initialized flag, so the view starts inactive unless the pane was
			// already initialized.
			if (view != null && !initialized) {
				view.gameObject.SetActive(false);
			}
		}

		public override void Show() {
			base.Show();
			// base.Show runs first, and the view is then forced inactive again if the model has
			// not yet reported success.
			if (!isModelInitOK && view != null) {
				view.gameObject.SetActive(false);
			}
		}

		public override void Init() {
			// Makes Init idempotent, so a second call cannot register the model callbacks twice.
			if (initialized) {
				return;
			}

			base.Init();

			// Without a model, base initialization still runs, but no callbacks are registered and
			// the view stays hidden.
			if (model == null) {
				return;
			}
			// All callbacks are registered before Initialize, so the model's success or failure
			// report reaches this controller.
			model.RegisterOnInitOK(OnModelInitOK, true);
			model.RegisterOnInitFailed(OnModelInitFailed, true);
			model.RegisterLearnSkillOK(OnLearnOK, true);
			model.RegisterConfirmEnrollSkillOK(OnConfirmEnrollOK, true);
			model.RegisterCancelEnrollSkillOK(OnCancelEnrollOK, true);
			model.RegisterUpgradeSkillOK(OnUpgradeOK, true);
			model.RegisterBuyItemOK(OnBuyItemOk, true);
			model.Initialize();
		}

		public void ReqLearnSkill(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLV, Constant.LearnFlag type) {
			model.RequestLearnSkill(generalID, slotID, skillID, skillLV, type);
		}

		public void ReqLearnSkillByBook(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLV, int bookID) {
			model.ReqLearnSkillByBook(generalID, slotID, skillID, skillLV, bookID);
		}

		public void ReqUpgradeSkill(int generalID, int slotID, int itemID, int itemCost) {
			model.ReqUpgradeSkill(generalID, slotID, itemID, itemCost);
		}

		public void OnInitWithData(object obj) {
			// obj must be a boxed int; any other type makes the unboxing cast throw
			// InvalidCastException.
			model.InitWithData((int)obj);
		}

		private void OnModelInitOK() {
			isModelInitOK = true;
			view.gameObject.SetActive(true);
			// The full general list is rebuilt from the model once init succeeds.
			RefreshView(BuildViewObject());
		}

		private void OnModelInitFailed() {
			isModelInitOK = false;
			view.gameObject.SetActive(false);
		}

        private void OnLearnOK()
        {
			view.EnrollOK();
		}

		public void ConfirmEnrollSkill() {
			model.RequesrConfirmEnrollSkill();
		}

		public void CancelEnrollSkill() {
			model.RequesrCancelEnrollSkill();
		}

		private void OnCancelEnrollOK() {
		}

        private void OnConfirmEnrollOK()
        {
            string skillName = string.Empty;
            string strMsg = string.Empty;
            PB_GDS_KnightSkill skillinfo;
            // Looks up static data for the newly enrolled skill. If the lookup fails, skillName
            // stays empty and the toast is still shown with an empty name.
            if (KnightSkillGDS.Instance.GetSkillDataBySkillType((int)model.GetEnrollSkill().newSkill.skillID, out skillinfo))
            {
                skillName = NGUIMediator.GetLocalizedString("KSkill.SkillName_" + skillinfo.skillType);
            }
            strMsg = string.Format(NGUIMediator.GetLocalizedString("KSkill.ToasterLearn"), skillName);
            SingletonMonoBehaviour<GUICommon>.Instance.ToastMsg(strMsg);   
            if (view != null)
            {
                view.ConfirmEnrollOK();
            }
        }

		private void OnUpgradeOK(int skillID, int skillLv) {
			if (view != null) {
				view.UpgradeOK();
			}
		}

		private void RefreshView(GeneralViewObject vo) {
			if (view != null) {
				viewObject = vo;
				view.InitWithViewObject(viewObject);
			}
		}

		public void BuyItem(int itemID, int cost, int buyNum, int viewID) {
			// Stored before the request so the OK callback can tell which sub-view to refresh.
			curViewID = viewID;
			model.BuyItem(itemID, cost, buyNum, viewID);
		}

		public void PushInGameHelp() {
			model.PushInGameHelp();
		}

		private void OnBuyItemOk() {
			if (view != null) {
				if (curViewID == 0) {
					view.RefreshEnrollView();
				} else if (curViewID == 1) {
					view.RefreshUpgradeView();
				}
			}
		}

		//当前武将当前学习的技能
		public SkillCompareViewObject BuildSkillCompareObject() {
			SkillCompareViewObject vo = new SkillCompareViewObject();
			// Old and new skill fields are copied from the model's enroll record. Name,
			// description and rarity stay at their defaults when a skill has no static data.
			EnrollSkill enrollSkill = model.GetEnrollSkill();
			vo.oldSkill.skillID = enrollSkill.oldSkill.skillID;
			vo.oldSkill.skillLevel = enrollSkill.oldSkill.skillLV;
			PB_GDS_KnightSkill skillinfo;
			if (KnightSkillGDS.Instance.GetSkillDataBySkillType((int)vo.oldSkill.skillID, out skillinfo)) {
				vo.oldSkill.skillName = NGUIMediator.GetLocalizedString("KSkill.SkillName_" + skillinfo.skillType);
				vo.oldSkill.skillDesc = NGUIMediator.GetLocalizedString("KSkill.SkillDesc_" + skillinfo.skillType);
				vo.oldSkill.skillRare =  skillinfo.rare;
			}
			vo.newSkill.skillID = enrollSkill.newSkill.skillID;
			vo.newSkill.skillLevel = enrollSkill.newSkill.skillLV;
			PB_GDS_KnightSkill skillinfoNew;
			if (KnightSkillGDS.Instance.GetSkillDataBySkillType((int)vo.newSkill.skillID, out skillinfoNew)) {
				vo.newSkill.skillName = NGUIMediator.GetLocalizedString("KSkill.SkillName_" + skillinfoNew.skillType);
				vo.newSkill.skillDesc = NGUIMediator.GetLocalizedString("KSkill.SkillDesc_" + skillinfoNew.skillType);
				vo.newSkill.skillRare = skillinfoNew.rare;
			}
			return vo;
		}
		//单个武将信息
		public SingleGeneralViewObject BuildSingleObject(int generalID) {
			SingleGeneralViewObject vo = new SingleGeneralViewObject();
			// Builds the whole list and returns the entry whose knightId matches. When none
			// matches, an empty object is returned instead of null.
			GeneralViewObject gvo = BuildViewObject();
			for (int i = 0;i < gvo.generalObjList.Count; i ++) {
				SingleGeneralViewObject temp = gvo.generalObjList[i];
				if (temp.knight.knightId == generalID) {
					return temp;
				}
			}
			return vo;
		}
		//武学界面所有武将信息
		public GeneralViewObject BuildViewObject() {
			GeneralViewObject vo = new GeneralViewObject();
			vo.generalObjList = new List<SingleGeneralViewObject>();
			// curIndex stays 0 when curKnightID is not in the list; if several entries match, the
			// last one wins.
			vo.curKnightID = model.GetCurKnightID();
			vo.curIndex = 0;
			IList<GeneralSkillInfo> lstSkillInfo = model.GetGeneralList();
			for (int i = 0; i < lstSkillInfo.Count; i++) {
				SingleGeneralViewObject svo = new SingleGeneralViewObject();
				svo.knight.scrollIndex = i;
				svo.knight.scrollLength = lstSkillInfo.Count;
				svo.knight.knightId = lstSkillInfo[i].general.knightId;
				if (vo.curKnightID == svo.knight.knightId) {
					vo.curIndex = i;
				}
				svo.knight.starLv = lstSkillInfo[i].general.starLv; 
				svo.knight.knightName = lstSkillInfo[i].general.knightName; 
				svo.knight.kID = lstSkillInfo[i].general.kId; 
				svo.knight.knightLevel = lstSkillInfo[i].general.knightLevel; 
				svo.knight.attackNum = lstSkillInfo[i].general.attackNum; 
				svo.knight.lifeNum = lstSkillInfo[i].general.lifeNum; 
				svo.knight.speedNum = lstSkillInfo[i].general.speedNum; 
				svo.knight.troopNum = lstSkillInfo[i].general.troopNum; 
				// Always sized to MAX_GENERAL_SKILL_NUM. Slots past the model's skill list stay
				// null, and a model list longer than this constant would throw
				// IndexOutOfRangeException.
				svo.skillList = new SlotInfo[Constant.MAX_GENERAL_SKILL_NUM];
				for (int j = 0; j < lstSkillInfo[i].skillList.Length; j ++) {
					svo.skillList[j] = new SlotInfo();
					svo.skillList[j].skill.skillID = lstSkillInfo[i].skillList[j].skillID;
					svo.skillList[j].skill.skillLevel = lstSkillInfo[i].skillList[j].skillLV;
					// The unlock level depends only on the slot position j, not on the general.
					svo.skillList[j].lockLv= model.GetSlotUnlockLv(j);

					PB_GDS_KnightSkill skillinfo;
					// Rarity is set only when the static lookup succeeds and returns a non-null
					// entry.
					if (KnightSkillGDS.Instance.GetSkillDataBySkillType((int)lstSkillInfo[i].skillList[j].skillID, out skillinfo) && skillinfo != null) {
						svo.skillList[j].skill.skillRare = skillinfo.rare;
					}
				}
				svo.knight.curExp = lstSkillInfo[i].general.curExp; 
				svo.knight.nextExp = lstSkillInfo[i].general.nextExp; 
				vo.generalObjList.Add(svo);
			}
			return vo;
		}
		//待学界面数据
		public SkillEnrollViewObject BuildSkillEnrollObject() {
			SkillEnrollViewObject vo = new SkillEnrollViewObject();
			LearnChance lc = model.GetEnrollChance();
			vo.freeTime = lc.leftTime; 
			vo.totalFreeTime = lc.totalTime;
			vo.itemID = lc.itemID;
			// Item description text is read through Data.getArString with key "itemDesc.i" plus
			// the item id, unlike the other builders that use NGUIMediator.
			vo.itemDesc = Data.getArString("itemDesc.i" + lc.itemID);
			vo.itemOwned = lc.itemOwned;
			vo.itemCost = lc.itemCost;
			return vo;
		}
		//升级技能列表数据
		public UpgradeScrollViewObject BuildUpgradeScrollObject() {
			UpgradeScrollViewObject vo = new UpgradeScrollViewObject();
			IList<ItemInfo> lstItemInfo = model.GetUpgradeScroll();
			for (int i = 0; i < lstItemInfo.Count; i ++) {
				UpgradeItemViewObject item = new UpgradeItemViewObject();
				item.itemID = lstItemInfo[i].itemID; 
				item.itemName = NGUIMediator.GetLocalizedString("itemName.i" + item.itemID);
				item.itemDesc = NGUIMediator.GetLocalizedString("itemDesc.i" + item.itemID);
				item.ownNum = lstItemInfo[i].itemOwn;
				item.limit = lstItemInfo[i].limit;
				vo.itemList.Add(item);
			}
			return vo;
		}

		/// <summary>
		/// Returns -1 when no general in the model list has this id.
		/// </summary>
		public int GetGeneralStar(int generalID) {
			IList<GeneralSkillInfo> lstSkillInfo = model.GetGeneralList();
			for (int i = 0; i < lstSkillInfo.Count; i++) {
				if (generalID == lstSkillInfo[i].general.knightId) {
					return lstSkillInfo[i].general.starLv;
				}
			}
			return -1;
		}

		public SkillInfoPopViewObject BuildeSkillInfoObject(Constant.GeneralSkillState skillID, int skillLv, int starLv) {
			SkillInfoPopViewObject vo = new SkillInfoPopViewObject();
			// Empty and Locked states return a blank object with none of its fields filled.
			if (skillID == Constant.GeneralSkillState.Empty || skillID == Constant.GeneralSkillState.Locked) {
				return vo;
			}	
			vo.skillID = skillID;
			vo.skillLevel = skillLv;
			vo.curStar = starLv;
			int starEffectNum = 0;
			PB_GDS_KnightSkill skillinfo;
			if (KnightSkillGDS.Instance.GetSkillDataBySkillType((int)skillID, out skillinfo) && skillinfo != null) {
				vo.skillRare = skillinfo.rare;
				vo.name = NGUIMediator.GetLocalizedString("KSkill.SkillName_" + skillinfo.skillType);
				vo.desc = NGUIMediator.GetLocalizedString("KSkill.SkillDesc_" + skillinfo.skillType);
				vo.bUnique = skillinfo.isUniq;

				List<PB_GDS_KnightSkill.Effect> listEffect = skillinfo.skillEffects;
				// skillLv is 1-based: level 1 reads skillEffects[0]. It must be at least 1 and no
				// more than the number of effect entries.
				List<PB_GDS_KnightSkill.Effect.Definition> listDEF = listEffect[skillLv - 1].effectDetails;
				// Holds five star descriptions; a starEffects list longer than five would overflow
				// this array.
				vo.starEffects = new string[5];
				List<int> listStarEffect = skillinfo.starEffects;
				// Picks the bonus for the given star level from index starLv - 1. For example,
				// with starEffects [50, 100] and starLv 2 the bonus is 100. A starLv of 0, or one
				// beyond the list, leaves the bonus at 0.
				for (int i = 0; i < listStarEffect.Count; i ++) {
					if (starLv == i + 1) {
						starEffectNum = listStarEffect[i];
						break;
					}
				}
				KArray param = new KArray(listDEF.Count);
				for (int i = 0; i < listDEF.Count; i ++) {
					// Stored values are tenths, and the star bonus is in thousandths. For example,
					// val 150 with bonus 100 gives 15 × 1.1 = 16.5.
					param[i] = listDEF[i].val/10.0f * (1 + (float)starEffectNum / 1000.0f);
				}

				string strEffect = NGUIMediator.GetLocalizedString("KSkill.SkillDetail_" + skillinfo.skillType);
				vo.effect = Data.getArString(strEffect, param);
				//star effect
				string strSEffect = NGUIMediator.GetLocalizedString("KSkill.SkillDetail_LH_" + skillinfo.skillType);
				for (int i = 0; i < listStarEffect.Count; i ++) {
					KArray gSArray = new KArray(listDEF.Count);
					for (int j = 0; j < listDEF.Count; j ++) {
						int temp = listStarEffect[i];
						// Each star tier shows only its bonus share. For example, val 150 with
						// tier value 100 gives 15 × 0.1 = 1.5.
						gSArray[j] = (listDEF[j].val/10.0f) * (temp / 1000.0f);
					}
					vo.starEffects[i] = Data.getArString(strSEffect, gSArray);
				}
			}
			return vo;
		}

		public HashObject BuildAcdemyInfo() {
			return model.BuildAcdemyInfo();
		}
		//技能书ID转化为技能ID
		public Constant.GeneralSkillState GetSkillIDByBook(int bookID) {
			// Scans every static skill entry and returns the type of the first one whose book
			// matches, or Empty if none does.
			Dictionary<int, PB_GDS_KnightSkill>.Enumerator it = KnightSkillGDS.Instance.GetDataEnumerator();
			while (it.MoveNext()) {
				int skillBookID = it.Current.Value.skillBook;
				if (skillBookID == bookID) {
					return (Constant.GeneralSkillState)it.Current.Value.skillType;
				}
			}
			return Constant.GeneralSkillState.Empty;
		}
		//获取技能书品质
		public int GetSkillBookRare(int bookID) {
			Dictionary<int, PB_GDS_KnightSkill>.Enumerator it = KnightSkillGDS.Instance.GetDataEnumerator();
			while (it.MoveNext()) {
				int skillBookID = it.Current.Value.skillBook;
				if (skillBookID == bookID) {
					return it.Current.Value.rare;
				}
			}
			// A book that no skill references reports rarity 1.
			return 1;
		}

		public string GetSkillName(Constant.GeneralSkillState skillID) {
			PB_GDS_KnightSkill skillinfo;
			if (KnightSkillGDS.Instance.GetSkillDataBySkillType((int)skillID, out skillinfo) && skillinfo != null) {
				return NGUIMediator.GetLocalizedString("KSkill.SkillName_" + skillinfo.skillType);
			}
			return string.Empty;
		}

		public BookListViewObject BuildBooListObj() {
			BookListViewObject vo = new BookListViewObject();
			IList<ItemInfo> lstItem = model.GetBookList();
			for (int i = 0; i < lstItem.Count; i ++) {
				BookItemViewObject item = new BookItemViewObject();
				item.bookID = lstItem[i].itemID;
				item.bookName = NGUIMediator.GetLocalizedString("itemName.i" + item.bookID);
				item.bookDesc = NGUIMediator.GetLocalizedString("itemDesc.i" + item.bookID);
				item.ownNum = lstItem[i].itemOwn;
				// Each book triggers its own full scan of the static skill table.
				item.rare = GetSkillBookRare(item.bookID);
				vo.bookList.Add(item);
			}
			return vo;
		}
		//升级界面数据
		public SkillUpgradeObject BuildSkillUpgradeObject(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLv) {
			SkillUpgradeObject vo = new SkillUpgradeObject();
			if (skillID == Constant.GeneralSkillState.Empty ||skillID == Constant.GeneralSkillState.Locked) {
				return vo;
			}	
			vo.skillID = skillID;
			PB_GDS_KnightSkill skillinfo;
			if (KnightSkillGDS.Instance.GetSkillDataBySkillType((int)skillID, out skillinfo)) {
				vo.skillName = NGUIMediator.GetLocalizedString("KSkill.SkillName_" + skillinfo.skillType);
				vo.skillDesc = NGUIMediator.GetLocalizedString("KSkill.SkillDesc_" + skillinfo.skillType);
				vo.curLevel = skillLv;
				vo.skillRare = skillinfo.rare;
				// One upgrade scroll entry exists per level step, so the top level is maxLv + 1.
				// For example, 4 scroll entries give levels 1 to 5, with 5 as the maximum.
				int maxLv = skillinfo.upgradeScrolls.Count;
				List<PB_GDS_KnightSkill.Effect> effect = skillinfo.skillEffects;
				if (skillLv == maxLv + 1) {
				    //is max lv;isMax lv 
					vo.bMax = true;
				} else {
				    // not max lv
					vo.bMax = false;
				    vo.nextLevel = skillLv + 1;
					// skillEffects is 0-based, so index skillLv holds the next level's effects,
					// while upgradeScrolls[skillLv - 1] holds the scroll needed to go from skillLv
					// to skillLv + 1.
					List<PB_GDS_KnightSkill.Effect.Definition> eff = effect[skillLv].effectDetails;
					string strNextEff = NGUIMediator.GetLocalizedString("KSkill.SkillDetail_" + skillinfo.skillType);
					string []eParam = new string[eff.Count];
					for (int i = 0; i < eff.Count; i ++) {
						// Converts stored tenths to display values; for example, 150 becomes "15".
						eParam[i] = (eff[i].val / 10.0f).ToString();
					}
					vo.nextSkillEffect = string.Format(strNextEff, eParam);
					vo.upgradeItemID = skillinfo.upgradeScrolls[skillLv - 1].scrollType;
					vo.itemNeded = skillinfo.upgradeScrolls[skillLv - 1].scrollNum;
					vo.itemDesc = NGUIMediator.GetLocalizedString("itemDesc.i" + vo.upgradeItemID);
					vo.itemName = NGUIMediator.GetLocalizedString("itemName.i" + vo.upgradeItemID);
					vo.curItemNum = model.GetItemNum(vo.upgradeItemID);
					vo.itemCost = model.GetItemCost(vo.upgradeItemID);
					//获取最大上限
					IList<ItemInfo> lstItemInfo = model.GetUpgradeScroll();
					// maxItemNum keeps its default when the required scroll is missing from the
					// model's upgrade list.
					for (int i = 0; i < lstItemInfo.Count; i ++) {
						if (lstItemInfo[i].itemID == vo.upgradeItemID) {
							vo.maxItemNum = lstItemInfo[i].limit;
							break;
						}
					}
				}

				// The current level's effect text is filled on both the max and non-max paths.
				List<PB_GDS_KnightSkill.Effect.Definition> eff1 = effect[skillLv - 1].effectDetails;
				string[] cParam = new string[eff1.Count];
				for (int i = 0; i < eff1.Count; i ++) {
					cParam[i] = (eff1[i].val / 10.0f).ToString();
				}
				string strEffect = NGUIMediator.GetLocalizedString("KSkill.SkillDetail_" + skillinfo.skillType);
				vo.skillEffect = string.Format(strEffect, cParam);
				return vo;
			}
			// Reached only when the static lookup fails; only skillID is set on the returned
			// object.
			return vo;
		}

		public bool OnBackButton() {
			// Back handling is delegated entirely to the view, so its return value is passed
			// through unchanged.
			return view.OnBackButton();
		}
	}
}
