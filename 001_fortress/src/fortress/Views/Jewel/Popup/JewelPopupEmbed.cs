/*
 * Sets a label's localization suffix each time the linked JewelDetailWidget refreshes. The
 * serialized suffix is used when removing that widget's jewel has a consumable cost above zero;
 * otherwise the suffix is empty.
 */
using System;
using UnityEngine;
using fortress.Views.Jewel.Widgets;
using fortress.Models.Jewel;

namespace fortress.Views.Jewel.Popup
{
	public class JewelPopupEmbed : MonoBehaviour {
		[SerializeField]
		UILabel label;
		[SerializeField]
		string suffix;
		[SerializeField]
		JewelDetailWidget detailWidget;

		void Awake(){
			if(detailWidget!=null){
				detailWidget.onRefreshedView += RefreshView;
			}
		}

		void RefreshView(){
			/**
			 * label만 넣으면 되기때문에 굳이 함수를 새로 만들지않고처리
			 */
			if(label!=null && detailWidget!=null){
				JewelData jewel = detailWidget.viewObject;
				// Refreshes made before any jewel is set leave the label unchanged.
				if(jewel == null){
					return;
				}
				if(JewelCommonLogic.GetRemoveConsumerExpense(jewel.id) > 0){
					NGUILocalize.TrySetLocalizeSuffix(label, suffix);
				}else{
					NGUILocalize.TrySetLocalizeSuffix(label, String.Empty);
				}
			}
		}
	}
}
