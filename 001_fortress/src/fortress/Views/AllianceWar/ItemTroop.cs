/*
 * Shows one troop entry with an icon and a count. Awake instantiates the icon prefab as a child,
 * resets its position and scale, and caches its TroopIconWidget. Init then fills a TroopViewObject
 * through the ITroopViewObjectBuilder component on this same object and passes it to that widget,
 * so Awake must run first.
 */
using fortress.Controllers.Common;
using fortress.Views.CommonVO;
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.GameCommonWidgets;
namespace fortress.Views.AllianceWar
{
    public class ItemTroop : NGUIItem
    {
        public static string ResPath = "Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/BaseStatus/ComingAttack/ItemTroop";
        public UILabel troopNumLab;
        public GameObject troopIconPrefab;
        private TroopIconWidget troopIconCom;


        private void Awake()
        {
            GameObject go = NGUITools.AddChild(gameObject, troopIconPrefab);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            troopIconCom = go.GetComponent<TroopIconWidget>();
        }
        public void Init(int troopId, int num, int raceId)
        {
            TroopViewObject troopViewObject = new TroopViewObject();
            // Race and number are written after Build, so the given values override anything the
            // builder set.
            NGUIUtility.GetInterfaceComponent<ITroopViewObjectBuilder>(gameObject).Build(troopId, troopViewObject);
            troopViewObject.race = raceId;
            troopViewObject.number = num;
            troopIconCom.Init(troopViewObject);

            troopNumLab.text = num.ToString();
        }


    }
}
