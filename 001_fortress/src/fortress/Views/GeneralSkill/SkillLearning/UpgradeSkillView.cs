/*
 * Shows one skill's upgrade panel: the current and next level text, the item the upgrade needs,
 * and either an upgrade or a buy button. Init must run first, because it creates the item and
 * skill icons that SetViewData fills. SetViewData stores the SkillUpgradeObject that BuyItem, the
 * getters and the button logic read afterwards. Purchases go through a BuyItemPop whose callback
 * forwards to the controller given to SetController. After a successful upgrade, OnUpgradeOk plays
 * particle effects with input blocked, then shows the new data and a toast.
 */
using System.Collections;
using fortress.Views.CommonVO;
using fortress.Views.GameCommonWidgets;
using fortress.Views.GeneralSkill.SkillLearning.VO;
using UnityEngine;

namespace fortress.Views.GeneralSkill.SkillLearning
{
	public class UpgradeSkillView : MonoBehaviour
	{
		[SerializeField]
		private UILabel lblName;
		
		[SerializeField]
		private UILabel lblDesc;

		
		[SerializeField]
		private UILabel lblCurLevel;

		[SerializeField]
		private UILabel lblCurDesc;
		
		[SerializeField]
		private UILabel lblNextLevel;

		[SerializeField]
		private UILabel lblNextDesc;

		
		[SerializeField]
		private UILabel lblItemName;

		[SerializeField]
		private UILabel lblItemDesc;

		
		[SerializeField]
		private UILabel lblMaxItemNum;

		[SerializeField]
		private UILabel lblCurItemNum;
		
		[SerializeField]
		private UILabel lblItemCostNum;

		[SerializeField]
		private UIButton btnUpgrade;
		
		[SerializeField]
		private UIButton btnBuy;

		public GameObject nextLevlDesc;
		
		public GameObject maxtLev;
		
		public GameObject upgradeNedded;
		
		public GameObject ItemIconPrefab;
		
		private ItemIconWidget mItemIcon;
		
		public GameObject skillIconParent;

		public GameObject skillIconPrefab;
		
		private SkillIcon mSkillIcon;
		
		private SkillUpgradeObject mObject;

		private SkillLearningController mController;
		
		/// <summary>
		/// Instantiates the item icon under the upgrade-requirement group and the skill icon under
		/// its parent, at fixed local offsets, and keeps their widgets; SetViewData and the upgrade
		/// animation both use these widgets.
		/// </summary>
		public void Init()
		{
			 GameObject itemIconGo;

            itemIconGo = NGUITools.AddChild(this.upgradeNedded.gameObject, this.ItemIconPrefab);

            itemIconGo.transform.localPosition = new Vector3(-226f, 332f, 0f);

            this.mItemIcon = itemIconGo.GetComponent<ItemIconWidget>();

            GameObject skillIconGo;

            skillIconGo = 
                NGUITools.AddChild(this.skillIconParent.gameObject, this.skillIconPrefab);

            skillIconGo.transform.localPosition = new Vector3(-234f, 326f, 0f);

            this.mSkillIcon = skillIconGo.GetComponent<SkillIcon>();
        }

        /// <summary>
        /// Only the first controller passed in is kept; later calls are ignored while one is set.
        /// </summary>
        public void SetController(SkillLearningController controll)
        {
            if (this.mController == null)
            {
                this.mController = controll;
            }
        }

        /// <summary>
        /// 购买道具对话框的初始化.
        /// </summary>
        public void BuyItem()
        {
            var popGo = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.BuyItemPop);

            Common.BuyItemPop buyItemPop = popGo.GetComponent<Common.BuyItemPop>();
            
            // Item id, price, owned count and limit all come from the stored upgrade object, so
            // SetViewData must have run before this.
            buyItemPop.InitData(this.mObject.upgradeItemID, mObject.itemCost, this.mObject.curItemNum, this.mObject.maxItemNum);

            // The popup later calls back with the chosen item, price and quantity.
            buyItemPop.buy = this.OnBuyItem;
        }

        /// <summary>
        /// 开始购买道具实际功能.
        /// </summary>
        /// <param name="itemID">道具id.</param>
        /// <param name="cost">道具价格.</param>
        /// <param name="buyNum">购买道具数量.</param>
        public void OnBuyItem(int itemID, int cost, int buyNum)
        {
            // Without a controller the purchase request is dropped.
            if (this.mController != null)
            {
                this.mController.BuyItem(itemID, cost, buyNum, 1);
            }
        }

        /// <summary>
        /// Returns the quantity of the item that the upgrade needs, not its price; the price is
        /// held in itemCost.
        /// </summary>
        public int GetCurItemCost()
        {
            return this.mObject.itemNeded;
        }

        public int GetCurItem()
        {
            return this.mObject.upgradeItemID;
        }
        
        /// <summary>
        /// Example: owned 2, needed 3 hides and disables upgrade and shows buy; owned 3, needed 3
        /// and not max shows upgrade and hides buy. At max level buy is shown whatever the counts.
        /// </summary>
        private void RefreshBtn()
        {
            if (this.mObject.curItemNum < this.mObject.itemNeded || this.mObject.bMax)
            {
                this.btnUpgrade.isEnabled = false;

                NGUITools.SetActive(this.btnUpgrade.gameObject, false);
                
                NGUITools.SetActive(this.btnBuy.gameObject, true);
                return;
            }

            this.btnUpgrade.isEnabled = true;
            
            NGUITools.SetActive(this.btnUpgrade.gameObject, true);
            
            NGUITools.SetActive(this.btnBuy.gameObject, false);
        }

        public void OnUpgradeOk(SkillUpgradeObject upgrdeObj)
        {
            // The animation coroutine runs on CoHelper's instance rather than on this component.
            CoHelper.Instance.StartCo(this.PlayUpgradeAnim(upgrdeObj));
        }

        private IEnumerator PlayUpgradeAnim(SkillUpgradeObject upgrdeObj)
        {
            // Input stays blocked for the whole 0.5 plus 2 second sequence and is re-enabled only
            // after the effects are destroyed.
            this.EnableUIInput(false);
            GameObject parGo = null;

            string particlePath = "Prefabs/Partical/GeneralSkill/SkillLearning/upgrade";
            
            GameObject parPrefab =
                      (GameObject)Resources.Load(particlePath, typeof(GameObject));

                  // Parenting the first effect to the skill icon keeps it placed on the icon.
                  parGo = NGUITools.AddChild(this.mSkillIcon.transform.gameObject,
                                     parPrefab);

                  NGUITools.SetActive(parGo, true);
            
            yield return new WaitForSeconds(0.5f);

            // The second effect is created through ParticleMgr at the skill icon's world position.
            Vector3 parPos = this.mSkillIcon.transform.position;

            GameObject upPar = ParticleMgr.GetInstance().CreateParticle("GeneralSkill/SkillLearning/upPar", parPos);
            
            NGUITools.SetActive(upPar, true);

            GameObject itemPar = null;

            // mObject still holds the pre-upgrade data here because SetViewData runs only after
            // the waits; the item effect plays only when the required item changed and the new
            // state is not max.
            if (this.mObject.upgradeItemID != upgrdeObj.upgradeItemID && !upgrdeObj.bMax)
            {
                Vector3 itemPos = this.mItemIcon.transform.position;

                itemPar = ParticleMgr.GetInstance().CreateParticle("GeneralSkill/SkillLearning/confirmOK", itemPos);

                NGUITools.SetActive(itemPar, true);
            }

            yield return new WaitForSeconds(2f);

            Destroy(parGo);

            Destroy(upPar);

            if (itemPar != null)
            {
                Destroy(itemPar);
            }

            this.EnableUIInput(true);

            // Applying the new data after the effects keeps the old-versus-new item comparison
            // above valid, and it refreshes labels and buttons.
            this.SetViewData(upgrdeObj);

            // The localized template receives the skill name and the new current level as its
            // format arguments.
            string toaString = 
                string.Format(NGUIMediator.GetLocalizedString("KSkill.UpgradeToaster"), upgrdeObj.skillName, upgrdeObj.curLevel);

            GUICommon.Instance.ToastMsg(toaString);
        }

        private void EnableUIInput(bool enable)
        {
            // Global NGUI input is toggled before the null check, so it is restored even if this
            // view was destroyed during the animation.
            NGUIMediator.EnableNGUIInput(enable);

            // Unity's equality treats a destroyed object as null, so messaging is skipped in that
            // case.
            if (this.gameObject == null)
            {
                return;
            }

            if (enable)
            {
                // Every component on this object with a matching method receives the message; a
                // missing receiver is not an error.
                this.gameObject.SendMessage("EnableGUIMenu", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                this.gameObject.SendMessage("DisableGUIMenu", SendMessageOptions.DontRequireReceiver);
            }
        }
        
        public void SetViewData(SkillUpgradeObject obj)
        {
            // Stored first so that BuyItem, the getters and RefreshBtn read this object.
            this.mObject = obj;

            // At max level the next-level and requirement groups are hidden, so their labels and
            // item icon are not updated.
            if (obj.bMax)
            {
                NGUITools.SetActive(this.nextLevlDesc, false);
                
                NGUITools.SetActive(this.upgradeNedded, false);
                
                NGUITools.SetActive(this.maxtLev, true);
            }
            else
            {
                NGUITools.SetActive(this.maxtLev, false);

                NGUITools.SetActive(this.nextLevlDesc, true);

                NGUITools.SetActive(this.upgradeNedded, true);

                this.lblNextLevel.text = obj.nextLevel.ToString();

                this.lblNextDesc.text = obj.nextSkillEffect;

                this.lblItemName.text = obj.itemName;

                this.lblItemDesc.text = obj.itemDesc;

                // Each count label is a localized word, a colon and the number; for example,
                // curItemNum 4 ends in ":4".
                this.lblMaxItemNum.text = Data.getArString("Common.Limit") + ":" + obj.maxItemNum;

                this.lblCurItemNum.text = Data.getArString("Common.Owned") + ":" + obj.curItemNum;

                this.lblItemCostNum.text = Data.getArString("Common.Cost") + ":" + obj.itemNeded;

                mItemIcon.init(obj.upgradeItemID);
            }

            this.lblName.text = obj.skillName;
            
            this.lblName.color = Constant.GetRareColor(obj.skillRare);

            lblDesc.text = obj.skillDesc;

            this.lblCurLevel.text = obj.curLevel.ToString();

            lblCurDesc.text = obj.skillEffect;

            // The skill icon is built from the skill id, the current level and the rarity.
            SkillInfoViewObject skillInfo = new SkillInfoViewObject();

            skillInfo.skillID = obj.skillID;

            skillInfo.skillLevel = obj.curLevel;
            
            skillInfo.skillRare = obj.skillRare;

            mSkillIcon.Init(skillInfo);

            // The button state is recomputed from the new object on every call.
            this.RefreshBtn();
        }
	}
}
