/*
 * Chooses and fills a message panel for the jewel-combine screen. Selecting a scroll item picks a
 * BoardState: nothing selected, a jewel that cannot be upgraded, or one that can. Each state
 * change first sets which of the detail widget, message label and bottom label are shown, then
 * fills their text, using the state's enum name as the localization key. Start hides everything,
 * then chooses between NotSelect and NoJewel based on whether the scroll view has items.
 */
using UnityEngine;
using fortress.Views.Common;

namespace fortress.Views.Jewel
{
	public class JewelCombineMessageBoard : MonoBehaviour
	{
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
		protected ItemScrollViewWidget itemScrollView;

		/// <summary>
		/// Defaults to NotSelect, the first enum value, until a state is set.
		/// </summary>
		JewelCombineMessageBoard.BoardState boardState;
		JewelViewObject jewelViewObject = null;
		UIWidget widget;

		public void OnViewObjectChanged(NGUIScrollViewItem _viewItem)
		{
			JewelScrollViewItem viewItem = _viewItem as JewelScrollViewItem;
			// Anything that is not a JewelScrollViewItem counts as no selection.
			jewelViewObject = viewItem != null ? viewItem.viewObject : null;
			
			if(jewelViewObject == null)
			{
				SetBoardState(JewelCombineMessageBoard.BoardState.NotSelect);
			}
			else if(JewelCommonLogic.CanJewelBeUpgraded(jewelViewObject) == false)
			{
				SetBoardState(JewelCombineMessageBoard.BoardState.Inavailable);
			}
			else
			{
				SetBoardState(JewelCombineMessageBoard.BoardState.Available);
			}
		}
		
		/// <summary>
		/// Refills the text of the current state without changing which widgets are visible;
		/// NotSelect and NoJewel are left as they are.
		/// </summary>
		public void RefreshMessageBoard()
		{
			switch(boardState)
			{
			case JewelCombineMessageBoard.BoardState.Inavailable:
				ShowInavailable();
				break;
			case JewelCombineMessageBoard.BoardState.Available:
				ShowAvailable();
				break;
			default:
				break;
			}
		}

		private void SetBoardState(JewelCombineMessageBoard.BoardState boardState)
		{
			this.boardState = boardState;
			OnBoardStateChanged();
		}
		
		private void OnBoardStateChanged()
		{
			bool showJewelDetail = false;
			bool showMessageLabel = false;
			bool showBottomLabel = false;
			switch(boardState)
			{
			// NotSelect and NoJewel share one layout showing only the message label; they differ
			// only in the localization key taken from the state name.
			case JewelCombineMessageBoard.BoardState.NotSelect:
			case JewelCombineMessageBoard.BoardState.NoJewel:
				showMessageLabel = true;
				break;
				
			case JewelCombineMessageBoard.BoardState.Inavailable:
				showMessageLabel = true;
				showBottomLabel = true;
				break;
				
			case JewelCombineMessageBoard.BoardState.Available:
				showJewelDetail = true;
				showBottomLabel = true;
				break;
			default:
				break;
			}
			
			jewelDetail.gameObject.SetActive(showJewelDetail);
			messageLabel.gameObject.SetActive(showMessageLabel);
			bottomLabel.gameObject.SetActive(showBottomLabel);
			
			switch(boardState)
			{
			case JewelCombineMessageBoard.BoardState.NotSelect:
			case JewelCombineMessageBoard.BoardState.NoJewel:
				ShowNotSelect();
				break;
			case JewelCombineMessageBoard.BoardState.Inavailable:
				ShowInavailable();
				break;
			case JewelCombineMessageBoard.BoardState.Available:
				ShowAvailable();
				break;
			default:
				break;
			}
		}
		
		private void HideAll()
		{
			jewelDetail.gameObject.SetActive(false);
			messageLabel.gameObject.SetActive(false);
			bottomLabel.gameObject.SetActive(false);
		}
		
		private void ShowNotSelect()
		{
			NGUILocalize.TrySetLocalizeMapKey(messageLabel, boardState.ToString());
		}
		
		private void ShowInavailable()
		{
			NGUILocalize.TrySetLocalizeMapKey(messageLabel, boardState.ToString());
			// The parameters are the current name, the upgraded name, the two levels, the required
			// count and the owned count, in that order; without an upgrade result only the key is
			// set.
			if(jewelViewObject != null)
			{
				if(jewelViewObject.jewelData.upgradeResult != null)
				{
					NGUILocalize.TrySetLocalizeParameters(messageLabel, 
					JewelCommonLogic.GetJewelName(jewelViewObject.jewelData.id),
					JewelCommonLogic.GetJewelName(jewelViewObject.jewelData.upgradeResult.id),
					System.Convert.ToString(jewelViewObject.jewelData.level), 
					System.Convert.ToString(jewelViewObject.jewelData.upgradeResult.level), 
					System.Convert.ToString(jewelViewObject.jewelData.upgradeReqCount), 
					System.Convert.ToString(jewelViewObject.count)
					);
				}
			}
			NGUILocalize.TrySetLocalizeMapKey(bottomLabel, boardState.ToString());
		}
		
		private void ShowAvailable()
		{
			if(jewelViewObject != null)
			{
				if(jewelViewObject.jewelData.upgradeResult != null)
				{
					// The detail widget shows the jewel the upgrade produces, not the selected
					// one.
					jewelDetail.InitWithJewelData(jewelViewObject.jewelData.upgradeResult);
					NGUILocalize.TrySetLocalizeMapKey(bottomLabel, boardState.ToString());
					NGUILocalize.TrySetLocalizeParameters(bottomLabel, 
					JewelCommonLogic.GetJewelName(jewelViewObject.jewelData.id),
					JewelCommonLogic.GetJewelName(jewelViewObject.jewelData.upgradeResult.id),
					System.Convert.ToString(jewelViewObject.jewelData.level), 
					System.Convert.ToString(jewelViewObject.jewelData.upgradeResult.level), 
					System.Convert.ToString(jewelViewObject.jewelData.upgradeReqCount), 
					System.Convert.ToString(jewelViewObject.count) 
					);
				}
			}
		}

		void Start ()
		{
			HideAll();
			
			if(itemScrollView != null)
			{
				// When itemScrollView is unassigned no state is set, so all three widgets stay
				// hidden.
				SetBoardState(itemScrollView.HasAnyItem() ? JewelCombineMessageBoard.BoardState.NotSelect :
					JewelCombineMessageBoard.BoardState.NoJewel);
			}
		}
	}
}
