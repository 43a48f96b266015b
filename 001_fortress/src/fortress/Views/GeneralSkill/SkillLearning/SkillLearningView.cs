/*
 * Drives the general skill screen. It shows a horizontally paged list with one row per general,
 * plus learn and upgrade sub-pages and several popups. Row callbacks wired in
 * RefreshGeneralScrollView record the chosen general, slot, skill and level in actionSkill, and
 * the later requests, refreshes and animations read that record, so OnLearnSkill or OnUpgradeSkill
 * must run first. Requests and data building go to a SkillLearningController on the same object.
 * One m_onMove flag blocks list swipes and page transitions while a spring or tween runs, and the
 * finish callbacks clear it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.GeneralSkill.SkillLearning.VO;

namespace fortress.Views.GeneralSkill.SkillLearning
{
    public class SkillLearningView : MonoBehaviour
    {
        [SerializeField]
        private NGUIScrollView generalListView;
        [SerializeField]
        private EnrollView enrollView;
        [SerializeField]
        private UpgradeSkillView upgradeView;
        [SerializeField]
        private UpgradeScrollPop updateScrollPop;
        [SerializeField]
        private SkillComparePop comparePop;
        [SerializeField]
        private SkillBookPop bookPop;
        [SerializeField]
        private UiTweenMoveRect skillListRect;
        [SerializeField]
        private UiTweenMoveRect learnSkillRect;
        [SerializeField]
        private UiTweenMoveRect upgradeSkillRect;
        [SerializeField]
        private NGUIMenuPane parentMenu;

        /// <summary>
        /// Cached from parentMenu in Awake; stays null when there is no parentMenu, and header
        /// updates are then skipped.
        /// </summary>
        private NGUIMenuHead menuHead;
        /// <summary>
        /// The skill being learned or upgraded, replaced on each learn or upgrade tap and read by
        /// every later request, refresh and animation.
        /// </summary>
        private SkillActionObject actionSkill;
        /// <summary>
        /// Set by ReqLearnSkill or ReqLearnSkillByBook and read by ConfirmEnrollOK to choose the
        /// confirm animation.
        /// </summary>
        private Constant.LearnFlag learningFlag;
        private int m_curKnightID;
        private int m_curScrollIndex;
        public PlayMakerFSM m_state;
        /// <summary>
        /// Row count from the last rebuild; MoveRight uses it to find the last page.
        /// </summary>
        private int m_knightNum;
        /// <summary>
        /// True while a swipe or page tween runs; OnMoveFinish and MoveEnd set it back to false.
        /// </summary>
        private bool m_onMove;	

        private void Awake()
        {
            // The sub-views are initialised here so they are ready before any row callback shows
            // them.
            upgradeView.Init();
            enrollView.Init();
            comparePop.Init();
            if (parentMenu != null)
            {
                menuHead = parentMenu.GetMenuHead();
            }
        }

        /// <summary>
        /// The list is rebuilt from scratch on every call, and m_knightNum is recounted with it.
        /// </summary>
        public void InitWithViewObject(GeneralViewObject _viewObject)
        {
            RefreshGeneralScrollView(_viewObject);
        }

        private void RefreshGeneralScrollView(GeneralViewObject vo)
        {
            if (generalListView != null && vo != null)
            {
                generalListView.Clear();
                m_knightNum = 0;
                foreach (SingleGeneralViewObject item in vo.generalObjList)
                {
                    // Each new row gets this view's handlers, so taps on info, learn, upgrade,
                    // help and the arrows come back here.
                    GameObject itemObj = generalListView.AddItemImmediate(item);
                    GeneralSkillItem skillItem = itemObj.GetComponent<GeneralSkillItem>();
                    skillItem.infoDelegation = OnSkillInfo;
                    skillItem.learnDelegation = OnLearnSkill;
                    skillItem.upgradeDelegation = OnUpgradeSkill;
                    skillItem.helpDelegation = InGameHelp;
                    skillItem.moveLeftDelegation = MoveLeft;
                    skillItem.moveRightDelgation = MoveRight;
                    ++m_knightNum;
                }
            }
			// A curKnightID of -1 leaves the stored selection and scroll position as they were;
			// any other value jumps the list to curIndex.
			if(vo.curKnightID != -1)
			{
				m_curKnightID = vo.curKnightID;
				m_curScrollIndex = vo.curIndex;
				SetScrollViewPos(m_curScrollIndex);
			}
        }

        private void MoveLeft()
        {
            if(m_onMove)
            {
                return;
            }
            // The flag is claimed before starting the spring, so repeated taps are dropped until
            // OnMoveFinish.
            m_onMove = true;
            var generalView = generalListView.GetComponentInChildren<NGUIScrollViewExt>();
            if (generalView == null || generalView.panel == null)
            {
                return;
            }
            var trans = generalView.panel.cachedTransform;
            var pos = generalView.transform.localPosition;
            var destPos = pos;
            // The target is the panel shifted by +640 in x, one page back. Example: a panel at
            // -640 springs to 0; a panel at 0 would land at 640, which is over 320, so the move is
            // refused and the flag released.
            destPos.x = -640;

            if ((trans.localPosition - destPos).x > 320)
            {
                m_onMove = false;
                return;
            }

            // SpringPanel.Begin animates the panel toward the given position; onFinished releases
            // m_onMove.
            SpringPanel sp = SpringPanel.Begin(generalView.panel.cachedGameObject, 
                                               (trans.localPosition - destPos), 10);
            sp.onFinished = OnMoveFinish;
        }

        private void MoveRight()
        {
            if(m_onMove)
            {
                return;
            }
            m_onMove = true;
            var generalView = generalListView.GetComponentInChildren<NGUIScrollViewExt>();
            if (generalView == null || generalView.panel == null)
            {
                return;
            }
            var trans = generalView.panel.cachedTransform;
            var pos = generalView.transform.localPosition;
            var destPos = pos;
            // The target is the panel shifted by -640 in x. With 3 rows the limit is -640 * 2 =
            // -1280: a panel at -640 springs to -1280, while one already at -1280 would land at
            // -1920 and is refused.
            destPos.x = 640;

            if ((trans.localPosition - destPos).x < -640 * (m_knightNum - 1))			
            {
                m_onMove = false;
                return;
            }

            SpringPanel sp = SpringPanel.Begin(generalView.panel.cachedGameObject,
                                               (trans.localPosition - destPos), 10);
            sp.onFinished = OnMoveFinish;
        }

        private void OnMoveFinish()
        {
            m_onMove = false;
        }

        private void SetScrollViewPos(int index)
        {
            var generalView = generalListView.GetComponentInChildren<NGUIScrollViewExt>();
            if (generalView == null || generalView.panel == null)
            {
                return;
            }

            var trans = generalView.panel.cachedTransform;
            var pos = generalView.transform.localPosition;
            var destPos = pos;
            // Moves at once instead of springing, by the x distance that puts the panel at -640 *
            // index. Example: index 2 with the panel at 0 moves it by -1280.
            destPos.x = -640 * index;

			generalView.MoveRelative (new Vector3(destPos.x - trans.localPosition.x, 0f, 0f));
        }

        /// <summary>
        /// Finds the row whose general matches actionSkill.generalID, rebuilds its data from
        /// genenralID, then resets one slot. slotID is 1-based: slot 1 reads skillList[0] and the
        /// first SkillItem child.
        /// </summary>
        public void RefreshCurGeneralSkill(int genenralID, int slotID)
        {
            var skillItems = this.GetComponentsInChildren<GeneralSkillItem>();
            foreach (GeneralSkillItem item in skillItems)
            {
                if(item.GetGeneralID() == actionSkill.generalID)
                {
                    var controller = this.GetComponent<SkillLearningController>();
                    var singleGeneralVO = controller.BuildSingleObject(genenralID);
                    item.SetItemData(singleGeneralVO);
                    var slotItems = item.GetComponentsInChildren<SkillItem>();
                    slotItems[slotID - 1].SetItemData(singleGeneralVO.skillList[slotID - 1]);
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same row lookup as RefreshCurGeneralSkill, but only resets the row data through
        /// SetItemData.
        /// </summary>
        public void RefreshCurGeneral(int genenralID)
        {
            var skillItems = this.GetComponentsInChildren<GeneralSkillItem>();
            foreach (GeneralSkillItem item in skillItems)
            {
                if (item.GetGeneralID() == actionSkill.generalID)
                {
                    var controller = this.GetComponent<SkillLearningController>();
                    var singleGeneralVO = controller.BuildSingleObject(genenralID);
                    item.SetItemData(singleGeneralVO);					
                    break;
                }
            }
        }

        public void InGameHelp()
        {
            var controller = this.GetComponent<SkillLearningController>();
            controller.PushInGameHelp();
        }

        /// <summary>
        /// Refreshes the header's Mithri display every frame while this view is active.
        /// </summary>
        public void Update()
        {
            if (menuHead != null)
            {
                menuHead.UpdateMithri();
            }
        }

        /// <summary>
        /// The two current menus are popped and AcademyBuilding pushed only when the controller
        /// returns academy data; with null nothing changes.
        /// </summary>
        public void OpenLibrary()
        {
            var controller = this.GetComponent<SkillLearningController>();
            var vo = controller.BuildAcdemyInfo();
            if (vo != null)
            {
                MenuMgrCS.getInstance().PopMenu("NGUIMenuPanesMenu");
                MenuMgrCS.getInstance().PopMenu("GeneralMenu");
                MenuMgrCS.getInstance().PushMenu("AcademyBuilding", vo);
            }
        }

        private void MoveEnd(UiTweenMoveRect rect)
        {
            m_onMove = false;
        }

        /// <summary>
        /// Returns to the skill list: the list slides in from the right, and both sub-pages slide
        /// out and are deactivated. The header gets the skill title back, and home closes the whole
        /// menu. The call is ignored while another move runs, and MoveEnd clears the flag when the
        /// list tween ends.
        /// </summary>
        public void PopToSkillPage()
        {
            if(m_onMove)
            {
                return;
            }
            m_onMove = true;
            if (skillListRect != null)
            {
                skillListRect.Move(UIWidget.Pivot.Right, false, false, MoveEnd);
                NGUITools.SetActive(skillListRect.gameObject, true);
                // Forces the parent panel to rebuild after the list is reactivated.
                UIPanel panel = base.GetComponentInParent<UIPanel>();
                panel.Invalidate(true);
                if (parentMenu != null && menuHead != null)
                {
                    parentMenu.InitMenuHeadInfo(NGUIMediator.GetLocalizedString("KSkill.SkillTitle"));
                    menuHead.homeBtnClick = parentMenu.CloseMenu;
                }
            }

            if (learnSkillRect != null)
            {
                learnSkillRect.MoveOut();
                NGUITools.SetActive(learnSkillRect.gameObject, false);
            }

            if (upgradeSkillRect != null)
            {
                upgradeSkillRect.MoveOut();
                NGUITools.SetActive(upgradeSkillRect.gameObject, false);
            }
        }

        /// <summary>
        /// Slides the upgrade page in and the list out; the learn page is only hidden. Home on this
        /// page goes back to the list through PopToSkillPage instead of closing the menu.
        /// </summary>
        public void PushSkillUpgradePage()
        {
            if(m_onMove)
            {
                return;
            }
            m_onMove = true;
            if (upgradeSkillRect != null)
            {
                upgradeSkillRect.Move(UIWidget.Pivot.Left, false, true, MoveEnd);
                NGUITools.SetActive(upgradeSkillRect.gameObject, true);

                if (parentMenu != null && menuHead != null)
                {
                    parentMenu.InitMenuHeadInfo(NGUIMediator.GetLocalizedString("KSkill.UpgradeTitle"));
                    menuHead.homeBtnClick = PopToSkillPage;
                }
            }

            if (skillListRect != null)
            {
                skillListRect.MoveOut();
            }

            if (learnSkillRect != null)
            {
                NGUITools.SetActive(learnSkillRect.gameObject, false);
            }
        }

        /// <summary>
        /// Mirrors PushSkillUpgradePage for the learn page, with the enroll title.
        /// </summary>
        public void PushSkillLearPage()
        {
            if(m_onMove)
            {
                return;
            }
            m_onMove = true;
            if (learnSkillRect != null)
            {
                learnSkillRect.Move(UIWidget.Pivot.Left, false, true, MoveEnd);
                NGUITools.SetActive(learnSkillRect.gameObject, true);
                if (parentMenu != null && menuHead != null)
                {
                    parentMenu.InitMenuHeadInfo(NGUIMediator.GetLocalizedString("KSkill.EnrollSkill"));
                    menuHead.homeBtnClick = PopToSkillPage;
                }
            }

            if (skillListRect != null)
            {
                skillListRect.MoveOut();
            }

            if (upgradeSkillRect != null)
            {
                NGUITools.SetActive(upgradeSkillRect.gameObject, false);
            }
        }
		
        /// <summary>
        /// Puts all three pages back to their start positions, so the next opening begins from the
        /// list layout.
        /// </summary>
        private void OnDisable()
        {
            learnSkillRect.ResetPosition();
            skillListRect.ResetPosition();
            upgradeSkillRect.ResetPosition();
        }

        /// <summary>
        /// Stores the tapped slot in actionSkill, which ReqLearnSkill, OpenSkillBook and the
        /// animations read later, then fills the enroll page and slides it in.
        /// </summary>
        private void OnLearnSkill(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLV )
        {
            actionSkill = new SkillActionObject();
            actionSkill.generalID = generalID;
            actionSkill.slotID = slotID;
            actionSkill.skillID = skillID;
            actionSkill.skillLv = skillLV;

            SetEnrollSkillView();

            PushSkillLearPage();
        }

        private void SetEnrollSkillView()
        {
            var controller = this.GetComponent<SkillLearningController>();
            var enrollObject = controller.BuildSkillEnrollObject();
            enrollView.SetViewData(enrollObject);
            enrollView.SetController(controller);
        }

        /// <summary>
        /// Sends the learn request for actionSkill with the option picked on the enroll page, then
        /// returns to the list. A None flag means nothing is picked, so no request is sent. Calls
        /// during a move are dropped, and the flag is kept for ConfirmEnrollOK.
        /// </summary>
        public void ReqLearnSkill()
        {
            if(m_onMove)
            {
                return;
            }
            learningFlag = enrollView.GetLearnFlag();
            if (learningFlag == Constant.LearnFlag.None)
            {
                return;
            }
            var controller = this.GetComponent<SkillLearningController>();
            controller.ReqLearnSkill(actionSkill.generalID, actionSkill.slotID, 
                                     actionSkill.skillID, actionSkill.skillLv, learningFlag);
            PopToSkillPage();
        }

        /// <summary>
        /// The popup's buttons route back through ConfirmEnrollSkill and CancelEnrollSkill, which
        /// hide it before telling the controller.
        /// </summary>
        public void OpenSkillCompare(SkillCompareViewObject vo)
        {
            comparePop.SetViewData(vo);
            comparePop.OkDelegation = ConfirmEnrollSkill;
            comparePop.CancelDelegation = CancelEnrollSkill;
            comparePop.Show();

        }

        private void ConfirmEnrollSkill()
        {
            comparePop.Hide();
            var controller = this.GetComponent<SkillLearningController>();
            controller.ConfirmEnrollSkill();
        }

        private void CancelEnrollSkill()
        {
            comparePop.Hide();
            var controller = this.GetComponent<SkillLearningController>();
            controller.CancelEnrollSkill();
        }

        /// <summary>
        /// Book learning always sets the byScroll flag, so ConfirmEnrollOK later plays the book
        /// animation.
        /// </summary>
        public void ReqLearnSkillByBook(int bookID)
        {			
            learningFlag = Constant.LearnFlag.byScroll;
            var controller = this.GetComponent<SkillLearningController>();
            controller.ReqLearnSkillByBook(actionSkill.generalID, actionSkill.slotID,
                                           actionSkill.skillID, actionSkill.skillLv, bookID);
            PopToSkillPage();
        }

        /// <summary>
        /// Refreshes the header's Mithri display and rebuilds the enroll page from the controller.
        /// </summary>
        public void RefreshEnrollView()
        {
            if (enrollView != null)
            {
                menuHead.UpdateMithri();
                SetEnrollSkillView();
            }
        }

        /// <summary>
        /// Shows the book popup for the current actionSkill. Using a book calls
        /// ReqLearnSkillByBook, and its info button calls OpenSkillInfo.
        /// </summary>
        public void OpenSkillBook()
        {
            var controller = this.GetComponent<SkillLearningController>();
            var bookVO = controller.BuildBooListObj();
            bookPop.Show();
            bookPop.InitWithObject(bookVO);
            var skillName = controller.GetSkillName(actionSkill.skillID);
            bookPop.SetCurrentSkill(skillName, actionSkill.skillID, actionSkill.skillLv);
            bookPop.useDelegation = ReqLearnSkillByBook;
            bookPop.infoDelegtion = OpenSkillInfo;
        }

        /// <summary>
        /// Book info has no general, so -1 is passed, OnSkillInfo keeps the star at -1, and level 1
        /// is shown.
        /// </summary>
        public void OpenSkillInfo(int bookID)
        {
            var controller = this.GetComponent<SkillLearningController>();
            Constant.GeneralSkillState skillID = controller.GetSkillIDByBook(bookID);
            OnSkillInfo(-1, skillID, 1);
        }

        /// <summary>
        /// Turns NGUI input on or off and notifies the components on this object through
        /// SendMessage; DontRequireReceiver avoids an error when no component handles the message.
        /// </summary>
        void EnableUIInput(bool enable)
        {
            NGUIMediator.EnableNGUIInput(enable);
            if (this.gameObject == null)
            {
                return;
            }
            if (enable)
                this.gameObject.SendMessage("EnableGUIMenu", SendMessageOptions.DontRequireReceiver);
            else
                this.gameObject.SendMessage("DisableGUIMenu", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Chooses the animation from the flag stored by the last learn request: byScroll plays the
        /// book sequence, and any other flag plays the plain confirm.
        /// </summary>
        public void ConfirmEnrollOK()
        {
            if (learningFlag == Constant.LearnFlag.byScroll)
            {
                CoHelper.Instance.StartCo(this.PlayEnrollBookAnimation());
            }
            else
            {
                CoHelper.Instance.StartCo(this.PlayConfirmAnimation());
            }
        }

        public void EnrollOK()
        {
            CoHelper.Instance.StartCo(this.PlayEnrollAnimation());
        }

        /// <summary>
        /// Disables input and plays the enroll book particle for 1.8 s. It then attaches the
        /// confirmOK particle to actionSkill's slot for 1 s, refreshes that slot and re-enables
        /// input.
        /// </summary>
        IEnumerator PlayEnrollBookAnimation()
        {
            EnableUIInput(false);
            Vector3 parPos = new Vector3(0, 0, 0);
            GameObject prestigePar = ParticleMgr.GetInstance().CreateParticle("GeneralSkill/SkillLearning/enrollBookNew", parPos);
            yield return new WaitForSeconds(1.8f);
            Destroy(prestigePar);
            prestigePar = null;

            // Starts as an empty object, so the Destroy after the wait has a target even when no
            // slot matches.
            GameObject parGo = new GameObject();
            GeneralSkillItem[] generalItems = this.GetComponentsInChildren<GeneralSkillItem>();
            string particlePath = "Prefabs/Partical/GeneralSkill/SkillLearning/confirmOK";
            GameObject parPrefab = Resources.Load(particlePath, typeof(GameObject)) as GameObject;
            for (int i = 0; i < generalItems.Length; i++)
            {
                GeneralSkillItem generalItem = generalItems[i];
                if (generalItem.GetGeneralID() == actionSkill.generalID)
                {
                    var skillItems = generalItem.gameObject.GetComponentsInChildren<SkillItem>();
                    foreach (SkillItem skillItem in skillItems)
                    {
                        if (skillItem.GetSlot() == actionSkill.slotID)
                        {
                            parGo = NGUITools.AddChild(skillItem.transform.gameObject, parPrefab);
                            // The particle's offset inside the slot item; PlayConfirmAnimation
                            // uses the same offset.
                            parGo.transform.localPosition = new Vector3(-248, 22, 0);
                            NGUITools.SetActive(parGo, true);
                            break;
                        }
                    }
                    // Only the first matching general is searched.
                    break;
                }
            }

            yield return new WaitForSeconds(1);
            Destroy(parGo);
            RefreshCurGeneralSkill(actionSkill.generalID, actionSkill.slotID);
            EnableUIInput(true);
        }

        /// <summary>
        /// After the 1.8 s enroll particle, a skillID of 0 goes straight to ConfirmEnrollSkill, and
        /// any other value opens the compare popup built by the controller. Input is re-enabled
        /// before either path.
        /// </summary>
        IEnumerator PlayEnrollAnimation()
        {
            EnableUIInput(false);
            Vector3 parPos = new Vector3(0, 0, 0);
            GameObject prestigePar = ParticleMgr.GetInstance().CreateParticle("GeneralSkill/SkillLearning/enrollSkill", parPos);
            yield return new WaitForSeconds(1.8f);
            Destroy(prestigePar);
            prestigePar = null;
            EnableUIInput(true);
            if ((int)actionSkill.skillID == 0)
            {
                ConfirmEnrollSkill();
            }
            else
            {
                var controller = this.GetComponent<SkillLearningController>();
                OpenSkillCompare(controller.BuildSkillCompareObject());
            }
        }

        /// <summary>
        /// Plays the same slot particle and refresh as the second half of PlayEnrollBookAnimation,
        /// without the book particle first.
        /// </summary>
        IEnumerator PlayConfirmAnimation()
        {
            EnableUIInput(false);
            GameObject parGo = new GameObject();
            GeneralSkillItem[] generalItems = this.GetComponentsInChildren<GeneralSkillItem>();
            string particlePath = "Prefabs/Partical/GeneralSkill/SkillLearning/confirmOK";
            GameObject parPrefab = Resources.Load(particlePath, typeof(GameObject)) as GameObject;
            for (int i = 0; i < generalItems.Length; i++)
            {
                GeneralSkillItem general = generalItems[i];
                if (general.GetGeneralID() != actionSkill.generalID)
                {
                    continue;
                }
                foreach (SkillItem skill in general.gameObject.GetComponentsInChildren<SkillItem>())
                {
                    if (skill.GetSlot() == actionSkill.slotID)
                    {
                        parGo = NGUITools.AddChild(skill.transform.gameObject, parPrefab);
                        parGo.transform.localPosition = new Vector3(-248, 22, 0);
                        NGUITools.SetActive(parGo, true);
                        break;
                    }
                }
                break;
            }

            yield return new WaitForSeconds(1);
            Destroy(parGo);
            RefreshCurGeneralSkill(actionSkill.generalID, actionSkill.slotID);
            EnableUIInput(true);
        }

        /// <summary>
        /// Stores the selection as OnLearnSkill does, then fills the upgrade page and slides it in.
        /// </summary>
        private void OnUpgradeSkill(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLv)
        {
            actionSkill = new SkillActionObject();
            actionSkill.generalID = generalID;
            actionSkill.slotID = slotID;
            actionSkill.skillLv = skillLv;
            actionSkill.skillID = skillID;
            SetUpgradeSkillView();
            PushSkillUpgradePage();
        }

        /// <summary>
        /// Refreshes the slot, then raises the stored level so the upgrade page is rebuilt for the
        /// next step. Example: skillLv 3 becomes 4, and BuildSkillUpgradeObject is asked for level
        /// 4.
        /// </summary>
        public void UpgradeOK()
        {
            RefreshCurGeneralSkill(actionSkill.generalID, actionSkill.slotID);
            actionSkill.skillLv++;
            if (upgradeView != null)
            {
                var controller = this.GetComponent<SkillLearningController>();
                var upgradeObject = controller.BuildSkillUpgradeObject(actionSkill.generalID, actionSkill.slotID,
                                                                  actionSkill.skillID, actionSkill.skillLv);
                upgradeView.SetController(controller);
                upgradeView.OnUpgradeOk(upgradeObject);
            }
        }

        public void RefreshUpgradeView()
        {
            if (upgradeView != null)
            {
                menuHead.UpdateMithri();
                SetUpgradeSkillView();
            }
        }

        private void SetUpgradeSkillView()
        {
            var controller = this.GetComponent<SkillLearningController>();
            var vo = controller.BuildSkillUpgradeObject(actionSkill.generalID, actionSkill.slotID,
                                                                  actionSkill.skillID, actionSkill.skillLv);
            upgradeView.SetViewData(vo);
            upgradeView.SetController(controller);
        }

        /// <summary>
        /// The item and its cost come from the upgrade page's current choice; general and slot come
        /// from actionSkill.
        /// </summary>
        public void ReqUpgradeSkill(int generalID, int slotID, int skillLv)
        {
            int itemID = upgradeView.GetCurItem();
            int itemCost = upgradeView.GetCurItemCost();
            var controller = this.GetComponent<SkillLearningController>();
            controller.ReqUpgradeSkill(actionSkill.generalID, actionSkill.slotID,
                                       itemID, itemCost);
        }

        /// <summary>
        /// Shows the popup first, then fills it with the controller's item list.
        /// </summary>
        public void OpenUpgradeScroll()
        {
            var controller = this.GetComponent<SkillLearningController>();
            var vo = controller.BuildUpgradeScrollObject();
            updateScrollPop.Show();
            updateScrollPop.InitWithObject(vo);
        }

        /// <summary>
        /// Opens the skill info pane. A generalID of -1 keeps star at -1; any other value looks up
        /// the general's star for the info data.
        /// </summary>
        private void OnSkillInfo(int generalID, Constant.GeneralSkillState skillID, int skillLv)
        {
            var go = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.SkillInfoPop, null);
            var skillInfoPop = go.GetComponent<SkillInfoPop>();
            var controller = this.GetComponent<SkillLearningController>();
            int star = -1;
            if(generalID != -1)
            {
                star = controller.GetGeneralStar(generalID);
            }
            
            SkillInfoPopViewObject vo = controller.BuildeSkillInfoObject(skillID, skillLv, star);
            skillInfoPop.InitWithObj(vo);
        }

        /// <summary>
        /// Closes the top layer first: the book, compare and scroll popups, then either sub-page
        /// back to the list. Returns true when the press was used, and false when the caller should
        /// handle it, as on the bare list.
        /// </summary>
        public bool OnBackButton()
        {
            if (bookPop.IsActive)
            {
                bookPop.Hide();
                return true;
            }
            if (comparePop.IsActive)
            {
                comparePop.Hide();
                return true;
            }
            if (updateScrollPop.IsActive)
            {
                updateScrollPop.Hide();
                return true;
            }
            if (learnSkillRect.gameObject.activeSelf)
            {
                PopToSkillPage();
                return true;
            }
            if (upgradeSkillRect.gameObject.activeSelf)
            {
                PopToSkillPage();
                return true;
            }
            return false;
        }
    }
}
