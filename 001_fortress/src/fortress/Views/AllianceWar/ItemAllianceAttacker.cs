/*
 * Displays one row of the incoming-attack list. Init stores the attack, writes a localized "from"
 * line with the attacker name and origin coordinates, and shows the time left until arrival. The
 * owning pane calls OnUpdateSecond each second to recompute that countdown from the stored data.
 * The detail button passes the stored attack to showDetailCallBack.
 */
using fortress.Models.AllianceWar;
using UnityEngine;
using fortress.Views.Common;
namespace fortress.Views.AllianceWar
{
    public class ItemAllianceAttacker : NGUIItem
    {
        public static string ResPath = "Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/BaseStatus/ComingAttack/ItemAllianceAttacker";
        public UILabel targetInfoLab;
        public UILabel arrivalTimeLab;
        public NGUITextureButton detailBtn;
        public System.Action<AlliWarDataClass.CommingAttackData> showDetailCallBack;

        private AlliWarDataClass.CommingAttackData mData;
        private void OnDetailBtn()
        {
            if (showDetailCallBack != null)
            {
                showDetailCallBack(mData);
            }
        }


        private void InitUIEvt()
        {
            if (detailBtn != null)
            {
                // Replaces the onClick list rather than appending to it, so rebinding never stacks
                // duplicate handlers.
                detailBtn.onClick = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate(() => OnDetailBtn()) };
            }
        }

        private void Awake()
        {
            InitUIEvt();
        }
        public void Init(AlliWarDataClass.CommingAttackData data)
        {
            // Binding again in Init as well as Awake keeps rows reused from the cache wired to
            // their current data.
            InitUIEvt();
            mData = data;
            // March type 14 names the attacking user; any other type names the attacking alliance
            // and uses the siege label.
            string attackerName = data.marchType==14?data.attackerUserName:data.attackerAllyName;
            if(data.marchType==14)
            {
                targetInfoLab.text = string.Format(NGUIMediator.GetLocalizedString("Allw.Attackfrom") + ": {0} ({1}, {2})", attackerName, data.fromXCoord, data.fromYCoord);
            }
            else
            {
                targetInfoLab.text = string.Format(NGUIMediator.GetLocalizedString("Allw.Siegefrom") + ": {0} ({1}, {2})", attackerName, data.fromXCoord, data.fromYCoord);
            }
            // Remaining time is arrivalTime minus the current unix time, formatted by
            // Global.timeMMSSStr.
            arrivalTimeLab.text = NGUIMediator.GetLocalizedString("Common.Arrival") + ": " + Global.timeMMSSStr(data.arrivalTime - GameMainCS.unixtime());
        }
        public void OnUpdateSecond(long gameTime)
        {
           
            // Reads the stored mData, so Init must have run before the first tick.
            arrivalTimeLab.text = NGUIMediator.GetLocalizedString("Common.Arrival") + ": " + Global.timeMMSSStr(mData.arrivalTime - GameMainCS.unixtime());
        }

    }

}
