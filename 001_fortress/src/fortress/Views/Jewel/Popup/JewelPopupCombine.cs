/*
 * Fills a combine popup from a scroll-view item. The item's JewelViewObject is kept, and its
 * jewel's upgrade result supplies the name, level and icon shown. The slider runs from 1 up to the
 * number of combines the owned count allows. The OK button is enabled only while the slider value
 * is above zero.
 */
using System;
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.Jewel.Models;

namespace fortress.Views.Jewel.Popup
{
	public class JewelPopupCombine : MonoBehaviour {

		[SerializeField]
		UILabel name;
		[SerializeField]
		fortress.Views.Jewel.Widgets.JewelIconWidget icon;
		[SerializeField]
		UILabel level;
		[SerializeField]
		UiInputSlider slider;
		[SerializeField]
		UIButton okButton;

		JewelViewObject viewObject;

		// Use this for initialization
		void Start () {
			if(slider!=null){
				// Slider changes are routed to OnSliderValueChanged, so okButton follows the
				// chosen amount.
				slider.onCurrentValueChanged = OnSliderValueChanged;
			}
		}

		void OnSliderValueChanged (long value)
		{
			if(okButton!=null){
				okButton.isEnabled = (value > 0);
			}
		}

		public void InitWithScrollItem(UnityEngine.Object obj){
			NGUIScrollViewItem item = obj as NGUIScrollViewItem;
			if(item!=null){
				viewObject = item.itemData as JewelViewObject;
				RefreshView();
			}
		}

		void RefreshView(){
			var data = viewObject.jewelData.upgradeResult;
			if(data!=null){
				if(name!=null){
					NGUILocalize.TrySetLocalizeSuffix(name, Convert.ToString(data.id));
				}
				if(level!=null){
					level.text = Convert.ToString(data.level);
				}
				if(icon!=null){
					icon.InitWithJewelData(data);
				}
				if(slider!=null){
					if(viewObject.jewelData.upgradeReqCount > 0){
						// Integer division counts whole combines only: 7 owned with 3 required per
						// combine gives a maximum of 2, and the slider starts at 1.
						slider.Init(1, viewObject.count / viewObject.jewelData.upgradeReqCount, UIInput.KeyboardType.NumberPad);
						slider.SetDefaultNumber(1);
					}else{
						// When the jewel needs no count to upgrade, the range collapses to 0 to 0.
						slider.Init(0, 0, UIInput.KeyboardType.NumberPad);
					}
				}
			}
		}
	}
}
