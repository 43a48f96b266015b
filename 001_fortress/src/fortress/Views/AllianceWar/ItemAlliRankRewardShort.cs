/*
 * Fills one compact reward tile: it adds a new icon from itemIconPrefab 70 units left of center,
 * shows the localized name from key itemName.i plus the icon id, and puts the count in its own
 * label. Unlike the wide row it shows no description, and each Init call adds another icon child.
 */
using UnityEngine;
using fortress;
using fortress.Models.AllianceWar;
using fortress.Controllers.AllianceWar;
using fortress.Views.Common;

namespace fortress.Views.AllianceWar
{
    /// <summary>
    /// 个人
    /// </summary>
    public class ItemAlliRankRewardShort : NGUIItem
    {
        public static string ResPath = "Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/AllianceRank/ItemAlliRankRewardShort";
        public GameObject itemIconPrefab;
        ItemIconWidget iconCom;
        public UILabel descLab, numLab;

       public void Init(AlliWarDataClass.ItemRewardData data)
        {
            iconCom = NGUITools.AddChild(gameObject, itemIconPrefab).
                        GetComponent<ItemIconWidget>();
            iconCom.transform.localPosition = new Vector3(-70, 0, 0);
            iconCom.init(data.iconId);
            descLab.text =NGUIMediator.GetLocalizedString("itemName.i"+data.iconId);
            numLab.text = data.num.ToString();
        }
    }
}
