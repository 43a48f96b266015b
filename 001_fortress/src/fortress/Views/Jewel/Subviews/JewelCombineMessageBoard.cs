/*
 * Switches a combine screen's message area between four states and fills it from the selected
 * jewel. On its first Update with a scroll view, the board picks NotSelect or NoJewel depending on
 * whether the list has items. After that, OnViewObjectChanged picks NotSelect, Available or
 * Inavailable from the selected item and whether its jewel can be upgraded. Each state change
 * turns the detail widget, message label and bottom label on or off, then fills them.
 * RefreshMessageBoard refills only the two selection-dependent states and leaves visibility as it
 * is. Start hides everything, so nothing shows until a state is set.
 */
using System;
using UnityEngine;
using fortress.Models.Jewel;
using fortress.Views.Common;
using fortress.Views.Jewel.Models;
using fortress.Views.Jewel.Widgets;

namespace fortress.Views.Jewel.Subviews
{
	public class JewelCombineMessageBoard : MonoBehaviour {

		public enum BoardState
		{
			NotSelect,
			Inavailable,
			Available,
			NoJewel
		}

		[SerializeField]
		protected JewelDetailWidget jewelDetail;
		[SerializeField]
		protected UILabel messageLabel;
		[SerializeField]
		protected UILabel bottomLabel;
		[SerializeField]
		protected NGUIScrollView scrollView;

		BoardState boardState;

		JewelViewObject jewelViewObject;

		UIWidget widget;
		bool firstUpdated;

		/// <summary>
		/// A null item, or one that is not a JewelScrollViewItem, clears the selection and shows
		/// NotSelect.
		/// </summary>
		public void OnViewObjectChanged(NGUIScrollViewItem _viewItem){
			var item = _viewItem as JewelScrollViewItem;
			jewelViewObject = (item!=null) ? item.viewObject : null;

			if(jewelViewObject == null){
				SetBoardState(BoardState.NotSelect);
			}else if(JewelCommonLogic.CanJewelBeUpgraded(jewelViewObject)){
				SetBoardState(BoardState.Available);
			}else{
				SetBoardState(BoardState.Inavailable);
			}
		}

		public void RefreshMessageBoard(){

			// NotSelect and NoJewel fall to the default branch, since their text does not depend
			// on the selected jewel.
			switch (boardState)
			{
				
			case BoardState.Inavailable:
				ShowInavailable();
				break;
				
			case BoardState.Available:
				ShowAvailable();
				break;
				
			default:
				break;
			}
		}

		void SetBoardState(BoardState boardState){
			this.boardState = boardState;

			OnBoardStateChanged();
		}

		void OnBoardStateChanged(){
			// Visibility by state: NotSelect and NoJewel show only the message; Inavailable shows
			// the message and bottom label; Available shows the detail and bottom label and hides
			// the message.
			bool showDetail = false;
			bool showMessage = false;
			bool showBottom = false;
			switch (boardState)
			{
			case BoardState.NotSelect:
			case BoardState.NoJewel:
				showMessage = true;
				break;
				
			case BoardState.Inavailable:
				showBottom = showMessage = true;
				break;
				
			case BoardState.Available:
				showDetail = showBottom = true;
				break;
				
			default:
				break;
			}
			jewelDetail.gameObject.SetActive(showDetail);
			messageLabel.gameObject.SetActive(showMessage);
			bottomLabel.gameObject.SetActive(showBottom);

			switch (boardState)
			{
			case BoardState.NotSelect:
			case BoardState.NoJewel:
				ShowNotSelect();
				break;
				
			case BoardState.Inavailable:
				ShowInavailable();
				break;
				
			case BoardState.Available:
				ShowAvailable();
				break;
				
			default:
				break;
			}

		}

		void HideAll(){
			jewelDetail.gameObject.SetActive(false);
			messageLabel.gameObject.SetActive(false);
			bottomLabel.gameObject.SetActive(false);
		}

		void ShowNotSelect(){
			// The enum member's name is the localization map key, so renaming a BoardState member
			// changes which text is looked up.
			NGUILocalize.TrySetLocalizeMapKey(messageLabel, boardState.ToString());
		}

		void ShowInavailable(){
			NGUILocalize.TrySetLocalizeMapKey(messageLabel, boardState.ToString());
			// Parameters are passed in this order: current name, result name, current level, next
			// level, required count, owned count.
			if(jewelViewObject!=null && jewelViewObject.jewelData.upgradeResult!=null){
				string jewelName = JewelCommonLogic.GetJewelName(jewelViewObject.jewelData.id);
				string resultName = JewelCommonLogic.GetJewelName(jewelViewObject.jewelData.upgradeResult.id);
				string currentLevel = Convert.ToString(jewelViewObject.jewelData.level);
				string nextLevel = Convert.ToString(jewelViewObject.jewelData.upgradeResult.level);
				string countLimit = Convert.ToString(jewelViewObject.jewelData.upgradeReqCount);
				string currentCount = Convert.ToString(jewelViewObject.count);
				NGUILocalize.TrySetLocalizeParameters(messageLabel, jewelName, resultName, currentLevel, nextLevel, countLimit, currentCount);
			}

			// The bottom label key is set even when there is no upgrade result, in which case the
			// label gets no parameters.
			NGUILocalize.TrySetLocalizeMapKey(bottomLabel, boardState.ToString());
		}

		void ShowAvailable(){
			if(jewelViewObject!=null && jewelViewObject.jewelData.upgradeResult!=null){
				// The detail widget shows the jewel the upgrade produces, not the selected one.
				jewelDetail.InitWithJewelData(jewelViewObject.jewelData.upgradeResult);

				NGUILocalize.TrySetLocalizeMapKey(bottomLabel, boardState.ToString());
				string jewelName = JewelCommonLogic.GetJewelName(jewelViewObject.jewelData.id);
				string resultName = JewelCommonLogic.GetJewelName(jewelViewObject.jewelData.upgradeResult.id);
				string currentLevel = Convert.ToString(jewelViewObject.jewelData.level);
				string nextLevel = Convert.ToString(jewelViewObject.jewelData.upgradeResult.level);
				string countLimit = Convert.ToString(jewelViewObject.jewelData.upgradeReqCount);
				string currentCount = Convert.ToString(jewelViewObject.count);
				NGUILocalize.TrySetLocalizeParameters(bottomLabel, jewelName, resultName, currentLevel, nextLevel, countLimit, currentCount);
			}
		}

		// Use this for initialization
		void Start () {
			HideAll();
		}
		
		// Update is called once per frame
		void Update () {
			if(firstUpdated==false && scrollView!=null){
				// Runs once, guarded by firstUpdated, on the first frame a scroll view is
				// assigned: 0 items gives NoJewel, 5 items gives NotSelect.
				SetBoardState((scrollView.GetItemCount() > 0) ? BoardState.NotSelect : BoardState.NoJewel);
				firstUpdated = true;
			}
		}
	}
}
