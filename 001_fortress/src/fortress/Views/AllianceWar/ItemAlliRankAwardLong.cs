/*
 * Fills one wide reward row: it adds a new icon from itemIconPrefab 205 units left of center, then
 * sets a localized item name followed by the count and a localized description. For iconId 12 and
 * num 3, the name label shows the text for key itemName.i12 followed by " X3", and the description
 * comes from itemDesc.i12. Each Init call adds another icon child.
 */
using UnityEngine;
using fortress;
using fortress.Models.AllianceWar;
using fortress.Controllers.AllianceWar;
using fortress.Views.Common;

namespace fortress.Views.AllianceWar
{
    /// <summary>
    /// 军团
    /// </summary>
    public class ItemAlliRankAwardLong : NGUIItem
    {
        public static string ResPath = "Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/AllianceRank/ItemAlliRankAwardLong";
        public GameObject itemIconPrefab;
        ItemIconWidget iconCom; 
        public UILabel nameLab, descLab;

        public void Init(AlliWarDataClass.ItemRewardData data)
        {
            iconCom = NGUITools.AddChild(gameObject, itemIconPrefab).
                        GetComponent<ItemIconWidget>();
            iconCom.transform.localPosition = new Vector3(-205, 0, 0);
            iconCom.init(data.iconId);
            nameLab.text = NGUIMediator.GetLocalizedString("itemName.i" + data.iconId) + " X" + data.num;
            descLab.text = NGUIMediator.GetLocalizedString("itemDesc.i" + data.iconId);
        }
    } 
}
