/*
 * Shows the details of one incoming attack: attacker, origin, army size, alliance castle level,
 * research levels and troops. Init fills the labels in one of two layouts chosen by march type,
 * then fills the research and troop grids from the item cache. Two coroutines wait 0.1 s and then
 * size each grid's background to its laid-out bounds. The troop coroutine also repositions the
 * content table and resizes the collider to the final height. While registered, the per-second
 * event recomputes the arrival countdown, and the back button calls backBtnClick, which the owning
 * pane sets.
 */
using System.Collections;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using UnityEngine;
using fortress.Views.Common;
namespace fortress.Views.AllianceWar
{
    public class ComingAttackDetailPane : AllianceWarPaneBase
    {
        /// <summary>
        /// The owning list pane instantiates the detail view from this prefab path.
        /// </summary>
        public static readonly string ResPath = "Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/BaseStatus/ComingAttack/ComingAttackDetailPane";
        public UISprite siegeAttackerIcon;
        public UITexture personAttackerIcon;

        public UILabel attackerNameLab;
        public UILabel arrivalTimeLab;
        public UILabel targetInfoLab;
        public UILabel armySizeLab;
        public UILabel allianceNameContentLab;
        public UILabel allianceNameLab;
        public UILabel alliCastleLevContentLab;
        public UILabel alliCastleLevLab;
        public UISprite researchBgSp;
        public Transform researchGridTf;
        public GameObject researchProfeb;

        public UISprite troopsBgSp;
        public Transform troopGridTf;
        public GameObject troopsPrefab;
        public UITable mUITable;

        public NGUITextureButton backBtn;
        /// <summary>
        /// The owner sets this before showing the pane; OnBackBtn does nothing while it is null.
        /// </summary>
        public System.Action backBtnClick;
        /// <summary>
        /// ResizeCollider keeps this collider matched to the pane's content height.
        /// </summary>
        public BoxCollider mCollider;

        public override bool RegisterUIHandler()
        {
            if (!base.RegisterUIHandler())
            {
                return false;
            }
            AllianceWarController.Instance.UIEvtManager.onUpdateSecond += OnUpdateSecond;
            return true;
        }

        public override bool UnRegisterUIHandler()
        {
            if (!base.UnRegisterUIHandler())
            {
                return false;
            }
            AllianceWarController.Instance.UIEvtManager.onUpdateSecond -= OnUpdateSecond;
            return true;
        }

        #region UpdateSecond
        /// <summary>
        /// Remaining time is ArrivalTime minus the current unix time from GameMainCS, recomputed
        /// every tick rather than counted down, so it stays correct if ticks are missed.
        /// </summary>
        private void OnUpdateSecond(long gameTime)
        {
            arrivalTimeLab.text = Global.timeMMSSStr(ArrivalTime - GameMainCS.unixtime());
            Debug.Log("ArrivalTime: " + ArrivalTime + "Gametime: " + GameMainCS.unixtime());
        } 
        #endregion


        /// <summary>
        /// Absolute arrival time in the same time base as GameMainCS.unixtime(); Init sets it from
        /// the attack data.
        /// </summary>
        public long ArrivalTime
        {
            get;
            private set;
        }
        public int MarchType
        { get; private set; }
        public void OnBackBtn()
        {
            if (backBtnClick != null)
            {
                backBtnClick();
            }
        }

        /// <summary>
        /// Replaces the button's onClick list with one delegate, so the back action is bound once
        /// per instance.
        /// </summary>
        private void Awake()
        {
            backBtn.onClick = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(() => OnBackBtn()) };
        }
        public void Init(AlliWarDataClass.CommingAttackData data)
        {
            MarchType = data.marchType;
            // March type 14 shows the person icon, the attacker's user name and the alliance-name
            // row, with the castle-level row at y -191. Any other type shows the siege icon, uses
            // the alliance name as the attacker name, hides the alliance-name row and places the
            // castle-level row at y -158.
            if (MarchType == 14)
            {
                NGUITools.SetActive(siegeAttackerIcon.gameObject, false);
                NGUITools.SetActive(personAttackerIcon.gameObject,true);
                attackerNameLab.text = data.attackerUserName;
                allianceNameLab.enabled = allianceNameContentLab.enabled = true;
                allianceNameContentLab.text = data.attackerAllyName.ToString();
                Vector3 pos = alliCastleLevLab.transform.localPosition;
                pos.y = -191f;
                alliCastleLevLab.transform.localPosition = pos;
                pos = alliCastleLevContentLab.transform.localPosition;
                pos.y = -191f;
                alliCastleLevContentLab.transform.localPosition = pos;


                targetInfoLab.text = string.Format("{0} ({1}, {2})", data.attackerCityName, data.fromXCoord, data.fromYCoord);
            }
            else
            {
                NGUITools.SetActive(siegeAttackerIcon.gameObject, true);
                NGUITools.SetActive(personAttackerIcon.gameObject, false);
                attackerNameLab.text = data.attackerAllyName;
                allianceNameLab.enabled = allianceNameContentLab.enabled = false;
                Vector3 pos = alliCastleLevLab.transform.localPosition;
                pos.y = -158f;
                alliCastleLevLab.transform.localPosition = pos;
                pos = alliCastleLevContentLab.transform.localPosition;
                pos.y = -158f;
                alliCastleLevContentLab.transform.localPosition = pos;
                targetInfoLab.text = string.Format("{0} ({1}, {2})", data.attackerCityName, data.fromXCoord, data.fromYCoord);
            }
            armySizeLab.text = data.troopSum.ToString();
            // The countdown in OnUpdateSecond reads this stored value, not the data object.
            ArrivalTime = data.arrivalTime;
            alliCastleLevContentLab.text = data.fromAlliCastleLev.ToString();
            // Research is filled before troops, and each starts its own delayed resize. Only the
            // troop resize re-lays out the whole table.
            InitResearch(data.research);
            InitTroop(data.troops);
        }


        private void InitResearch(AlliWarDataClass.ResearchData[] data)
        {
            // Recycling first keeps repeated Init calls on the same pane from adding rows on top
            // of the old ones.
            RecycleResearchItems();
            for (int i = 0; i < data.Length; i++)
            {
                var item = NGUIItemCacheManager.Instance.GetItem(NGUIItemCacheManager.CacheType.ItemResearch, researchGridTf) as ItemReseach;
                NGUITools.SetActive(item.gameObject, true);
                item.Init(data[i].researchId, data[i].researchLev);
            }
            // The grid is repositioned at once, but the background waits for the coroutine so the
            // bounds reflect the new layout.
            researchGridTf.GetComponent<UIGrid>().Reposition();
            CoHelper.Instance.StartCo(ResizeResearBg());
        }

        private IEnumerator ResizeResearBg()
        {
            // Waits 0.1 s so widget bounds are settled. The null check ends the coroutine if the
            // grid was destroyed in the meantime, using Unity's overloaded ==.
            yield return new WaitForSeconds(0.1f);
            if (researchGridTf == null)
            {
                yield break;
            }
            var b = NGUIMath.CalculateRelativeWidgetBounds(researchGridTf);
            // Background height is the grid height rounded up plus 32 px of padding. For example,
            // bounds of 100.4 give 101 + 32 = 133.
            researchBgSp.height = Mathf.CeilToInt(b.size.y) + 32;
        }

        private void InitTroop(AlliWarDataClass.TroopData[] data)
        {
            RecycleTroopItems();
            for (int i = 0; i < data.Length; i++)
            {
                var item = NGUIItemCacheManager.Instance.GetItem(NGUIItemCacheManager.CacheType.ItemTroop, troopGridTf) as ItemTroop;
                NGUITools.SetActive(item.gameObject, true);
                item.Init(data[i].troopId, data[i].amount, data[i].raceId);
            }
            troopGridTf.GetComponent<UIGrid>().Reposition();
            CoHelper.Instance.StartCo(ResizeTroopBg());
        }
        private IEnumerator ResizeTroopBg()
        {
            yield return new WaitForSeconds(0.1f);
            if (troopGridTf == null)
            {
                yield break;
            }
            var b = NGUIMath.CalculateRelativeWidgetBounds(troopGridTf);
            troopsBgSp.height = Mathf.CeilToInt(b.size.y) + 32;
            // Once the troop background has its final size, the table and collider are updated to
            // the new total height.
            ResetContentTable();
        }

        private void ResetContentTable()
        {
            mUITable.Reposition();
            ResizeCollider();
        }


        private void ResizeCollider()
        {
            // Measures the height of all widgets under the pane to size the collider.
            float bgHeight = NGUIMath.CalculateRelativeWidgetBounds(base.transform).size.y;
            Vector3 colliderPos = mCollider.center;
            // Moves the center down by half the growth so the collider's top edge stays put. For
            // example, size 400 and center 0 growing to 500 gives center -50, and the top stays at
            // 200.
            colliderPos.y -= (bgHeight - mCollider.size.y) / 2;
            mCollider.center = colliderPos;
            // Width and depth are fixed at 622 and 1; only the height follows the content.
            mCollider.size = new Vector3(622, bgHeight, 1);
        }


        private void RecycleResearchItems()
        {
            // Walks children in reverse so indices stay valid if recycling detaches them.
            for (int i = researchGridTf.childCount - 1; i >= 0; i--)
            {
                NGUIItemCacheManager.Instance.RecycleItem(NGUIItemCacheManager.CacheType.ItemResearch, researchGridTf.GetChild(i).GetComponent<NGUIItem>());
            }
        }

        private void RecycleTroopItems()
        {
            for (int i = troopGridTf.childCount - 1; i >= 0; i--)
            {
                NGUIItemCacheManager.Instance.RecycleItem(NGUIItemCacheManager.CacheType.ItemTroop, troopGridTf.GetChild(i).GetComponent<NGUIItem>());
            }
        }

        /// <summary>
        /// Empties the research and troop caches this pane draws from before the base cleanup.
        /// </summary>
        public override void HideAndClean()
        {
            NGUIItemCacheManager.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemResearch);
            NGUIItemCacheManager.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemTroop);
            base.HideAndClean();
        }

        public override void CleanImmediately()
        {
            NGUIItemCacheManager.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemResearch);
            NGUIItemCacheManager.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemTroop);
            base.CleanImmediately();
        }
    }
}
