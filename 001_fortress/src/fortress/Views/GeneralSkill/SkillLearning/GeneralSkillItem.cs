/*
 * Shows one general's page inside a scroll view: name, level, stats, an experience bar, a general
 * icon and a nested list of skill slots. When the base class reports new data, OnDataChanged fills
 * the labels from the SingleGeneralViewObject and enables the left and right arrows by page
 * position. It then either builds the skill list on first use or refreshes only the slots whose
 * data changed. Each skill slot's callbacks go to private handlers that add this general's
 * knightId and pass the call on to the public delegates the owner assigns.
 */
using UnityEngine;
using System.Collections;
using fortress.Views.GeneralSkill.SkillLearning.VO;
using fortress.Views.Common;
using fortress.Views.GameCommonWidgets;
using fortress.Views.CommonVO;

namespace fortress.Views.GeneralSkill.SkillLearning
{
	public class GeneralSkillItem : NGUIScrollViewItem
	{
		#region Inspector Fields
		[SerializeField]
		private NGUIScrollView skillList;
		[SerializeField]
		private UILabel lblName;
		[SerializeField]
		private UILabel lblAttack;
		[SerializeField]
		private UILabel lblLife;
		[SerializeField]
		private UILabel lblTroop;
		[SerializeField]
		private UILabel lblSpeed;
		[SerializeField]
		private NGUITextureButton btnLeft;
		[SerializeField]
		private NGUITextureButton btnRight;
		[SerializeField]
		private UISlider expBar;
		[SerializeField]
		private UILabel expLabel;
		[SerializeField]
		private UILabel lvLabel;
		[SerializeField]
		private UIWidget generalPanel;
		/// <summary>
		/// Awake instantiates this prefab once under generalPanel.
		/// </summary>
		public GameObject generalIconPrefab;

		/// <summary>
		/// Set in Awake, so InitGeneralIcon can only run after Awake.
		/// </summary>
		private GeneralIconWidget mGeneralIconCom;
		#endregion
	
		#region Fields
		/// <summary>
		/// Found once on the first data change and then cached.
		/// </summary>
		private UIScrollView mParentScrollView;
		public SpringPanel.OnFinished onFinished;

		/// <summary>
		/// Receives the general's knightId, the skill id and the skill level.
		/// </summary>
		public System.Action<int, Constant.GeneralSkillState, int> infoDelegation;
		/// <summary>
		/// Receives knightId, the 1-based slot id, the skill id and the skill level.
		/// </summary>
		public System.Action<int, int, Constant.GeneralSkillState, int> learnDelegation;
		public System.Action<int, int, Constant.GeneralSkillState, int> upgradeDelegation;
		/// <summary>
		/// The button callbacks below call these only when they are set; a null delegate makes the
		/// button do nothing.
		/// </summary>
		public System.Action				helpDelegation;
		public System.Action				moveLeftDelegation;
		public System.Action				moveRightDelgation;
		#endregion
		
		#region Methods
		/// <summary>
		/// Creates the icon at a fixed offset inside generalPanel before any data arrives, so every
		/// later InitGeneralIcon call reuses this same widget.
		/// </summary>
		private void Awake()
		{
			GameObject go = NGUITools.AddChild(generalPanel.gameObject, generalIconPrefab);
			go.transform.localPosition = new Vector3(-218, 336, 0);
			mGeneralIconCom = go.GetComponent<GeneralIconWidget>();
		}

		/// <summary>
		/// Needs itemData to be a SingleGeneralViewObject; the result of the cast is used without a
		/// check.
		/// </summary>
		public int GetGeneralID()
		{
			SingleGeneralViewObject objScroolItemData = itemData as SingleGeneralViewObject;
			return objScroolItemData.knight.knightId; 
		}

		public SingleGeneralViewObject GetItemData()
		{
			return itemData as SingleGeneralViewObject;
		}

		public void SetItemData(SingleGeneralViewObject vo)
		{
			itemData = vo;
		}

		/// <summary>
		/// Driven by the scroll-view base class. If itemData is not a SingleGeneralViewObject, the
		/// method changes nothing after the parent lookup.
		/// </summary>
		protected override void OnDataChanged()
		{
			if (mParentScrollView == null)
			{
				mParentScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			}
			
			//update view
			SingleGeneralViewObject objScroolItemData = itemData as SingleGeneralViewObject;
			
			if (objScroolItemData != null)
			{
				lblName.text = objScroolItemData.knight.knightName;
				lvLabel.text = objScroolItemData.knight.knightLevel.ToString();
				lblAttack.text = objScroolItemData.knight.attackNum.ToString();
				lblLife.text = objScroolItemData.knight.lifeNum.ToString();
				lblSpeed.text = objScroolItemData.knight.speedNum.ToString();
				lblTroop.text = objScroolItemData.knight.troopNum.ToString();
				NGUILocalize.TrySetLocalizeParameters(expLabel, new string[]{objScroolItemData.knight.curExp.ToString(), objScroolItemData.knight.nextExp.ToString()});
				// Gives the slider fill fraction; for example, curExp 30 and nextExp 120 give
				// 0.25.
				expBar.value = (float)objScroolItemData.knight.curExp / (float)objScroolItemData.knight.nextExp;
				#region
				// Disables the left arrow on the first page, where scrollIndex is 0.
				if (objScroolItemData.knight.scrollIndex == 0)
				{
					btnLeft.isEnabled = false;
				}
				else
				{
					btnLeft.isEnabled = true;
				}
				
				// Disables the right arrow on the last page; with scrollLength 5, index 4 disables
				// it. With scrollLength 1, both arrows are off.
				if (objScroolItemData.knight.scrollIndex == (objScroolItemData.knight.scrollLength - 1))
				{
					btnRight.isEnabled = false;
				}
				else
				{
					btnRight.isEnabled = true;
				}
				#endregion
				InitGeneralIcon(objScroolItemData.knight);

				if (skillList != null)
				{
					BetterList<Transform> listItems = skillList.GetAllItems();

					// An empty list is built from scratch, and each slot's delegates are wired
					// only here. Reused items keep the handlers they got when they were created.
					if (listItems.size == 0)
					{
						skillList.Clear();

						for (int i = 0; i < objScroolItemData.skillList.Length; ++i)
						{
							SlotInfo skillInfo = objScroolItemData.skillList[i];
							// Slot ids are 1-based; the first entry gets slotID 1.
							skillInfo.skill.slotID = i + 1;
							GameObject go = skillList.AddItem(skillInfo);
							SkillItem comp = go.GetComponent<SkillItem>();
							comp.infoDelegation = OpenSkillInfo;
							comp.learnDelegation = LearnSkill;
							comp.upgradeDelegation = UpgradeSkill;
						}
					}
					else
					{
						// Matches existing items to data entries by index, so it relies on the
						// list already holding an item for each entry.
						for (int i = 0; i < objScroolItemData.skillList.Length; ++i)
						{
							SlotInfo skillInfo = objScroolItemData.skillList[i];
							// The slot id is written before the comparison, so the equality check
							// sees the same slot number the item was built with.
							skillInfo.skill.slotID = i + 1;

							SkillItem comp = listItems[i].GetComponent<SkillItem>();

							// Skips unchanged slots, so only slots whose data differ are updated,
							// animated and redrawn.
							if (comp.IsItemDataEqual(skillInfo))
								continue;

							skillList.UpdateItem(skillInfo, comp);
							comp.EnableAnim(true);
							comp.RefreshView();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The general id and star level come from the knight. Race and city order come from the
		/// Datas singleton, not from the knight.
		/// </summary>
		private void InitGeneralIcon(KnightInfoViewObject general)
		{
			GeneralIconViewObject gvo = new GeneralIconViewObject();
			gvo.generalId = Global.INT32(general.kID);
			gvo.starLevel = general.starLv;
			gvo.race = Datas.instance().getRaceId();
			gvo.cityId = Datas.instance().getCityOrder();
			mGeneralIconCom.Init(gvo);
		}

		/// <summary>
		/// Returning 0 makes every item compare as equal for ordering.
		/// </summary>
		public override int CompareTo (NGUIScrollViewItem other)
		{
			return 0;
		}
		
		#region ButtonCallBacks
		public void OnClick()
		{
		}

		public void InGameHelp()
		{
			if(helpDelegation != null)
				helpDelegation();
		}
		
		/// <summary>
		/// Repositions the skill list before asking the owner to move, and only when a move
		/// delegate is set.
		/// </summary>
		public void MoveLeft()
		{
			if(moveLeftDelegation != null )
			{
				if(skillList != null)
					skillList.Reposition();

				moveLeftDelegation();
			}
		}
		
		public void MoveRight()
		{
			if(moveRightDelgation != null)
			{
				if(skillList != null)
					skillList.Reposition();

				moveRightDelgation();
			}
		}
		
		/// <summary>
		/// Opens the experience boost menu with this general's knightId under the "kid" key, using
		/// the "trans_pop" transition.
		/// </summary>
		public void AddExp()
		{
			SingleGeneralViewObject objScroolItemData = itemData as SingleGeneralViewObject;
			Hashtable param = new Hashtable();
			param.Add("kid", objScroolItemData.knight.knightId);
			MenuMgrCS.getInstance().PushMenu("GenExpBoostMenu", param, "trans_pop");
		}
		#endregion
		
		/// <summary>
		/// Called by a SkillItem. Adds this general's knightId before forwarding to infoDelegation.
		/// </summary>
		private void OpenSkillInfo(Constant.GeneralSkillState skillID, int skillLv)
		{
			if(infoDelegation != null)
			{
				SingleGeneralViewObject objScroolItemData = itemData as SingleGeneralViewObject;
				infoDelegation(objScroolItemData.knight.knightId, skillID, skillLv);
			}
		}
		
		private void OnLearnSkill(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLV)
		{
			if(learnDelegation != null)
				learnDelegation(generalID, slotID, skillID, skillLV);
		}
		
		/// <summary>
		/// Called by a SkillItem. Looks up the knightId and passes the call through OnLearnSkill,
		/// which checks for a null delegate.
		/// </summary>
		private void LearnSkill(int slotID, Constant.GeneralSkillState skillID, int skillLV)
		{
			SingleGeneralViewObject objScroolItemData = itemData as SingleGeneralViewObject;
			OnLearnSkill(objScroolItemData.knight.knightId, slotID, skillID, skillLV);
		}
		
		private void OnUpgradeSkill(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLv)
		{
			if(upgradeDelegation!= null)
				upgradeDelegation(generalID, slotID, skillID, skillLv);
		}
		
		/// <summary>
		/// Same path as LearnSkill, but through OnUpgradeSkill and upgradeDelegation.
		/// </summary>
		private void UpgradeSkill(int slotID, Constant.GeneralSkillState skillID, int skillLv)
		{
			SingleGeneralViewObject objScroolItemData = itemData as SingleGeneralViewObject;
			OnUpgradeSkill(objScroolItemData.knight.knightId, slotID, skillID, skillLv);
		}
		#endregion
	}
}
