/*
 * Shows one troop type in a troop-to-soul conversion list, with its icon, its name and a slider
 * from zero to the number owned. Each slider change is reported to the callback along with
 * TroopId.
 */
using fortress.Views.Common;
using fortress.DataClasses.Mount;
using System;
using UnityEngine;

namespace fortress.Views.Mount
{
    public class ItemTroopConvertSoul : NGUIItem
    {
        [SerializeField]
        private UISprite troopIconSp;
        [SerializeField]
        private UILabel troopNameLab;
        [SerializeField]
        private UiInputSlider sliderCom;
        [SerializeField]
        private UILabel minLab;
        [SerializeField]
        private UILabel maxLab;

        public static readonly string ResPath = "Prefabs/NGUI/Mount/ItemTroopConvertSoul";

        private Action<int, long> mOnSelectNumChange;

        public int TroopId{ get; private set;}

        public void Init(TroopToConvert troop, Action<int, long> onSelectNumChange)
        {

            this.TroopId = troop.troopId;
            this.mOnSelectNumChange = onSelectNumChange;

            this.troopIconSp.spriteName = troop.troopIcon;
            this.troopNameLab.text = troop.troopName;
            long min = 0;
            // The upper bound is the owned count, so owning 1200 troops gives labels "0" and
            // "1200" and a slider range of 0 to 1200, with a number pad for typed input.
            long max = troop.troopOwnNum;
            minLab.text = min.ToString();
            maxLab.text = max.ToString();

            // Without a slider the row still shows its icon, name and range labels, but it never
            // reports a count.
            if( sliderCom != null )
            {
                sliderCom.onCurrentValueChanged = OnSliderValueChanged;
                sliderCom.Init( min, max, UIInput.KeyboardType.NumberPad );
            }
        }

        private void OnSliderValueChanged(long value)
        {
            if(mOnSelectNumChange != null)
            {
                mOnSelectNumChange(TroopId, value);
            }
        }
    }
}
