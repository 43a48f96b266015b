/*
 * Fills a popup for either removing a jewel from a gear socket or unlocking a socket, chosen by
 * the serialized state. Embed shows removal costs for the socket's jewel, Locked shows unlock
 * costs for the socket index, and any other state leaves the view untouched. Both paths show the
 * token cost, the owned count (in a warning color when short) and the mithril cost. The token
 * button is enabled only when enough tokens are owned. Init stores the socket data and refreshes
 * at once.
 */
using System;
using UnityEngine;
using fortress.Views.Jewel.Widgets;
using fortress.Models.Gear;
using fortress.Models.Jewel;
using fortress.Views.Jewel.Models;

namespace fortress.Views.Jewel.Popup
{
	public class JewelPopupRemoveUnlock : MonoBehaviour {
		
		#region Popup이 뜨는 상황이 Action성이면 Label변경 / JewelDetail이면 Token변경으로 두가지 케이스의 뷰 변경이 필요해서 인스펙터에 초기화 했다.
		[SerializeField]
		JewelSocketWidget.SocketState state;
		[SerializeField]
		UILabel tokenCost;
		[SerializeField]
		UILabel tokenOwned;
		[SerializeField]
		UILabel mithrilCost;
		[SerializeField]
		UIButton tokenButton;

		// action
		[SerializeField]
		NGUIWidgetArray parameterLabelList;
		[SerializeField]
		UISprite tokenIcon;
		[SerializeField]
		UILabel tokenName;
		[SerializeField]
		UILabel tokenDesc;
		[SerializeField]
		Color tokenOwnedColor;
		[SerializeField]
		Color tokenOwnedColorInsufficient;
		#endregion
		
		int socketIndex;
		int socketValue;
		int tokenCount;
		GearViewObject gearViewObject;

		/// <summary>
		/// slotIndex feeds the unlock costs, slotValue is used as the embedded jewel's id for
		/// removal costs and its name, and currentToken is compared against the cost.
		/// </summary>
		public void Init (int slotIndex, int slotValue, int currentToken, GearViewObject gvo){
			socketIndex = slotIndex;
			socketValue = slotValue;
			tokenCount = currentToken;
			gearViewObject = gvo;
			
			if(state == JewelSocketWidget.SocketState.Embed){
				RefreshRemoveView();
			}else if(state == JewelSocketWidget.SocketState.Locked){
				RefreshUnlockView();
			}
		}
		
		void RefreshRemoveView(){
			int consume = JewelCommonLogic.GetRemoveConsumerExpense(socketValue);
			mithrilCost.text = Convert.ToString(JewelCommonLogic.GetRemoveMithrilExpense(socketValue));
			if(tokenOwned!=null){
				tokenOwned.text = Convert.ToString(tokenCount);
				// With a cost of 3: owning 2 shows the insufficient color, owning 3 shows the
				// normal color in normal style, and owning 4 shows it bold, since bold needs
				// strictly more than the cost.
				tokenOwned.color = (tokenCount < consume) ? tokenOwnedColorInsufficient : tokenOwnedColor;
				tokenOwned.fontStyle = (consume < tokenCount) ? FontStyle.Bold : FontStyle.Normal;
			}
			if(tokenIcon!=null){
				// The sprite name is "i" followed by the numeric token id. The same id is the
				// localization suffix for the token's name and description.
				tokenIcon.spriteName = "i" + (int)Constant.JewelTokenId.Rune;
			}
			if(tokenName!=null){
				NGUILocalize.TrySetLocalizeSuffix(tokenName, Convert.ToString((int)Constant.JewelTokenId.Rune));
			}
			if(tokenDesc!=null){
				NGUILocalize.TrySetLocalizeSuffix(tokenDesc, Convert.ToString((int)Constant.JewelTokenId.Rune));
			}
			if(tokenCost!=null){
				tokenCost.text = Convert.ToString(consume);
			}
			if(tokenButton!=null){
				tokenButton.isEnabled = (tokenCount >= consume);
			}
			if(gearViewObject!=null && parameterLabelList!=null){
				// Six parameter slots are created, but only the first two (jewel name, then gear
				// name) are filled; the rest stay null.
				string[] parameters = new string[6];
				parameters[0] = JewelCommonLogic.GetJewelName(socketValue);
				parameters[1] = gearViewObject.name;
				foreach(UIWidget w in parameterLabelList.allElements){
					NGUILocalize.TrySetLocalizeParameters(w, parameters);
				}
			}
		}
		
		void RefreshUnlockView(){
			int consume = JewelCommonLogic.GetUnlockConsumerExpense(socketIndex);
			mithrilCost.text = Convert.ToString(JewelCommonLogic.GetUnlockMithrilExpense(socketIndex));
			if(tokenOwned!=null){
				tokenOwned.text = Convert.ToString(tokenCount);
				tokenOwned.color = (tokenCount < consume) ? tokenOwnedColorInsufficient : tokenOwnedColor;
				tokenOwned.fontStyle = (consume < tokenCount) ? FontStyle.Bold : FontStyle.Normal;
			}
			if(tokenIcon!=null){
				tokenIcon.spriteName = "i" + (int)Constant.JewelTokenId.Drill;
			}
			if(tokenName!=null){
				NGUILocalize.TrySetLocalizeSuffix(tokenName, Convert.ToString((int)Constant.JewelTokenId.Drill));
			}
			if(tokenDesc!=null){
				NGUILocalize.TrySetLocalizeSuffix(tokenDesc, Convert.ToString((int)Constant.JewelTokenId.Drill));
			}
			if(tokenButton!=null){
				tokenButton.isEnabled = (tokenCount >= consume);
			}
			if(tokenCost!=null){
				tokenCost.text = Convert.ToString(consume);
			}
			if(parameterLabelList!=null){
				// Unlock labels take two parameters in this order: the cost, then the owned count,
				// both as text.
				string coinValue = Convert.ToString(consume);
				string ownerCount = Convert.ToString(tokenCount);
				foreach(UIWidget w in parameterLabelList.allElements){
					NGUILocalize.TrySetLocalizeParameters(w, coinValue, ownerCount);
				}
			}
		}
	}
}
