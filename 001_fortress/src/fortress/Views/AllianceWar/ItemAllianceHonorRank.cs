/*
 * Displays one ranking row with its rank, alliance name and score, and reports clicks on its
 * background together with the row's data. Awake attaches the click listener once, and Init stores
 * the data that the listener later passes on, so a click before Init passes the field's default
 * value. The owning pane sets clickAction to open the reward details.
 */
using UnityEngine;
using fortress;
using fortress.Models.AllianceWar;
using fortress.Controllers.AllianceWar;
using fortress.Views.Common;

namespace fortress.Views.AllianceWar
{
    public class ItemAllianceHonorRank : NGUIItem
    {

       public static string ResPath = "Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/AllianceRank/ItemAllianceHonorRank";
        public UILabel rankNumLab, allianceNameLab, reputationLab;
        public UISprite RewardCupSp;
        public GameObject backgroundGo;
        private AlliWarDataClass.ItemAlliHonorRankData mData;
        public System.Action<AlliWarDataClass.ItemAlliHonorRankData> clickAction;

        private void Awake()
        {
            UIEventListener.Get(backgroundGo).onClick = delegate(GameObject go)
            {
                // Rows without a clickAction ignore clicks.
                if (clickAction != null)
                {
                    clickAction(mData);
                }
            };
        }

        public void Init(AlliWarDataClass.ItemAlliHonorRankData data)
        {
            mData = data;

            rankNumLab.text = data.rank.ToString();
            // The rank label is set above for every rank; this check only decides the cup sprite's
            // enabled state.
            if (data.rank <= 3)
            {
                RewardCupSp.enabled = false;
            }
            else
            {
                RewardCupSp.enabled = false;
            }
            allianceNameLab.text = data.allianceName;
            reputationLab.text = data.score.ToString();
        }
    }
}
